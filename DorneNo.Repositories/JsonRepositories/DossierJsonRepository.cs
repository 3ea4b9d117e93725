/*
 * Serves dossier data from two embedded JSON resources through JsonHelper. FetchDossier
 * deserializes the dossier resource and FetchDossierOnderdelen deserializes the parts resource,
 * and each result is wrapped in a Result. The SSIN and role arguments are not used, so every
 * patient and every role gets the same dossier and the same list of parts.
 */
using DorneNo.Model;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace DorneNo.Repositories.JsonRepositories
{
    public class DossierJsonRepository : IDossierRepository
    {
        private const string JsonFilename = "dossier.json";
        /// <summary>
        /// This separate resource holds the parts list, which is read as a List of
        /// DossierOnderdeel.
        /// </summary>
        private const string DossieronderdelenJsonFilename = "dossieronderdelen.json";

        public Task<Result<Dossier>> FetchDossier(string patientSsin)
        {
            var dossier = JsonHelper.Read<Dossier>(JsonFilename);
            return Task.FromResult(new Result<Dossier>
            {
                Content = dossier,
            });
        }

        public Task<Result<List<DossierOnderdeel>>> FetchDossierOnderdelen(string patientSsin, string role)
        {
            var onderdelen = JsonHelper.Read<List<DossierOnderdeel>>(DossieronderdelenJsonFilename);
            return Task.FromResult(new Result<List<DossierOnderdeel>>
            {
                Content = onderdelen
            });
        }

        public Task<Result<List<DossierOnderdeel>>> FetchDossierOnderdelenAdmin()
        {
            throw new System.NotImplementedException();
        }

        public Task<Result<DossierRechten>> AllowAccessToPage(DossierRechten dossier)
        {
            throw new System.NotImplementedException();
        }

        public Task<Result> RemoveAccessToPage(string dossierId)
        {
            throw new System.NotImplementedException();
        }
    }
}
