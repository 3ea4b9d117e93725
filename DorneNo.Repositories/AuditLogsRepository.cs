/*
 * Builds an optional query-parameter map from a date range and a break-the-glass flag. It then
 * sends the map to one of three audit-log endpoints chosen by the tab, always through the
 * inherited Call for retry and error mapping.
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
    public class AuditLogsRepository : HttpRepository, IAuditLogsRepository
    {
        private readonly IDorneNoApi _api;

        public AuditLogsRepository(IDorneNoApi api)
        {
            _api = api;
        }

        public Task<Result<PagedResult<AuditLog>>> FetchAuditLogs(DateTime? fromdate,
                DateTime? toDate, bool? onlyShowBreakTheGlass,
                PaginatedRequest paginatedRequest, AuditTabsEnum tab,
                string ssin = "")
        {
            // Only filters that are set become keys, so with no filters the map is empty; the
            // lambdas capture this map, so every retry sends the same parameters.
            var parameters = new Dictionary<string, string>();

            if (fromdate.HasValue)
            {
                parameters.Add("from", fromdate.Value.ToString("yyyyMMdd"));
            }

            if (toDate.HasValue)
            {
                parameters.Add("to", toDate.Value.ToString("yyyyMMdd"));
            }

            // This is a lifted comparison: true adds "True", null also passes and adds the empty
            // string that a null bool? prints, and only false leaves the key out.
            if (onlyShowBreakTheGlass != false)
            {
                parameters.Add("breakTheGlass", onlyShowBreakTheGlass.ToString());
            }

            // Admin and any unlisted tab use the endpoint without ssin; Doctor and Patient also
            // send ssin, which defaults to an empty string.
            switch (tab)
            {
                case AuditTabsEnum.Admin:
                    return Call(async () =>
                    {
                        return await _api.GetAuditLogs(parameters, paginatedRequest);
                    });
                case AuditTabsEnum.Doctor:
                    return Call(async () =>
                    {
                        return await _api.GetAuditLogsDoctor(parameters, ssin, paginatedRequest);
                    });
                case AuditTabsEnum.Patient:
                    return Call(async () =>
                    {
                        return await _api.GetAuditLogsPatient(parameters, ssin, paginatedRequest);
                    });
                default:
                    return Call(async () =>
                    {
                        return await _api.GetAuditLogs(parameters, paginatedRequest);
                    });
            }
        }
    }
}
