/*
 * Fetches a patient's contact persons by insz from the repository and returns the content, or
 * throws a ServiceException with the repository's error message when the call fails.
 */
using DorneNo.Model;
using DorneNo.Repositories;

namespace DorneNo.Services;

public interface IContactPersonenService
{
    Task<ContactPersonen> FetchContactPersonen(string insz);
}

public class ContactPersonenService : IContactPersonenService
{
    private readonly IContactPersonenRepository _repository;

    public ContactPersonenService(IContactPersonenRepository repository)
    {
        _repository = repository;
    }

    public Task<ContactPersonen> FetchContactPersonen(string insz) => _repository.FetchContactPersonen(insz).ContentOrThrow();
}
