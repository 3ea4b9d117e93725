/*
 * Serves report data from an embedded JSON resource that JsonHelper deserializes on each call,
 * with every result wrapped in a Result. FetchDocumenten and DownloadDocument read the same
 * resource. The patient SSIN, paging request, report id and generation flag are never consulted,
 * so every call returns the same content.
 */
using System.Threading.Tasks;
using DorneNo.Model;
using DorneNo.Model.Common;
using DorneNo.Model.Requests;

namespace DorneNo.Repositories.JsonRepositories
{
    public class DocumentenJsonRepository : IDocumentenRepository
    {
        private const string JsonFilename = "documenten.json";

        public Task<Result<PagedResult<Verslag>>> FetchDocumenten(string patientSsin, PaginatedRequest paginatedRequest)
        {
            var documenten = JsonHelper.Read<PagedResult<Verslag>>(JsonFilename);
            return Task.FromResult(new Result<PagedResult<Verslag>>
            {
                Content = documenten,
            });
        }

        public Task<Result<VerslagBestand>> DownloadDocument(string patientSsin, string verslagId, bool shouldBeGenerated = false)
        {
            // This reads the same resource as the list, but as a VerslagBestand. System.Text.Json
            // skips JSON properties that have no matching member, so only the fields shared with
            // that type are filled.
            var documenten = JsonHelper.Read<VerslagBestand>(JsonFilename);
            return Task.FromResult(new Result<VerslagBestand>
            {
                Content = documenten,
            });
        }

        public Task<Result<string>> DownloadFile(string path)
        {
            throw new System.NotImplementedException();
        }
    }
}
