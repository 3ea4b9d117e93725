/*
 * Holds the problem-report fields with data-annotation rules whose error messages come from
 * AppResources, so a validating form shows localized text per field.
 */
using System.ComponentModel.DataAnnotations;
using DorneNo.Web.wwwroot.Resources;

namespace DorneNo.Web.Pages.FeedbackPage
{
    /// <summary>
    /// The problem report: the division it goes to, the sender's e-mail, an optional phone number and the text.
    /// </summary>
    public class MeldEenProbleemForm
    {
        /// <summary>
        /// Null or an empty string fails with the GelieveEenTeKiezen message.
        /// </summary>
        [Required(ErrorMessageResourceType = typeof(AppResources), ErrorMessageResourceName = nameof(AppResources.GelieveEenTeKiezenLabel))]
        public string? Division { get; set; }

        [Required(ErrorMessageResourceType = typeof(AppResources), ErrorMessageResourceName = nameof(AppResources.EmailOngeldigLabel))]
        [RegularExpression(@"^([\w\.\-]+)@([\w\-]+)((\.(\w+))+)$", ErrorMessageResourceType = typeof(AppResources), ErrorMessageResourceName = nameof(AppResources.EmailOngeldigLabel))]
        public string? Email { get; set; }

        /// <summary>
        /// Optional, because the regex check passes on null or empty; otherwise it needs six or
        /// more digits, spaces or / . ( ) -, so "+32 9 123 45 67" passes and "12345" fails.
        /// </summary>
        [RegularExpression(@"^\+?[\d\s/.()-]{6,}$", ErrorMessageResourceType = typeof(AppResources), ErrorMessageResourceName = nameof(AppResources.TelefoonnummerOngeldigLabel))]
        public string? Telefoonnummer { get; set; }

        /// <summary>
        /// Empty, whitespace-only and over-500-character text all give the same message.
        /// </summary>
        [Required(ErrorMessageResourceType = typeof(AppResources), ErrorMessageResourceName = nameof(AppResources.ReageerOngeldigLabel))]
        [StringLength(500, ErrorMessageResourceType = typeof(AppResources), ErrorMessageResourceName = nameof(AppResources.ReageerOngeldigLabel))]
        public string? Feedback { get; set; }
    }
}
