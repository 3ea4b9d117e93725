/*
 * Asks the repository for the check-alive status of one division and returns its content, throwing
 * a ServiceException with the repository's message on error.
 */
using DorneNo.Model;
using DorneNo.Repositories;

namespace DorneNo.Services;

public interface ICheckAliveService
{
    Task<CheckAlive> FetchCheckAlive(string division);
}

public class CheckAliveService : ICheckAliveService
{
    private readonly ICheckAliveRepository _repository;

    public CheckAliveService(ICheckAliveRepository repository)
    {
        _repository = repository;
    }

    public Task<CheckAlive> FetchCheckAlive(string division) => _repository.FetchCheckAlive(division).ContentOrThrow();
}
