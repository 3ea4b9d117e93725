/*
 * Fetches a patient's transmittable diseases a page at a time, either the current ones or the
 * history, as onlyCurrent picks. Both public methods build a paging request and hand it to Fetch:
 * the first call asks for ten items with no ids, and LoadMore asks for the caller's count after
 * the ids already shown. An error result becomes a ServiceException.
 */
using DorneNo.Model;
using DorneNo.Model.Common;
using DorneNo.Model.Requests;
using DorneNo.Repositories;

namespace DorneNo.Services;

public interface IOverdraagbareAandoeningenService
{
    Task<PagedResult<Aandoening>> FetchTransmittableDiseases(string insz, bool onlyCurrent);
    Task<PagedResult<Aandoening>> LoadMore(string insz, int count, string ids, bool onlyCurrent);
}

public class OverdraagbareAandoeningenService : IOverdraagbareAandoeningenService
{
    private readonly IOverdraagbareAandoeningenRepository _repository;

    public OverdraagbareAandoeningenService(IOverdraagbareAandoeningenRepository repository)
    {
        _repository = repository;
    }

    public Task<PagedResult<Aandoening>> FetchTransmittableDiseases(string insz, bool onlyCurrent)
        => Fetch(insz, ServiceHelper.FirstPage(), onlyCurrent);

    public Task<PagedResult<Aandoening>> LoadMore(string insz, int count, string ids, bool onlyCurrent)
        => Fetch(insz, ServiceHelper.Page(count, ids), onlyCurrent);

    private Task<PagedResult<Aandoening>> Fetch(string insz, PaginatedRequest request, bool onlyCurrent)
        => (onlyCurrent
            ? _repository.FetchCurrentTransmittableDiseases(insz, request)
            : _repository.FetchHistoricalTransmittableDiseases(insz, request)).ContentOrThrow();
}
