/*
 * Declares dossier access. It covers reading a patient's dossier, reading its parts filtered by
 * role, listing parts with no patient or role input, and granting or revoking page access by
 * dossier id.
 */
using DorneNo.Model;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace DorneNo.Repositories
{
    public interface IDossierRepository
    {
        Task<Result<Dossier>> FetchDossier(string patientSsin);
        Task<Result<List<DossierOnderdeel>>> FetchDossierOnderdelen(string patientSsin, string role);

        Task<Result<List<DossierOnderdeel>>> FetchDossierOnderdelenAdmin();
        Task<Result<DossierRechten>> AllowAccessToPage(DossierRechten dossier);
        Task<Result> RemoveAccessToPage(string dossierId);
    }
}
