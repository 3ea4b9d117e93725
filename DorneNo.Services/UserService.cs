/*
 * Fetches the user and admin consumer objects and a patient's info by ssin, and switches the
 * active division, getting back a TokenResponse. Each call returns the repository's content and
 * turns an error result into a ServiceException with the repository's message.
 */
using DorneNo.Model;
using DorneNo.Repositories;

namespace DorneNo.Services;

public interface IUserService
{
    Task<UserConsumer> FetchUserObject();
    Task<AdminConsumer> FetchAdminUserObject();
    Task<FullPatient> FetchPatient(string ssin);
    Task<TokenResponse> SwitchDivision(string division);
}

public class UserService : IUserService
{
    private readonly IUserRepository _repository;

    public UserService(IUserRepository repository)
    {
        _repository = repository;
    }

    public Task<UserConsumer> FetchUserObject() => _repository.FetchUserConsumer().ContentOrThrow();

    public Task<AdminConsumer> FetchAdminUserObject() => _repository.FetchAdminUserConsumer().ContentOrThrow();

    public Task<FullPatient> FetchPatient(string ssin) => _repository.FetchPatientInfo(ssin).ContentOrThrow();

    public Task<TokenResponse> SwitchDivision(string division) => _repository.SwitchDivision(division).ContentOrThrow();
}
