/*
 * Reads a patient's allergies through one paged API endpoint and selects current or historical
 * entries by a fixed literal. A separate unpaged call returns the most relevant allergies. Every
 * call goes through the inherited Call for retry and error mapping.
 */
using DorneNo.Model;
using DorneNo.Model.Api;
using DorneNo.Model.Common;
using DorneNo.Model.Requests;
using System.Threading.Tasks;

namespace DorneNo.Repositories
{
    public class AllergieenRepository : HttpRepository, IAllergieenRepository
    {
        private readonly IDorneNoApi _api;

        public AllergieenRepository(IDorneNoApi api)
        {
            _api = api;
        }

        public Task<Result<PagedResult<Allergie>>> FetchCurrentAllergies(string patientSsin, PaginatedRequest paginatedRequest)
        {
            return Call(async () =>
            {
                // The literal selects current entries; the historical method differs only in this
                // argument.
                return await _api.GetAllergieen(patientSsin, "ACTUEEL", paginatedRequest);
            });
        }

        public Task<Result<PagedResult<Allergie>>> FetchHistoricalAllergies(string patientSsin, PaginatedRequest paginatedRequest)
        {
            return Call(async () =>
            {
                return await _api.GetAllergieen(patientSsin, "HISTORIEK", paginatedRequest);
            });
        }

        /// <summary>
        /// Returns a plain array rather than a page; securityDomain and limit go to the API
        /// unchanged.
        /// </summary>
        public Task<Result<Allergie[]>> FetchRelevantAllergies(string patientSsin, string securityDomain, int limit)
        {
            return Call(async () =>
            {
                return await _api.GetRelevantAllergies(patientSsin, securityDomain, limit);
            });
        }
    }
}
