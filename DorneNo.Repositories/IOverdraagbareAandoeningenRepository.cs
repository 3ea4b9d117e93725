/*
 * Contract for reading a patient's transmittable conditions, both current and historical, each
 * returned as a paged list of Aandoening wrapped in a Result.
 */
using DorneNo.Model;
using DorneNo.Model.Common;
using DorneNo.Model.Requests;
using System.Threading.Tasks;

namespace DorneNo.Repositories
{
    public interface IOverdraagbareAandoeningenRepository
    {
        Task<Result<PagedResult<Aandoening>>> FetchCurrentTransmittableDiseases(string patientSsin, PaginatedRequest paginatedRequest);

        /// <summary>
        /// Same patient key and paging as the current list, but for conditions from the past.
        /// </summary>
        Task<Result<PagedResult<Aandoening>>> FetchHistoricalTransmittableDiseases(string patientSsin, PaginatedRequest paginatedRequest);
    }
}
