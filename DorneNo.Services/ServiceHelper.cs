using DorneNo.Model;
using DorneNo.Model.Requests;

namespace DorneNo.Services;

internal static class ServiceHelper
{
    /// <summary>
    /// Returns the Content, or throws ServiceException with the ErrorMessage when HasError is set.
    /// </summary>
    public static async Task<T> ContentOrThrow<T>(this Task<Result<T>> call)
    {
        var result = await call;
        if (result.HasError)
        {
            throw new ServiceException(result.ErrorMessage);
        }
        return result.Content;
    }

    public static async Task<bool> Succeeded(this Task<Result> call)
    {
        return !(await call).HasError;
    }

    /// <summary>
    /// count is what the page passes (the number already shown, or the page size on a first
    /// fetch); ids are the already fetched ids as "id1;id2;".
    /// </summary>
    public static PaginatedRequest Page(int count, string ids)
    {
        return new PaginatedRequest { Count = count, PreviouslyFetchedIds = ids };
    }
}
