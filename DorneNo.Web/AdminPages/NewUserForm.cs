/*
 * Holds a new user's input and declares the checks each field must pass, with error texts taken
 * from AppResources by resource name; Gebruikersrollen lists one UserRole per role, whose
 * IsSelected flag records the choice.
 */
using DorneNo.Web.wwwroot.Resources;
using DorneNo.Model;
using System.ComponentModel.DataAnnotations;

namespace DorneNo.Web.AdminPages
{
    public class NewUserForm
    {
        /// <summary>
        /// Required is needed because the pattern accepts an empty value; the pattern asks for
        /// exactly eleven digits, so "12345678901" passes and ten digits or a separator fail.
        /// </summary>
        [Required(ErrorMessageResourceType = typeof(AppResources), ErrorMessageResourceName = "InszOngeldigLabel")]
        [RegularExpression("^[0-9]{11}$", ErrorMessageResourceType = typeof(AppResources), ErrorMessageResourceName = "InszOngeldigLabel")]
        public string Insz { get; set; }

        [Required(ErrorMessageResourceType = typeof(AppResources), ErrorMessageResourceName = "NaamOngeldigLabel")]
        [MaxLength(50, ErrorMessageResourceType = typeof(AppResources), ErrorMessageResourceName = "NaamOngeldigLabel")]
        public string Naam { get; set; }

        [Required(ErrorMessageResourceType = typeof(AppResources), ErrorMessageResourceName = "VoornaamOngeldigLabel")]
        [MaxLength(50, ErrorMessageResourceType = typeof(AppResources), ErrorMessageResourceName = "VoornaamOngeldigLabel")]
        public string Voornaam { get; set; }

        /// <summary>
        /// Required fails only on a null list, so the default list with nothing selected still
        /// passes it.
        /// </summary>
        [Required(ErrorMessageResourceType = typeof(AppResources), ErrorMessageResourceName = "GelieveEenWaardeTeSelecterenLabel")]
        [AtLeastOneRoleMustBeChecked(ErrorMessageResourceType = typeof(AppResources), ErrorMessageResourceName = "GelieveEenWaardeTeSelecterenLabel")]
        public List<UserRole> Gebruikersrollen { get; set; } = new List<UserRole> {
             new UserRole{ Role = AdminRoles.Admin.ToString(), IsSelected = false},
             new UserRole { Role = AdminRoles.Monitor.ToString(), IsSelected=false }
         };
    }

    public class UserRole
    {
        public string Role { get; set; }
        public bool IsSelected { get; set; }
    }
}
