/*
 * Declares how to list administrators page by page, shaped by a PaginatedRequest, and how to add
 * one from an AddAdministratorModel or remove one by id, each answer wrapped in a Result.
 */
using DorneNo.Model;
using DorneNo.Model.Common;
using DorneNo.Model.Requests;
using System.Threading.Tasks;

namespace DorneNo.Repositories
{
    public interface IAdministratorRepository
    {
        Task<Result<PagedResult<Administrator>>> FetchAdministrators(PaginatedRequest paginatedRequest);
        Task<Result> AddAdministrator(AddAdministratorModel administrator);

        Task<Result> RemoveAdministrator(string adminId);
    }
}
