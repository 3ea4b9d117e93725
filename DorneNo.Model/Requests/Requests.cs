namespace DorneNo.Model.Requests
{
    /// <summary>
    /// One page of a list: at most PageSize items, leaving out the ids already fetched
    /// (PreviouslyFetchedIds, joined with ';').
    /// </summary>
    public class PaginatedRequest
    {
        public int PageSize { get; set; }
        public string PreviouslyFetchedIds { get; set; }
    }
}
