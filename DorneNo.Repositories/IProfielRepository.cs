/*
 * Contract for fetching a patient's Katz and Weckx profiles as a paged list, following the
 * paginated request.
 */
using DorneNo.Model;
using DorneNo.Model.Common;
using DorneNo.Model.Requests;
using System.Threading.Tasks;

namespace DorneNo.Repositories
{
    public interface IProfielRepository
    {
        Task<Result<PagedResult<FullProfiel>>> FetchKatzAndWeckx(string patientSsin, PaginatedRequest paginatedRequest);
    }
}
