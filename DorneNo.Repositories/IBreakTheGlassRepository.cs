/*
 * Declares how to list break-the-glass detail records within an optional date range, page by page,
 * and how to file a new request for a patient SSIN with a reason.
 */
using System;
using System.Threading.Tasks;
using DorneNo.Model;
using DorneNo.Model.Common;
using DorneNo.Model.Requests;

namespace DorneNo.Repositories
{
    public interface IBreakTheGlassRepository
    {
        Task<Result<PagedResult<ConsumerBreakTheGlassDetail>>> FetchBreakTheGlass(DateTime? fromDate, DateTime? toDate,
            PaginatedRequest request);

        Task<Result> RequestBreakTheGlass(string ssin, string reason);
    }
}
