/*
 * Fetches a patient's external care providers by SSIN through a single API call. The inherited
 * Call retries connection failures with increasing delays and reports API errors in the Result.
 */
using DorneNo.Model;
using DorneNo.Model.Api;
using System.Threading.Tasks;

namespace DorneNo.Repositories
{
    public class ExterneHulpverlenerRepository : HttpRepository, IExterneHulpverlenerRepository
    {
        private readonly IDorneNoApi _api;

        public ExterneHulpverlenerRepository(IDorneNoApi api)
        {
            _api = api;
        }

        /// <summary>
        /// Fetches external helpers of a patient.
        /// </summary>
        public Task<Result<ExterneHulpverlener>> FetchExterneHulpverleners(string patientSsin)
        {
            return Call(async () =>
            {
                return await _api.GetExterneHulpverlener(patientSsin);
            });
        }
    }
}
