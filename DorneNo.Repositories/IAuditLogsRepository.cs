/*
 * Declares a paged audit-log query narrowed by an optional date window, an optional
 * break-the-glass flag, an audit tab and a patient SSIN.
 */
using System;
using System.Threading.Tasks;
using DorneNo.Model;
using DorneNo.Model.Common;
using DorneNo.Model.Requests;

namespace DorneNo.Repositories
{
    public interface IAuditLogsRepository
    {
        Task<Result<PagedResult<AuditLog>>> FetchAuditLogs(DateTime? fromdate, DateTime? toDate, bool? onlyShowBreakTheGlass, PaginatedRequest paginatedRequest, AuditTabsEnum tab, string ssin);
    }
}
