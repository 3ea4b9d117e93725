/*
 * Carries a list of HomeMenuItem and a parent id as event data; the constructor sets both.
 */
using DorneNo.Model;

namespace DorneNo.Web.Common
{
    public class AddMenuItemsEventArgs : EventArgs
    {
        public AddMenuItemsEventArgs(List<HomeMenuItem> menuItems, string parentId)
        {
            MenuItems = menuItems;
            ParentId = parentId;
        }

        public List<HomeMenuItem> MenuItems { get; set; } = null!;

        public string ParentId { get; set; }
    }
}
