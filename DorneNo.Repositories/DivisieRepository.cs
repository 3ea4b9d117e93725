/*
 * Loads the full list of division names without arguments. The call is wrapped in the inherited
 * Call, so transient connection failures are retried and failures reach callers as Result flags.
 */
using DorneNo.Model;
using DorneNo.Model.Api;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace DorneNo.Repositories
{
    public class DivisieRepository : HttpRepository, IDivisieRepository
    {
        private readonly IDorneNoApi _api;

        public DivisieRepository(IDorneNoApi api)
        {
            _api = api;
        }

        public Task<Result<List<FullDivisionName>>> GetDivisions()
        {
            return Call(async () =>
            {
                return await _api.GetDivisions();
            });
        }
    }
}
