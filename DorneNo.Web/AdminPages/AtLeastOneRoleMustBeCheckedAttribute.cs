using System.ComponentModel.DataAnnotations;

namespace DorneNo.Web.AdminPages
{
    /// <summary>
    /// Valid when at least one role in the list is selected.
    /// </summary>
    public class AtLeastOneRoleMustBeCheckedAttribute : ValidationAttribute
    {
        public override bool IsValid(object value)
        {
            return value is IEnumerable<UserRole> roles && roles.Any(x => x.IsSelected);
        }
    }
}
