using DorneNo.Model;
using DorneNo.Repositories;

namespace DorneNo.Services;

public interface IOrganisatieService
{
    Task<List<ToegelatenOrganisatie>> FetchAlleToegelatenOrganisaties();
    Task<ToegelatenOrganisatie> AddOrEditToegelatenOrganisatie(ToegelatenOrganisatie organisatie, string newId);
    Task<bool> RemoveOrganisatie(string organisatieId);
}

public class OrganisatieService : IOrganisatieService
{
    private readonly IOrganisatieRepository _repository;

    public OrganisatieService(IOrganisatieRepository repository)
    {
        _repository = repository;
    }

    public Task<List<ToegelatenOrganisatie>> FetchAlleToegelatenOrganisaties() => _repository.FetchAllToegelatenOrganisaties().ContentOrThrow();

    /// <summary>
    /// A non-empty newId adds the organisation under that id, written into the given object so the
    /// page's row keeps it; otherwise the organisation is edited under its own Id.
    /// </summary>
    public Task<ToegelatenOrganisatie> AddOrEditToegelatenOrganisatie(ToegelatenOrganisatie organisatie, string newId)
    {
        if (string.IsNullOrEmpty(newId))
        {
            return _repository.EditToegelatenOrganisatie(organisatie.Id, organisatie).ContentOrThrow();
        }
        organisatie.Id = newId;
        return _repository.AddToegelatenOrganisatie(organisatie).ContentOrThrow();
    }

    public Task<bool> RemoveOrganisatie(string organisatieId) => _repository.RemoveOrganisatie(organisatieId).Succeeded();
}
