/*
 * Exposes listing, adding and removal of administrators as Result-returning tasks. Each
 * IDorneNoApi call is passed through the inherited Call, which retries transient HTTP failures and
 * returns API errors as error messages instead of throwing.
 */
using DorneNo.Model;
using DorneNo.Model.Api;
using DorneNo.Model.Common;
using DorneNo.Model.Requests;
using System.Threading.Tasks;

namespace DorneNo.Repositories
{
    public class AdministratorRepository : HttpRepository, IAdministratorRepository
    {
        /// <summary>
        /// The injected API client is shared by all three methods; it is set once in the
        /// constructor and never reassigned.
        /// </summary>
        private readonly IDorneNoApi _api;

        public AdministratorRepository(IDorneNoApi api)
        {
            _api = api;
        }

        public Task<Result<PagedResult<Model.Administrator>>> FetchAdministrators(
            PaginatedRequest paginatedRequest)
        {
            return Call(async () =>
            {
                return await _api.GetAdministrators(paginatedRequest);
            });
        }

        /// <summary>
        /// Nothing is returned on success, so the non-generic Call is used and the caller only sees
        /// HasError and ErrorMessage.
        /// </summary>
        public Task<Result> AddAdministrator(AddAdministratorModel administrator)
        {
            return Call(async () =>
            {
                await _api.AddAdministrator(administrator);
            });
        }

        public Task<Result> RemoveAdministrator(string adminId)
        {
            return Call(async () =>
            {
                await _api.DeleteAdministrator(adminId);
            });
        }
    }
}
