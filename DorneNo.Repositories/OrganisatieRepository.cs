/*
 * Manages the list of permitted organisations through the injected API client, covering listing,
 * adding, editing and deleting. Each method passes its single API call as an async lambda to the
 * inherited Call helper, which turns the call into the Result handed back to the caller.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using DorneNo.Model;
using DorneNo.Model.Api;

namespace DorneNo.Repositories;

public class OrganisatieRepository : HttpRepository, IOrganisatieRepository
{
    private readonly IDorneNoApi _api;

    public OrganisatieRepository(IDorneNoApi api)
    {
        _api = api;
    }
    public Task<Result<List<ToegelatenOrganisatie>>> FetchAllToegelatenOrganisaties()
    {
        return Call(async () =>
        {
            return await _api.FetchAllToegelatenOrganisaties();
        });
    }

    public Task<Result<ToegelatenOrganisatie>> AddToegelatenOrganisatie(ToegelatenOrganisatie organisatie)
    {
        return Call(async () =>
        {
            return await _api.AddToegelatenOrganisatie(organisatie);
        });
    }

    /// <summary>
    /// The id selects the record to edit and is sent together with the new organisation data; the
    /// API's returned version is passed back.
    /// </summary>
    public Task<Result<ToegelatenOrganisatie>> EditToegelatenOrganisatie(string id, ToegelatenOrganisatie organisatie)
    {
        return Call(async () =>
        {
            return await _api.EditToegelatenOrganisatie(id,organisatie);
        });
    }

    /// <summary>
    /// The delete call returns no content, so the lambda has no value and the non-generic Result is
    /// used.
    /// </summary>
    public Task<Result> RemoveOrganisatie(string organisatieId)
    {
        return Call(async () =>
        {
            await _api.DeleteOrganisatie(organisatieId);
        });
    }
    
}
