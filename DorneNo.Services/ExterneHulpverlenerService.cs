/*
 * Fetches a patient's external care providers by insz and returns the repository's content,
 * raising a ServiceException with the repository's message when the result has an error.
 */
using DorneNo.Model;
using DorneNo.Repositories;

namespace DorneNo.Services;

public interface IExterneHulpverlenerService
{
    Task<ExterneHulpverlener> FetchExterneHulpverleners(string insz);
}

public class ExterneHulpverlenerService : IExterneHulpverlenerService
{
    private readonly IExterneHulpverlenerRepository _repository;

    public ExterneHulpverlenerService(IExterneHulpverlenerRepository repository)
    {
        _repository = repository;
    }

    public Task<ExterneHulpverlener> FetchExterneHulpverleners(string insz) => _repository.FetchExterneHulpverleners(insz).ContentOrThrow();
}
