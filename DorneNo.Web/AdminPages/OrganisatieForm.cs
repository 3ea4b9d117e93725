/*
 * Holds this form's input with its field checks; Id carries no check, and error texts come from
 * AppResources by resource name.
 */
using DorneNo.Web.wwwroot.Resources;
using System.ComponentModel.DataAnnotations;

namespace DorneNo.Web.AdminPages
{
    public class OrganisatieForm
    {
        public string Id { get; set; }

        /// <summary>
        /// Allows only two to 255 digits, so "0123456789" passes while "1" or "0123.456.789" fail.
        /// </summary>
        [Required(ErrorMessageResourceType = typeof(AppResources), ErrorMessageResourceName = "KBONummerOngeldigLabel")]
        [RegularExpression("^[0-9]{2,255}$", ErrorMessageResourceType = typeof(AppResources), ErrorMessageResourceName = "KBONummerOngeldigLabel")]
        public string IdNummer { get; set; }

        [Required(ErrorMessageResourceType = typeof(AppResources), ErrorMessageResourceName = "NaamOngeldigLabel")]
        [MaxLength(50, ErrorMessageResourceType = typeof(AppResources), ErrorMessageResourceName = "NaamOngeldigLabel")]
        public string Naam { get; set; }

        /// <summary>
        /// The nullable type lets Required catch an unset date; a plain DateTime always has a value
        /// and would always pass.
        /// </summary>
        [Required(ErrorMessageResourceType = typeof(AppResources), ErrorMessageResourceName = "DatumIsVerplichtLabel")]
        public DateTime? StartDatum { get; set; }

        [Required(ErrorMessageResourceType = typeof(AppResources), ErrorMessageResourceName = "DatumIsVerplichtLabel")]
        public DateTime? EindDatum { get; set; }
    }
}
