/*
 * Reads a patient's dossier and the dossier parts visible to a role, lists all parts for
 * administrators, and grants or revokes access rights to a page. Each call goes straight to the
 * repository. Reads and the grant return the content or throw a ServiceException, while revoking
 * returns false on error instead of throwing.
 */
using DorneNo.Model;
using DorneNo.Repositories;

namespace DorneNo.Services;

public interface IDossierService
{
    Task<Dossier> FetchDossier(string insz);
    Task<List<DossierOnderdeel>> FetchDossierOnderdelen(string insz, string role);
    Task<List<DossierOnderdeel>> FetchDossierOnderdelenAdmin();
    Task<DossierRechten> AllowAccessToPage(DossierRechten dossierRechten);
    Task<bool> RemoveAccessToPage(string dossierRechtenId);
}

public class DossierService : IDossierService
{
    private readonly IDossierRepository _repository;

    public DossierService(IDossierRepository repository)
    {
        _repository = repository;
    }

    public Task<Dossier> FetchDossier(string insz) => _repository.FetchDossier(insz).ContentOrThrow();

    public Task<List<DossierOnderdeel>> FetchDossierOnderdelen(string insz, string role)
        => _repository.FetchDossierOnderdelen(insz, role).ContentOrThrow();

    public Task<List<DossierOnderdeel>> FetchDossierOnderdelenAdmin() => _repository.FetchDossierOnderdelenAdmin().ContentOrThrow();

    public Task<DossierRechten> AllowAccessToPage(DossierRechten dossierRechten)
        => _repository.AllowAccessToPage(dossierRechten).ContentOrThrow();

    public Task<bool> RemoveAccessToPage(string dossierRechtenId) => _repository.RemoveAccessToPage(dossierRechtenId).Succeeded();
}
