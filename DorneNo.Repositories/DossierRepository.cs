/*
 * Reads a patient's dossier and its parts for a role, lists all parts for admins, and grants or
 * removes page access. Each operation is a single IDorneNoApi call run through the inherited Call
 * for retry and error mapping.
 */
using DorneNo.Model;
using DorneNo.Model.Api;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace DorneNo.Repositories
{
    public class DossierRepository : HttpRepository, IDossierRepository
    {
        private readonly IDorneNoApi _api;

        public DossierRepository(IDorneNoApi api)
        {
            _api = api;
        }

        public Task<Result<Dossier>> FetchDossier(string patientSsin)
        {
            return Call(async () =>
            {
                return await _api.GetDossier(patientSsin);
            });
        }

        public Task<Result<List<DossierOnderdeel>>> FetchDossierOnderdelen(string patientSsin, string role)
        {
            return Call(async () =>
            {
                return await _api.GetDossieronderdelen(patientSsin, role);
            });
        }

        public Task<Result<List<DossierOnderdeel>>> FetchDossierOnderdelenAdmin()
        {
            return Call(async () =>
            {
                return await _api.GetAllDossierOnderdelenAdmin();
            });
        }

        /// <summary>
        /// Returns the DossierRechten that the API sends back, so callers get the server's copy
        /// rather than the object they passed in.
        /// </summary>
        public Task<Result<DossierRechten>> AllowAccessToPage(DossierRechten dossier)
        {
            return Call(async () =>
            {
                return await _api.AllowAccessToPage(dossier);
            });
        }

        /// <summary>
        /// Takes only an id and uses the non-generic Call, so success shows only as HasError being
        /// false.
        /// </summary>
        public Task<Result> RemoveAccessToPage(string dossierId)
        {
            return Call(async () =>
            {
                await _api.RemoveAccessToPage(dossierId);
            });
        }
    }
}
