/*
 * An admin page that loads and edits which roles may give feedback for one patient, with its
 * markup built by hand in a render tree. On load it sends anyone without a current admin user to
 * the admin login. The search form takes an INSZ and fetches that patient's allowed roles into
 * FeedbackToegelatenRol. The roles become checkbox flags on EditFeedbackForm, and the edit section
 * is then shown. Submitting the edit form turns the flags back into role codes and sends them to
 * the feedback service. A search must therefore succeed before any save can happen.
 */
using Blazored.Toast.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;
using DorneNo.Model;
using DorneNo.Services;
using DorneNo.Web.Common;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq.Expressions;
using System.Threading.Tasks;
using DorneNo.Web.wwwroot.Resources;

namespace DorneNo.Web.AdminPages.FeedbackbeheerPage
{
    [Route("/BEHEER/FEEDBACK")]
    public class FeedbackbeheerPage : ComponentBase
    {
        /// <summary>
        /// Added to every element as a valueless attribute, so that the component's scoped CSS
        /// selectors, which are keyed on this attribute, match the markup.
        /// </summary>
        private const string CssScope = "b-7wq9frw1ml";

        [Inject] private IToastService toastService { get; set; } = null!;
        [Inject] private AppState AppState { get; set; } = null!;
        [Inject] private NavigationManager NavigationManager { get; set; } = null!;
        [Inject] private IStringLocalizer<AppResources> translator { get; set; }
        [Inject] private IFeedbackService FeedbackService { get; set; }
        /// <summary>
        /// The search model outlives a lookup. Saving uses the Insz of the loaded patient instead.
        /// </summary>
        public SearchFeedbackFormModel SearchFeedbackForm { get; set; } = new();
        /// <summary>
        /// Replaced with a fresh instance on every successful search, so checkbox state never
        /// carries over from the previous patient.
        /// </summary>
        public EditFeedbackFormModel EditFeedbackForm { get; set; } = new();
        /// <summary>
        /// Holds the record from the last successful search; the edit heading shows its name and
        /// INSZ.
        /// </summary>
        public FeedbackToegelatenRol FeedbackToegelatenRol { get; set; } = new();

        /// <summary>
        /// Only ever set to true, after a search succeeds; nothing here hides the edit section
        /// again.
        /// </summary>
        public bool IsEditFormVisible { get; set; }

        /// <summary>
        /// Sequence numbers are fixed source positions that the diff uses to match frames between
        /// renders. The conditional block uses 13–25, distinct from 0–12, so toggling it does not
        /// confuse the frames before it.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "section");
            builder.AddAttribute(1, "class", "wgkcard");
            builder.AddAttribute(2, CssScope);
            builder.OpenElement(3, "header");
            builder.AddAttribute(4, CssScope);
            builder.OpenElement(5, "h3");
            builder.AddAttribute(6, CssScope);
            builder.AddContent(7, translator["WijzigRollenDieFeedbackMogenGevenLabel"].Value);
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(8, "\r\n    ");
            builder.OpenComponent<EditForm>(9);
            builder.AddAttribute(10, "Model", SearchFeedbackForm);
            // OnValidSubmit fires only after the DataAnnotations rules on the model pass, so
            // SearchFeedback always receives an 11-digit INSZ.
            builder.AddAttribute(11, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, SearchFeedback));
            // The EditContext argument is ignored; the method group is used directly as the form's
            // RenderFragment.
            builder.AddAttribute(12, "ChildContent", (RenderFragment<EditContext>)(context => RenderSearchForm));
            builder.CloseComponent();
            builder.CloseElement();

            if (IsEditFormVisible)
            {
                builder.OpenElement(13, "section");
                builder.AddAttribute(14, "class", "wgkcard");
                builder.AddAttribute(15, CssScope);
                builder.OpenElement(16, "header");
                builder.AddAttribute(17, CssScope);
                builder.OpenElement(18, "h3");
                builder.AddAttribute(19, CssScope);
                // The localized format string receives first name, last name and INSZ as {0}, {1}
                // and {2}; the resource decides their order and wording.
                builder.AddContent(20, string.Format(translator["VoorPatiëntMetInszLabel"].Value, FeedbackToegelatenRol.Voornaam, FeedbackToegelatenRol.Naam, FeedbackToegelatenRol.Insz));
                builder.CloseElement();
                builder.CloseElement();
                builder.AddMarkupContent(21, "\r\n        ");
                builder.OpenComponent<EditForm>(22);
                builder.AddAttribute(23, "Model", EditFeedbackForm);
                builder.AddAttribute(24, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, EditFeedback));
                builder.AddAttribute(25, "ChildContent", (RenderFragment<EditContext>)(context => RenderEditForm));
                builder.CloseComponent();
                builder.CloseElement();
            }
        }

        /// <summary>
        /// The DataAnnotationsValidator connects the attributes on SearchFeedbackFormModel to the
        /// form's EditContext, so invalid input blocks OnValidSubmit.
        /// </summary>
        private void RenderSearchForm(RenderTreeBuilder builder)
        {
            builder.OpenComponent<DataAnnotationsValidator>(0);
            builder.CloseComponent();
            builder.AddMarkupContent(1, "\r\n        ");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "inszform");
            builder.AddAttribute(4, CssScope);
            builder.OpenElement(5, "label");
            builder.AddAttribute(6, "for", "insz");
            builder.AddAttribute(7, CssScope);
            builder.AddContent(8, translator["INSZLabel"].Value);
            builder.CloseElement();
            builder.AddMarkupContent(9, "\r\n            ");
            builder.OpenElement(10, "div");
            builder.AddAttribute(11, CssScope);
            builder.OpenComponent<InputText>(12);
            builder.AddAttribute(13, "aria-label", translator["INSZLabel"].Value);
            builder.AddAttribute(14, "type", "text");
            builder.AddAttribute(15, "id", "insz");
            builder.AddAttribute(16, "Value", SearchFeedbackForm.Insz);
            builder.AddAttribute(17, "ValueChanged", EventCallback.Factory.Create<string>(this, value => SearchFeedbackForm.Insz = value));
            // Value, ValueChanged and ValueExpression together are the expanded two-way binding;
            // the expression tells validation which field this input edits.
            builder.AddAttribute(18, "ValueExpression", (Expression<Func<string>>)(() => SearchFeedbackForm.Insz));
            builder.CloseComponent();
            builder.AddMarkupContent(19, "\r\n                ");
            builder.OpenComponent<ValidationMessage<string>>(20);
            // Shows the INSZ error text taken from the model's attributes, found through the same
            // field expression.
            builder.AddAttribute(21, "For", (Expression<Func<string>>)(() => SearchFeedbackForm.Insz));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(22, "\r\n        ");
            AddSubmitButton(builder, 23);
        }

        private void RenderEditForm(RenderTreeBuilder builder)
        {
            // Each checkbox gets its own region (sequences 0–6), so the fixed inner numbering
            // inside AddRoleCheckbox can repeat safely. The last argument is true for four roles,
            // whose labels are rendered as raw markup, so those resource strings may contain HTML.
            AddRoleCheckbox(builder, 0, "checkbox-arts", EditFeedbackForm.ARTS, value => EditFeedbackForm.ARTS = value, translator["RolDoctor"].Value, false);
            AddRoleCheckbox(builder, 1, "checkbox-patient", EditFeedbackForm.PATIENT, value => EditFeedbackForm.PATIENT = value, translator["RolPatient"].Value, false);
            AddRoleCheckbox(builder, 2, "checkbox-vp", EditFeedbackForm.VERTROUWENSPERSOON, value => EditFeedbackForm.VERTROUWENSPERSOON = value, translator["RolVertrouwensPersoon"].Value, true);
            AddRoleCheckbox(builder, 3, "checkbox-zt", EditFeedbackForm.ZORGTEAM, value => EditFeedbackForm.ZORGTEAM = value, translator["RolZorgteam"].Value, true);
            AddRoleCheckbox(builder, 4, "checkbox-wn", EditFeedbackForm.EXTERNE_VERPLEEGKUNDIGE, value => EditFeedbackForm.EXTERNE_VERPLEEGKUNDIGE = value, translator["RolVerpleegkundige"].Value, true);
            AddRoleCheckbox(builder, 5, "checkbox-sw", EditFeedbackForm.MAATSCHAPPELIJK_WERKER, value => EditFeedbackForm.MAATSCHAPPELIJK_WERKER = value, translator["RolMaatschapelijkWerker"].Value, true);
            AddRoleCheckbox(builder, 6, "checkbox-pharmacist", EditFeedbackForm.APOTHEKER, value => EditFeedbackForm.APOTHEKER = value, translator["RolExterneApotheker"].Value, false);
            builder.AddMarkupContent(7, "\r\n            ");
            AddSubmitButton(builder, 8);
        }

        /// <summary>
        /// Opening a region resets sequence numbering, which lets this helper be called several
        /// times in one fragment. The bool is formatted for the checked attribute. CreateBinder
        /// converts the change event's value back to bool and passes it to setValue.
        /// </summary>
        private void AddRoleCheckbox(RenderTreeBuilder builder, int sequence, string id, bool value, Action<bool> setValue, string label, bool labelIsMarkup)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, CssScope);
            builder.OpenElement(2, "input");
            builder.AddAttribute(3, "id", id);
            builder.AddAttribute(4, "type", "checkbox");
            builder.AddAttribute(5, "checked", BindConverter.FormatValue(value));
            builder.AddAttribute(6, "onchange", EventCallback.Factory.CreateBinder(this, setValue, value));
            // Tells the renderer that the browser itself changes "checked", so the next render
            // compares against the live state rather than the last rendered one.
            builder.SetUpdatesAttributeName("checked");
            builder.AddAttribute(7, CssScope);
            builder.CloseElement();
            builder.AddMarkupContent(8, "\r\n                ");
            builder.OpenElement(9, "label");
            builder.AddAttribute(10, "for", id);
            builder.AddAttribute(11, CssScope);
            // The two branches use different sequence numbers (12 and 13) so the diff treats
            // markup and text content as distinct frames.
            if (labelIsMarkup)
            {
                builder.AddContent(12, new MarkupString(label));
            }
            else
            {
                builder.AddContent(13, label);
            }
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// Wrapped in a region so each form can place the button at its own sequence number while
        /// the button's inner numbering stays the same.
        /// </summary>
        private void AddSubmitButton(RenderTreeBuilder builder, int sequence)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "button");
            builder.AddAttribute(1, "type", "submit");
            builder.AddAttribute(2, "class", "btn btn-primary");
            builder.AddAttribute(3, "aria-label", translator["VerzendenLabel"].Value);
            builder.AddAttribute(4, CssScope);
            builder.AddContent(5, translator["VerzendenLabel"].Value);
            builder.CloseElement();
            builder.CloseRegion();
        }

        protected override void OnInitialized()
        {
            if(AppState.CurrentAdminUser == null) {
                // forceLoad true makes a full browser navigation rather than an in-app one; this
                // method does not return early, so the page still renders until the navigation
                // happens.
                NavigationManager.NavigateTo("/login?role=admin", true);
            }
        }

        public class SearchFeedbackFormModel
        {
            /// <summary>
            /// Both rules share one message. "12345678901" passes, while an empty value fails
            /// Required, and "1234567890" or a value with dots or dashes fails the pattern.
            /// </summary>
            [Required(ErrorMessageResourceType = typeof(AppResources), ErrorMessageResourceName = nameof(AppResources.InszOngeldigLabel))]
            [RegularExpression("^[0-9]{11}$", ErrorMessageResourceType = typeof(AppResources), ErrorMessageResourceName = nameof(AppResources.InszOngeldigLabel))]
            public string Insz { get; set; }
        }

        /// <summary>
        /// One flag per role code; UserRoleFound and AddUserRoleToList map between these flags and
        /// the upper-case strings in both directions.
        /// </summary>
        public class EditFeedbackFormModel
        {
            public bool ARTS { get; set; }
            public bool VERTROUWENSPERSOON { get; set; }
            public bool PATIENT { get; set; }
            public bool ZORGTEAM { get; set; }
            public bool EXTERNE_VERPLEEGKUNDIGE { get; set; }
            public bool MAATSCHAPPELIJK_WERKER { get; set; }
            public bool APOTHEKER { get; set; }
        }

        /// <summary>
        /// The steps run in this order: store the record, show the section, reset the flags, then
        /// set a flag for each returned role. Resetting before the loop clears roles from the
        /// previous patient. Only ServiceException is caught; in that case the fields keep their
        /// earlier values and an error toast appears.
        /// </summary>
        private async Task SearchFeedback()
        {
            try
            {
                FeedbackToegelatenRol = await FeedbackService.GetFeedbackToegelatenRol(SearchFeedbackForm.Insz);
                IsEditFormVisible = true;
                EditFeedbackForm = new EditFeedbackFormModel();

                foreach (var role in FeedbackToegelatenRol.FeedbackToegelatenRollen)
                {
                    UserRoleFound(role);
                }
            }
            catch (ServiceException)
            {
                toastService.ShowError(translator["ErGingIetsMisOphalenDataError"]);
            }
        }

        /// <summary>
        /// Matching is exact and case-sensitive. A code with no case here is ignored, and a
        /// repeated code just sets the same flag again.
        /// </summary>
        private void UserRoleFound(string role)
        {
            switch (role)
            {
                case "ARTS":
                    EditFeedbackForm.ARTS = true;
                    break;
                case "VERTROUWENSPERSOON":
                    EditFeedbackForm.VERTROUWENSPERSOON = true;
                    break;
                case "PATIENT":
                    EditFeedbackForm.PATIENT = true;
                    break;
                case "ZORGTEAM":
                    EditFeedbackForm.ZORGTEAM = true;
                    break;
                case "EXTERNE_VERPLEEGKUNDIGE":
                    EditFeedbackForm.EXTERNE_VERPLEEGKUNDIGE = true;
                    break;
                case "MAATSCHAPPELIJK_WERKER":
                    EditFeedbackForm.MAATSCHAPPELIJK_WERKER = true;
                    break;
                case "APOTHEKER":
                    EditFeedbackForm.APOTHEKER = true;
                    break;
            }
        }

        /// <summary>
        /// Emits codes in this fixed order whatever order the server used. For example, with ARTS
        /// and APOTHEKER checked the result is ["ARTS", "APOTHEKER"]. No checks gives an empty
        /// list. A code that UserRoleFound ignored is not sent back.
        /// </summary>
        private List<String> AddUserRoleToList()
        {
            var list = new List<String>();

            if (EditFeedbackForm.ARTS)
            {
             list.Add("ARTS");
            }
            if (EditFeedbackForm.VERTROUWENSPERSOON)
            {
                list.Add("VERTROUWENSPERSOON");
            }
            if (EditFeedbackForm.PATIENT)
            {
                list.Add("PATIENT");
            }
            if (EditFeedbackForm.ZORGTEAM)
            {
                list.Add("ZORGTEAM");
            }
            if (EditFeedbackForm.EXTERNE_VERPLEEGKUNDIGE)
            {
                list.Add("EXTERNE_VERPLEEGKUNDIGE");
            }
            if (EditFeedbackForm.MAATSCHAPPELIJK_WERKER)
            {
                list.Add("MAATSCHAPPELIJK_WERKER");
            }
            if (EditFeedbackForm.APOTHEKER)
            {
                list.Add("APOTHEKER");
            }

            return list;
        }


        /// <summary>
        /// Builds a new DTO from the loaded INSZ, the constant type name and the checked roles,
        /// then reports the service's boolean result as a toast.
        /// </summary>
        private async Task EditFeedback()
        {
            var toegelatenRol = new FeedbackToegelatenRol
            {
                Insz = FeedbackToegelatenRol.Insz,
                Type = "InfoRollenPatientDTO",
                FeedbackToegelatenRollen = AddUserRoleToList()
            };

            // The INSZ is passed both as the key argument and inside the body.
            var success = await FeedbackService.UpdateFeedbackToegelatenRol(FeedbackToegelatenRol.Insz, toegelatenRol);

            if (success)
            {
                toastService.ShowSuccess(translator["UpdateSuccesvolLabel"]);
            }
            else
            {
                toastService.ShowError(translator["ErGingIetsMisError"]);
            }
        }
    }
}
