/*
 * FetchKatzAndWeckx deserializes the embedded profiel resource into a paged FullProfiel set on
 * each call and wraps it in a Result. The patient SSIN and the paging request are ignored.
 */
using System.Threading.Tasks;
using DorneNo.Model;
using DorneNo.Model.Common;
using DorneNo.Model.Requests;

namespace DorneNo.Repositories.JsonRepositories
{
    public class ProfielJsonRepository : IProfielRepository
    {
        private const string JsonFilename = "profiel.json";
        public Task<Result<PagedResult<FullProfiel>>> FetchKatzAndWeckx(string patientSsin, PaginatedRequest paginatedRequest)
        {
            var profielen = JsonHelper.Read<PagedResult<FullProfiel>>(JsonFilename);
            return Task.FromResult(new Result<PagedResult<FullProfiel>>
            {
                Content = profielen
            });
        }
    }
}
