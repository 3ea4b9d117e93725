/*
 * Wraps IDossierService so that each fetch of dossier sections for a patient and role also sets
 * three contact-page visibility flags on the shared AppState before the sections are returned.
 */
using DorneNo.Model;
using DorneNo.Services;

namespace DorneNo.Web.Common
{
    public class WebDossierService : IWebDossierService
    {
        private readonly IDossierService _dossierService;
        private readonly AppState _appstate;

        public WebDossierService(IDossierService dossierService, 
                                    AppState appstate)
        {
            _dossierService = dossierService;
            _appstate = appstate;
        }

        public async Task<List<DossierOnderdeel>> FetchDossierOnderdelen(string patientssin, string role)
        {
            // If the underlying fetch throws, the exception passes on before any flag is set, so
            // the flags keep the values from the previous fetch.
            var dossieronderdelen = await _dossierService.FetchDossierOnderdelen(patientssin, role);

            //veld in _appstate statefull
            SetContactGegevensPageZichtbaarheid(dossieronderdelen);
            
            return dossieronderdelen;
        }

        /// <summary>
        /// Each flag follows the sections of this fetch, so a later patient or role without a
        /// section no longer shows its page.
        /// </summary>
        private void SetContactGegevensPageZichtbaarheid(List<DossierOnderdeel> dossieronderdelen)
        {
            checkContactPersonenZichtbaarheid(dossieronderdelen);
            checkContactGegevensLORVIREXZichtbaarheid(dossieronderdelen);
            checkExterneHulpverlenersZichtbaarheid(dossieronderdelen);
        }

        private void checkContactPersonenZichtbaarheid(List<DossierOnderdeel> dossieronderdelen)
        {
            // A section only has to be present to count; its DataAvailable value is ignored. Ids
            // are lowercased, so "ContactPersonen" also matches, and Find returns null when
            // nothing matches, which makes the flag false.
            var result = dossieronderdelen.Find(dossier => dossier.Id.ToLower() == "contactpersonen");

            _appstate.ContactpersonenZichtbaar = result != null;
        }

        private void checkContactGegevensLORVIREXZichtbaarheid(List<DossierOnderdeel> dossieronderdelen)
        {
            // Same id value as Routing.ContactPageKey.
            var result = dossieronderdelen.Find(dossier => dossier.Id.ToLower() == "contactgegevens_lorvirex");

            _appstate.ContactGegevensLORVIREXZichtbaar = result != null;
        }

        private void checkExterneHulpverlenersZichtbaarheid(List<DossierOnderdeel> dossieronderdelen)
        {
            // Same id value as Routing.ContactHulpverlenersPageKey.
            var result = dossieronderdelen.Find(dossier => dossier.Id.ToLower() == "externe_hulpverleners");

            _appstate.ExterneHulpVerlenersZichtbaar = result != null;
        }
    }
}
