/*
 * Manages access tokens and division consumers through the injected API client, covering listing,
 * adding and removing each. Every method forwards its arguments to one API call inside the
 * inherited Call helper, which yields the returned Result. Removing a token and adding or removing
 * a division consumer return the non-generic Result with no data. Adding a token returns the
 * created AccessTokens.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using DorneNo.Model;
using DorneNo.Model.Api;
using DorneNo.Model.Common;
using DorneNo.Model.Requests;

namespace DorneNo.Repositories;

public class SecurityTokensRepository : HttpRepository, ISecurityTokensRepository
{
    private readonly IDorneNoApi _api;

    public SecurityTokensRepository(IDorneNoApi api)
    {
        _api = api;
    }
    public Task<Result<List<AccessTokens>>> FetchAllAccessTokens()
    {
        return Call(async () =>
        {
            return await _api.GetAllAccessTokens();
        });
    }

    /// <summary>
    /// A token is created from a DivisionConsumer, and the API's response is handed back to the
    /// caller.
    /// </summary>
    public Task<Result<AccessTokens>> AddAccessToken(DivisionConsumer divisionConsumer)
    {
        return Call(async () =>
        {
            return await _api.AddAccessToken(divisionConsumer);
        });
    }

    public Task<Result> RemoveAccessToken(string tokenId)
    {
        return Call(async () =>
        {
            await _api.DeleteAccessToken(tokenId);
        });
    }

    /// <summary>
    /// Division consumers are the only paged listing here; tokens come back as a full list.
    /// </summary>
    public Task<Result<PagedResult<DivisionConsumer>>> FetchAllDivisionConsumers(PaginatedRequest request)
    {
        return Call(async () =>
        {
            return await _api.GetAllDivisionConsumer(request);
        });
    }

    public Task<Result> AddDivisionConsumer(DivisionConsumer divisionConsumer)
    {
        return Call(async () =>
        {
            await _api.AddDivisionConsumer(divisionConsumer);
        });
    }

    public Task<Result> RemoveDivisionConsumer(string divisionId)
    {
        return Call(async () =>
        {
            await _api.DeleteDivisionConsumer(divisionId);
        });
    }
}
