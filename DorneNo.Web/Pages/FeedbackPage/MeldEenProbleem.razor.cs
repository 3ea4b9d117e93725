/*
 * Renders the problem-report page: on init it sets the title, drops the "FED" division from the
 * app's divisions and, if exactly one remains, fills it in and locks the choice. Submitting builds
 * a mail request from the form plus the current patient and user, sends it through the feedback
 * service, then clears the form and shows a success or error toast.
 */
using Blazored.Toast.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.Extensions.Localization;
using DorneNo.Model;
using DorneNo.Services;
using DorneNo.Web.Common;
using DorneNo.Web.wwwroot.Resources;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace DorneNo.Web.Pages.FeedbackPage
{
    [Route("/PROBLEEM_MELDEN")]
    public partial class MeldEenProbleem : ComponentBase
    {
        [Inject] private IToastService ToastService { get; set; }
        [Inject] private IStringLocalizer<AppResources> translator { get; set; }
        [Inject] private AppState AppState { get; set; }
        [Inject] private NavigationManager NavigationManager { get; set; }
        [Inject] private IFeedbackService FeedbackService { get; set; }
        /// <summary>
        /// Replaced with a fresh instance after a successful send, so every field is cleared.
        /// </summary>
        private MeldEenProbleemForm _feedback { get; set; } = new MeldEenProbleemForm();
        private List<FullDivisionName> DivisionListForProblems = new();
        /// <summary>
        /// Set to true only by SetFirstDivisionIfOnlyOneAvailable.
        /// </summary>
        private bool IsDisabled = false;

        protected override async Task OnInitializedAsync()
        {
            AppState.SetPageTitle(translator["FeedbackLORVIREXLabel"]);
            // Must run before SetFirstDivisionIfOnlyOneAvailable, which reads this list's count.
            DivisionListForProblems = GetDivisionsWithoutFederation(AppState.Divisions);
            SetFirstDivisionIfOnlyOneAvailable();
        }

        private async void SubmitForm()
        {
            // Needs AppState.CurrentPatient and CurrentUser to be set.
            var request = new MailMessageRequest
            {
                Type = "MailMessageRequest",
                Division = _feedback.Division,
                Email = _feedback.Email,
                Feedback = _feedback.Feedback,
                PatientId = AppState.CurrentPatient.Id,
                Telefoon = _feedback.Telefoonnummer,
                OperatingSystem = "WEB",
                UserRole = AppState.CurrentUser.Role
            };

            if (await FeedbackService.SendFeedback(request))
            {
                EmptyFormAndResetDivision();
                // Re-renders so the cleared fields and the preselected division show.
                StateHasChanged();
                ToastService.ShowSuccess(translator["FeedbackVerstuurdLabel"] + ": " + translator["FeedbackVerstuurdTekst"]);

            }
            else
            {
                ToastService.ShowError(translator["ErGingIetsMisVerzendenFeedbackError"]);
            }
        }

        private void EmptyFormAndResetDivision()
        {
            // The new form has no division, so the next call puts the single one back.
            _feedback = new();
            SetFirstDivisionIfOnlyOneAvailable();
        }

        private void SetFirstDivisionIfOnlyOneAvailable()
        {
            // Example: divisions [FED, X] filter to [X], so the form's division becomes "X".
            if (DivisionListForProblems != null && DivisionListForProblems.Count == 1)
            {
                IsDisabled = true;
                _feedback.Division = DivisionListForProblems.First().Name;
            }
        }

        private List<FullDivisionName> GetDivisionsWithoutFederation(List<FullDivisionName> divisions)
        {
            // The input list must not be null.
            return divisions.Where(division => division.Name != "FED").ToList();
        }
    }
}
