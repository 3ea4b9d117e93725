/*
 * Lists break-the-glass requests within an optional date window and submits new ones for a patient
 * SSIN with a reason. Each request goes through the inherited Call, so transient failures are
 * retried and errors come back as Result flags.
 */
using DorneNo.Model;
using DorneNo.Model.Api;
using DorneNo.Model.Common;
using DorneNo.Model.Requests;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace DorneNo.Repositories
{
    public class BreakTheGlassRepository : HttpRepository, IBreakTheGlassRepository
    {
        private readonly IDorneNoApi _api;

        public BreakTheGlassRepository(IDorneNoApi api)
        {
            _api = api;
        }

        /// <summary>
        /// Fetches break the glass requests
        /// </summary>
        public Task<Result<PagedResult<ConsumerBreakTheGlassDetail>>> FetchBreakTheGlass(
                DateTime? fromDate, DateTime? toDate, PaginatedRequest request)
        {
            // Dates are sent as yyyyMMdd strings under from and to; a missing bound leaves its key
            // out, so two nulls give an empty map.
            var parameters = new Dictionary<string, string>();
            if (fromDate.HasValue)
            {
                parameters.Add("from", fromDate.Value.ToString("yyyyMMdd"));
            }

            if (toDate.HasValue)
            {
                parameters.Add("to", toDate.Value.ToString("yyyyMMdd"));
            }

            return Call(async () =>
            {
                return await _api.GetBreakTheGlass(parameters, request);
            });
        }

        /// <summary>
        /// Sends a request to break the glass.
        /// </summary>
        public Task<Result> RequestBreakTheGlass(string ssin, string reason)
        {
            // The non-generic Call is used, so on a 412 reply the caller gets the server's message
            // field instead of a mapped key.
            return Call(async () =>
            {
                await _api.BreakTheGlass(ssin, reason);
            });
        }
    }
}
