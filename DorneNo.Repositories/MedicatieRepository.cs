/*
 * Fetches a patient's medication overview and a medication schedule PDF by SSIN, each as one API
 * call. The inherited Call retries connection failures and reports API errors as Result flags.
 */
using DorneNo.Model;
using DorneNo.Model.Api;
using System.Threading.Tasks;

namespace DorneNo.Repositories
{
    public class MedicatieRepository : HttpRepository, IMedicatieRepository
    {
        private readonly IDorneNoApi _api;

        public MedicatieRepository(IDorneNoApi api)
        {
            _api = api;
        }

        public Task<Result<MedicatieOverview>> FetchMedicatie(string patientSsin)
        {
            return Call(async () =>
            {
                return await _api.GetMedicatie(patientSsin);
            });
        }

        public Task<Result<MedicatiePdf>> FetchMedicatieSchemaPdf(string patientSsin)
        {
            return Call(async () =>
            {
                return await _api.GetMedicatieSchemaPdf(patientSsin);
            });
        }
    }
}
