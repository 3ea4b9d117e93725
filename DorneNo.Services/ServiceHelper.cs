using DorneNo.Model;
using DorneNo.Model.Requests;

namespace DorneNo.Services;

internal static class ServiceHelper
{
    // Size of the first page of a list whose page asks for no size of its own.
    private const int FirstPageSize = 10;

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

    /// <summary>
    /// True when the call has no error.
    /// </summary>
    public static async Task<bool> Succeeded<TResult>(this Task<TResult> call) where TResult : Result
    {
        return !(await call).HasError;
    }

    /// <summary>
    /// The count the page passes is the page size; ids are the already fetched ids as "id1;id2;".
    /// </summary>
    public static PaginatedRequest Page(int count, string ids)
    {
        return new PaginatedRequest { PageSize = count, PreviouslyFetchedIds = ids };
    }

    public static PaginatedRequest FirstPage() => Page(FirstPageSize, null);
}
