/*
 * One page of items in Payload; HasMore says whether more remain.
 */
namespace DorneNo.Model.Common
{
    public class PagedResult<T>
    {
        public bool HasMore { get; set; }
        public List<T> Payload { get; set; } = new List<T>();
    }
}
