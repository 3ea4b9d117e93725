/*
 * Lists the allowed hospitals and adds or edits one, passing each call to the repository and
 * throwing a ServiceException on an error result.
 */
using DorneNo.Model;
using DorneNo.Repositories;

namespace DorneNo.Services;

public interface IZiekenhuisService
{
    Task<List<ToegelatenZiekenhuis>> FetchAlleToegelatenZiekenhuizen();
    Task<ToegelatenZiekenhuis> AddOrEditToegelatenZiekenhuis(ToegelatenZiekenhuis ziekenhuis, string newId);
}

public class ZiekenhuisService : IZiekenhuisService
{
    private readonly IZiekenHuisRepository _repository;

    public ZiekenhuisService(IZiekenHuisRepository repository)
    {
        _repository = repository;
    }

    public Task<List<ToegelatenZiekenhuis>> FetchAlleToegelatenZiekenhuizen() => _repository.FetchAllToegelatenZiekenhuizen().ContentOrThrow();

    /// <summary>
    /// Same rule as the organisations: a non-empty newId adds under that id, otherwise an edit.
    /// </summary>
    public Task<ToegelatenZiekenhuis> AddOrEditToegelatenZiekenhuis(ToegelatenZiekenhuis ziekenhuis, string newId)
    {
        // A null or empty newId makes this an edit under the hospital's current Id; any other
        // value makes it an add under that value.
        if (string.IsNullOrEmpty(newId))
        {
            return _repository.EditToegelatenZiekenhuis(ziekenhuis.Id, ziekenhuis).ContentOrThrow();
        }
        // This overwrites the caller's object before the repository call, so the caller sees the
        // new Id even if the add then fails.
        ziekenhuis.Id = newId;
        return _repository.AddToegelatenZiekenhuis(ziekenhuis).ContentOrThrow();
    }
}
