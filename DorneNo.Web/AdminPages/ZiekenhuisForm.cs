/*
 * Holds this form's input with its field checks; Id carries no check, and error texts come from
 * AppResources by resource name.
 */
using DorneNo.Web.wwwroot.Resources;
using System.ComponentModel.DataAnnotations;

namespace DorneNo.Web.AdminPages
{
    public class ZiekenhuisForm
    {
        public string Id { get; set; }

        /// <summary>
        /// Exactly eight digits, so "12345678" passes and "1234567" or "1234567-8" fail; Required
        /// rejects the empty value the pattern accepts.
        /// </summary>
        [Required(ErrorMessageResourceType = typeof(AppResources), ErrorMessageResourceName = "RIZIVOngeldigLabel")]
        [RegularExpression("^[0-9]{8}$", ErrorMessageResourceType = typeof(AppResources), ErrorMessageResourceName = "RIZIVOngeldigLabel")]
        public string Riziv { get; set; }

        [Required(ErrorMessageResourceType = typeof(AppResources), ErrorMessageResourceName = "NaamOngeldigLabel")]
        [MaxLength(50, ErrorMessageResourceType = typeof(AppResources), ErrorMessageResourceName = "NaamOngeldigLabel")]
        public string Naam { get; set; }

        /// <summary>
        /// Nullable so that Required can catch an unset date; EindDatum below works the same way.
        /// </summary>
        [Required(ErrorMessageResourceType = typeof(AppResources), ErrorMessageResourceName = "DatumIsVerplichtLabel")]
        public DateTime? StartDatum { get; set; }

        [Required(ErrorMessageResourceType = typeof(AppResources), ErrorMessageResourceName = "DatumIsVerplichtLabel")]
        public DateTime? EindDatum { get; set; }
    }
}
