/*
 * Validation rules for a feedback form: an email, text of at most 500 characters, and an optional
 * attachment whose name and size are checked.
 */
using System.ComponentModel.DataAnnotations;
using DorneNo.Web.wwwroot.Resources;

namespace DorneNo.Web.Pages.ReageerKnop
{
    public class MaxFileSizeAttribute : ValidationAttribute
    {
        public override bool IsValid(object value)
        {
            // Only byte arrays are measured; null or any other value passes, and exactly 2,000,000
            // bytes is still valid.
            if ((value is byte[] bytes && bytes.Length > 2000000))
            {
                return false;
            }
            return true;
        }
    }
    public class ReageerForm
    {
        /// <summary>
        /// A missing address and a malformed one show the same message.
        /// </summary>
        [Required(ErrorMessageResourceType = typeof(AppResources), ErrorMessageResourceName = nameof(AppResources.EmailOngeldigLabel))]
        [RegularExpression(@"^([\w\.\-]+)@([\w\-]+)((\.(\w+))+)$", ErrorMessageResourceType = typeof(AppResources), ErrorMessageResourceName = nameof(AppResources.EmailOngeldigLabel))]
        public string? GebruikersEmail { get; set; }

        [Required(ErrorMessageResourceType = typeof(AppResources), ErrorMessageResourceName = nameof(AppResources.ReageerOngeldigLabel))]
        [StringLength(500, ErrorMessageResourceType = typeof(AppResources), ErrorMessageResourceName = nameof(AppResources.ReageerOngeldigLabel))]
        public string? FeedbackInhoud { get; set; }

        /// <summary>
        /// The match is case-sensitive, so "scan.PDF" fails while "scan.pdf" passes.
        /// </summary>
        [RegularExpression("(.*)\\.(pdf|jpg|jpeg|bmp|gif|png)$", ErrorMessageResourceType = typeof(AppResources), ErrorMessageResourceName = nameof(AppResources.ExtensieNietToegelatenError))]
        public string? BestandNaam { get; set; }


        /// <summary>
        /// Caps the array at 2 * 1024 * 1024 = 2,097,152 bytes.
        /// </summary>
        [MaxLength(2 * 1024 * 1024, ErrorMessageResourceType = typeof(AppResources), ErrorMessageResourceName = nameof(AppResources.BijlageTeGrootError))]
        public byte[]? BestandData { get; set; }
    }
}
