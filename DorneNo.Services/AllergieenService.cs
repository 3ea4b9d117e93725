/*
 * Fetches a patient's allergies a page at a time, either the current ones or the history, as
 * onlyCurrent picks. Both public methods go through Fetch and differ only in the paging request:
 * the first page is ten items with no ids, and LoadMore sends the caller's count and the ids
 * already shown.
 */
using DorneNo.Model;
using DorneNo.Model.Common;
using DorneNo.Model.Requests;
using DorneNo.Repositories;

namespace DorneNo.Services;

public interface IAllergieenService
{
    Task<PagedResult<Allergie>> FetchAllergieen(string insz, bool onlyCurrent);
    Task<PagedResult<Allergie>> LoadMore(string insz, int count, string ids, bool onlyCurrent);
}

public class AllergieenService : IAllergieenService
{
    private readonly IAllergieenRepository _repository;

    public AllergieenService(IAllergieenRepository repository)
    {
        _repository = repository;
    }

    public Task<PagedResult<Allergie>> FetchAllergieen(string insz, bool onlyCurrent) => Fetch(insz, ServiceHelper.FirstPage(), onlyCurrent);

    public Task<PagedResult<Allergie>> LoadMore(string insz, int count, string ids, bool onlyCurrent)
        => Fetch(insz, ServiceHelper.Page(count, ids), onlyCurrent);

    private Task<PagedResult<Allergie>> Fetch(string insz, PaginatedRequest request, bool onlyCurrent)
        => (onlyCurrent ? _repository.FetchCurrentAllergies(insz, request) : _repository.FetchHistoricalAllergies(insz, request)).ContentOrThrow();
}
