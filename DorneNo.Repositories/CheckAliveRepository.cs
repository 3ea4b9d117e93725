/*
 * Asks the API whether the given division responds and returns its CheckAlive payload. The call is
 * wrapped in the inherited Call, so connection failures are retried with backoff.
 */
using DorneNo.Model;
using DorneNo.Model.Api;
using System.Threading.Tasks;


namespace DorneNo.Repositories
{
    public class CheckAliveRepository : HttpRepository, ICheckAliveRepository
    {
        private readonly IDorneNoApi _api;

        public CheckAliveRepository(IDorneNoApi api)
        {
            _api = api;
        }

        public Task<Result<CheckAlive>> FetchCheckAlive(string division)
        {
            return Call(async () =>
            {
                return await _api.GetCheckAlive(division);
            });
        }
    }
}
