/*
 * Declares how to fetch a patient's allergies. The current and historical lists come back paged by
 * a PaginatedRequest, while the relevant set is a plain array capped by a limit and scoped by a
 * security domain string.
 */
using System.Threading.Tasks;
using DorneNo.Model;
using DorneNo.Model.Common;
using DorneNo.Model.Requests;

namespace DorneNo.Repositories
{
    public interface IAllergieenRepository
    {
        Task<Result<PagedResult<Allergie>>> FetchCurrentAllergies(string patientSsin, PaginatedRequest paginatedRequest);
        Task<Result<PagedResult<Allergie>>> FetchHistoricalAllergies(string patientSsin, PaginatedRequest paginatedRequest);
        Task<Result<Allergie[]>> FetchRelevantAllergies(string patientSsin, string securityDomain, int limit);
    }
}
