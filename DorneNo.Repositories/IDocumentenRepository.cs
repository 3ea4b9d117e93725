/*
 * Declares access to a patient's reports: a paged list, a single report file chosen by id with an
 * optional generation flag, and a file fetched by path as a string.
 */
using DorneNo.Model;
using System.Threading.Tasks;
using DorneNo.Model.Common;
using DorneNo.Model.Requests;

namespace DorneNo.Repositories
{
    public interface IDocumentenRepository
    {
        Task<Result<PagedResult<Verslag>>> FetchDocumenten(string patientSsin, PaginatedRequest paginatedRequest);

        Task<Result<VerslagBestand>> DownloadDocument(string patientSsin, string verslagId, bool shouldBeGenerated = false);

        Task<Result<string>> DownloadFile(string path);
    }
}
