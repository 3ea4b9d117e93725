/*
 * Fetches the address list for a patient identified by SSIN. The API call is wrapped by the
 * inherited Call, so network failures are retried and errors come back in the Result.
 */
using DorneNo.Model;
using DorneNo.Model.Api;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace DorneNo.Repositories
{
    public class AdresPatientRepository : HttpRepository, IAddressesPatientRepository
    {
        private readonly IDorneNoApi _api;

        public AdresPatientRepository(IDorneNoApi api)
        {
            _api = api;
        }

        public Task<Result<List<AdresPatient>>> FetchAddressesPatient(string patientSsin)
        {
            return Call(async () =>
            {
                return await _api.GetAdresPatient(patientSsin);
            });
        }
    }
}
