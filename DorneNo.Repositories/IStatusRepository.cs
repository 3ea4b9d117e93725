/*
 * Contract for fetching a patient's statuses as a paged list, wrapped in a Result like the other
 * repositories.
 */
using DorneNo.Model;
using DorneNo.Model.Common;
using DorneNo.Model.Requests;
using System.Threading.Tasks;

namespace DorneNo.Repositories
{
    public interface IStatusRepository
    {
        Task<Result<PagedResult<FullStatus>>> FetchStatussen(string patientSsin, PaginatedRequest paginatedRequest);
    }
}
