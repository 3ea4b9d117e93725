/*
 * Lists, pages, adds and removes administrators through the repository. Listing asks for a first
 * page of ten, and LoadMore passes the caller's page size and the ids already fetched. A failed
 * fetch throws a ServiceException, a failed removal returns false, and adding hands the Result
 * back unchanged.
 */
using DorneNo.Model;
using DorneNo.Model.Common;
using DorneNo.Repositories;

namespace DorneNo.Services;

public interface IAdministratorService
{
    Task<PagedResult<Administrator>> FetchAdministrator();
    Task<PagedResult<Administrator>> LoadMore(int count, string ids);
    Task<Result> AddAdministrator(AddAdministratorModel administrator);
    Task<bool> RemoveAdministrator(string adminId);
}

public class AdministratorService : IAdministratorService
{
    private readonly IAdministratorRepository _repository;

    public AdministratorService(IAdministratorRepository repository)
    {
        _repository = repository;
    }

    public Task<PagedResult<Administrator>> FetchAdministrator() => _repository.FetchAdministrators(ServiceHelper.FirstPage()).ContentOrThrow();

    public Task<PagedResult<Administrator>> LoadMore(int count, string ids)
        => _repository.FetchAdministrators(ServiceHelper.Page(count, ids)).ContentOrThrow();

    /// <summary>
    /// Returns the Result itself: the form reads HasError.
    /// </summary>
    public Task<Result> AddAdministrator(AddAdministratorModel administrator) => _repository.AddAdministrator(administrator);

    /// <summary>
    /// Returns false when the repository reports an error, and the error message itself is dropped.
    /// </summary>
    public Task<bool> RemoveAdministrator(string adminId) => _repository.RemoveAdministrator(adminId).Succeeded();
}
