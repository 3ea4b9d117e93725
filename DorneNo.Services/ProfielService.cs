/*
 * Loads a patient's Katz and Weckx profiles a page at a time. previouslyFetchedIds defaults to
 * null, the same value FirstPage uses for a first call, and later calls pass the ids already
 * shown. An error result is thrown as a ServiceException.
 */
using DorneNo.Model;
using DorneNo.Model.Common;
using DorneNo.Repositories;

namespace DorneNo.Services;

public interface IProfielService
{
    Task<PagedResult<FullProfiel>> LoadKatzAndWeckx(string insz, int count, string previouslyFetchedIds = null);
}

public class ProfielService : IProfielService
{
    private readonly IProfielRepository _repository;

    public ProfielService(IProfielRepository repository)
    {
        _repository = repository;
    }

    public Task<PagedResult<FullProfiel>> LoadKatzAndWeckx(string insz, int count, string previouslyFetchedIds = null)
        => _repository.FetchKatzAndWeckx(insz, ServiceHelper.Page(count, previouslyFetchedIds)).ContentOrThrow();
}
