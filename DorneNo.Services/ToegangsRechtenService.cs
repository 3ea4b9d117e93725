/*
 * Removes or updates access rights through the repository. Neither call throws: each returns true
 * when the repository result has no error and false otherwise. The error message is dropped, so
 * callers cannot tell failures apart.
 */
using DorneNo.Model;
using DorneNo.Repositories;

namespace DorneNo.Services;

public interface IToegangsRechtenService
{
    Task<bool> RemoveToegangsRecht(string toegangsRechtId);
    Task<bool> UpdateToegangsRechten(ToegangsRechten toegangsRechten);
}

public class ToegangsRechtenService : IToegangsRechtenService
{
    private readonly IToegangsRechtenRepository _repository;

    public ToegangsRechtenService(IToegangsRechtenRepository repository)
    {
        _repository = repository;
    }

    public Task<bool> RemoveToegangsRecht(string toegangsRechtId) => _repository.RemoveToegangsRechten(toegangsRechtId).Succeeded();

    public Task<bool> UpdateToegangsRechten(ToegangsRechten toegangsRechten) => _repository.UpdateToegangsRechten(toegangsRechten).Succeeded();
}
