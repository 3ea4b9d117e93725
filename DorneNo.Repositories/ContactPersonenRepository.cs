/*
 * Fetches a patient's contact persons by SSIN in one API call. The inherited Call retries
 * connection failures and reports API errors through the Result instead of throwing.
 */
using DorneNo.Model;
using DorneNo.Model.Api;
using System.Threading.Tasks;

namespace DorneNo.Repositories
{
    public class ContactPersonenRepository : HttpRepository, IContactPersonenRepository
    {
        private readonly IDorneNoApi _api;

        public ContactPersonenRepository(IDorneNoApi api)
        {
            _api = api;
        }

        public Task<Result<ContactPersonen>> FetchContactPersonen(string patientSsin)
        {
            return Call(async () =>
            {
                return await _api.GetContactpersonen(patientSsin);
            });
        }
    }
}
