/*
 * Deletes and updates access rights through the injected API client, with each call wrapped by the
 * inherited Call helper so callers receive a Result rather than the raw response.
 */
using System.Threading.Tasks;
using DorneNo.Model;
using DorneNo.Model.Api;

namespace DorneNo.Repositories;

public class ToegangsRechtenRepository : HttpRepository, IToegangsRechtenRepository
{
    private readonly IDorneNoApi _api;

    public ToegangsRechtenRepository(IDorneNoApi api)
    {
        _api = api;
    }

    /// <summary>
    /// Access rights are removed by their own id.
    /// </summary>
    public Task<Result> RemoveToegangsRechten(string id)
    {
        return Call(async () =>
        {
            await _api.DeleteToegangsRechten(id);
        });
    }

    public Task<Result<ToegangsRechten>> UpdateToegangsRechten(ToegangsRechten toegangsRechten)
    {
        return Call(async () =>
        {
            // The whole ToegangsRechten object is sent, and the version the API returns is passed
            // back to the caller.
            return await _api.UpdateToegangsRechten(toegangsRechten);
        });
    }
}
