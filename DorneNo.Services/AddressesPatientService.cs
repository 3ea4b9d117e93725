/*
 * Looks up a patient's addresses by insz in the repository and unwraps the result, so a repository
 * error reaches the caller as a ServiceException carrying its message.
 */
using DorneNo.Model;
using DorneNo.Repositories;

namespace DorneNo.Services;

public interface IAddressesPatientService
{
    Task<List<AdresPatient>> FetchAddressesPatient(string insz);
}

public class AddressesPatientService : IAddressesPatientService
{
    private readonly IAddressesPatientRepository _repository;

    public AddressesPatientService(IAddressesPatientRepository repository)
    {
        _repository = repository;
    }

    public Task<List<AdresPatient>> FetchAddressesPatient(string insz) => _repository.FetchAddressesPatient(insz).ContentOrThrow();
}
