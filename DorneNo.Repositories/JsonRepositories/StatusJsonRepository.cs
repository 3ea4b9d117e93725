/*
 * Returns statuses by deserializing the embedded resource named in JsonFilename as a paged
 * FullStatus set. The SSIN and paging request are ignored, so every call gives the same page.
 */
using System.Threading.Tasks;
using DorneNo.Model;
using DorneNo.Model.Common;
using DorneNo.Model.Requests;

namespace DorneNo.Repositories.JsonRepositories
{
    public class StatusJsonRepository : IStatusRepository
    {
        private const string JsonFilename = "allergieen.json";

        public Task<Result<PagedResult<FullStatus>>> FetchStatussen(string patientSsin, PaginatedRequest paginatedRequest)
        {
            var statussen = JsonHelper.Read<PagedResult<FullStatus>>(JsonFilename);
            return Task.FromResult(new Result<PagedResult<FullStatus>>
            {
                Content = statussen
            });
        }
    }
}
