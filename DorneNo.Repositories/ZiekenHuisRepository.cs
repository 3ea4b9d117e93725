/*
 * Lists, adds and edits permitted hospitals through the injected API client, with each call
 * wrapped by the inherited Call helper. Add and edit return the hospital as the API sends it back.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using DorneNo.Model;
using DorneNo.Model.Api;

namespace DorneNo.Repositories;

public class ZiekenHuisRepository : HttpRepository, IZiekenHuisRepository
{
    private readonly IDorneNoApi _api;

    public ZiekenHuisRepository(IDorneNoApi api)
    {
        _api = api;
    }
    public Task<Result<List<ToegelatenZiekenhuis>>> FetchAllToegelatenZiekenhuizen()
    {
        return Call(async () =>
        {
            // The full list of hospitals comes back unpaged.
            return await _api.GetAllToegelatenZiekenHuizen();
        });
    }

    public Task<Result<ToegelatenZiekenhuis>> AddToegelatenZiekenhuis(ToegelatenZiekenhuis ziekenhuis)
    {
        return Call(async () => 
        {
            return await _api.AddToegelatenZiekenHuis(ziekenhuis);
        });
    }

    public Task<Result<ToegelatenZiekenhuis>> EditToegelatenZiekenhuis(string id, ToegelatenZiekenhuis ziekenhuis)
    {
        return Call(async () =>
        {
            // The id picks the hospital to change and is sent together with the new data.
            return await _api.EditToegelatenZiekenHuis(id,ziekenhuis);
            
        });
    }
}
