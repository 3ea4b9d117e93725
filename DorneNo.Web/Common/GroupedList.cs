namespace DorneNo.Web.Common
{
    /// <summary>
    /// A list of items under a group name.
    /// </summary>
    public class GroupedList<T> : List<T>
    {
        public GroupedList(string name, IEnumerable<T> items) : base(items)
        {
            Name = name;
        }

        public string Name { get; }
    }
}
