/*
 * Lists a patient's reports page by page and downloads report content in two ways: through the API
 * by report id, or directly from a URL with a plain HttpClient. Every path is wrapped by the
 * inherited Call for retry and error mapping.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using DorneNo.Model;
using DorneNo.Model.Api;
using DorneNo.Model.Common;
using DorneNo.Model.Requests;

namespace DorneNo.Repositories
{
    public class DocumentenRepository : HttpRepository, IDocumentenRepository
    {
        private readonly IDorneNoApi _api;

        public DocumentenRepository(IDorneNoApi api)
        {
            _api = api;
        }

        public Task<Result<PagedResult<Verslag>>> FetchDocumenten(string patientSsin, PaginatedRequest paginatedRequest)
        {
            return Call(async () =>
            {
                return await _api.GetVerslag(patientSsin, paginatedRequest);
            });
        }

        /// <summary>
        /// Download a document with a VerslagId.
        /// </summary>
        public Task<Result<VerslagBestand>> DownloadDocument(string patientSsin, string verslagId, bool shouldBeGenerated = false)
        {
            return Call(async () =>
            {
                return await _api.GetVerslagBestand(patientSsin, verslagId, shouldBeGenerated);
            });
        }

        /// <summary>
        /// Downloads a document by url.
        /// </summary>
        public Task<Result<string>> DownloadFile(string path)
        {
            return Call(async () =>
            {
                // A new client is created on each call; a connection failure in GetAsync throws
                // HttpRequestException, which Call retries up to three times.
                using var client = new HttpClient();
                using var response = await client.GetAsync(path).ConfigureAwait(false);
                // A non-success status does not throw, so Content comes back null while HasError
                // stays false.
                if (response.IsSuccessStatusCode)
                {
                    using (var ms = new System.IO.MemoryStream())
                    {
                        // The whole body is buffered in memory before Base64 encoding; for
                        // example, a 3-byte file becomes a 4-character string.
                        await (await response.Content.ReadAsStreamAsync()).CopyToAsync(ms);
                        return Convert.ToBase64String(ms.ToArray());
                    }
                }

                return null;
            });
        }
    }
}
