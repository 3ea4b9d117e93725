/*
 * Fetches the department overview for a patient by insz from the repository. An error result
 * becomes a ServiceException whose message is the repository's ErrorMessage.
 */
using DorneNo.Model;
using DorneNo.Repositories;

namespace DorneNo.Services;

public interface IDepartementService
{
    Task<DepartementOverview> FetchDepartementContact(string insz);
}

public class DepartementService : IDepartementService
{
    private readonly IDepartementRepository _repository;

    public DepartementService(IDepartementRepository repository)
    {
        _repository = repository;
    }

    public Task<DepartementOverview> FetchDepartementContact(string insz) => _repository.FetchDepartementContact(insz).ContentOrThrow();
}
