/*
 * Fetches a patient's statuses page by page. FetchStatussen asks for the first ten, and LoadMore
 * asks for the caller's count after the ids already fetched. Both throw a ServiceException
 * carrying the repository's message on error.
 */
using DorneNo.Model;
using DorneNo.Model.Common;
using DorneNo.Repositories;

namespace DorneNo.Services;

public interface IStatusService
{
    Task<PagedResult<FullStatus>> FetchStatussen(string insz);
    Task<PagedResult<FullStatus>> LoadMore(string insz, int count, string ids);
}

public class StatusService : IStatusService
{
    private readonly IStatusRepository _repository;

    public StatusService(IStatusRepository repository)
    {
        _repository = repository;
    }

    public Task<PagedResult<FullStatus>> FetchStatussen(string insz) => _repository.FetchStatussen(insz, ServiceHelper.FirstPage()).ContentOrThrow();

    public Task<PagedResult<FullStatus>> LoadMore(string insz, int count, string ids)
        => _repository.FetchStatussen(insz, ServiceHelper.Page(count, ids)).ContentOrThrow();
}
