/*
 * Declares an asynchronous fetch of dossier sections by patient id and role.
 */
using DorneNo.Model;

namespace DorneNo.Web.Common
{
    public interface IWebDossierService
    {
        Task<List<DossierOnderdeel>> FetchDossierOnderdelen(string patientssin, string role);
    }
}
