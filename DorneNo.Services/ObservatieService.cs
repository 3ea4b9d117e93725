/*
 * Fetches a patient's observations between fromDate and toDate. The date strings go to the
 * repository unchanged, and the paged content is returned or a ServiceException is thrown on
 * error.
 */
using DorneNo.Model;
using DorneNo.Model.Common;
using DorneNo.Repositories;

namespace DorneNo.Services;

public interface IObservatieService
{
    Task<PagedResult<FullObservatie>> FetchObservaties(string insz, string fromDate, string toDate);
}

public class ObservatieService : IObservatieService
{
    private readonly IObservatieRepository _repository;

    public ObservatieService(IObservatieRepository repository)
    {
        _repository = repository;
    }

    public Task<PagedResult<FullObservatie>> FetchObservaties(string insz, string fromDate, string toDate)
        => _repository.FetchCurrentObservaties(insz, fromDate, toDate).ContentOrThrow();
}
