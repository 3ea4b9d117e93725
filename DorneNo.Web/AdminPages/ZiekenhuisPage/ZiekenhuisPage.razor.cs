/*
 * Admin page that lists permitted hospitals and, for users with the Admin role in the current
 * division, offers a form to add or edit one. On start it sends visitors with no admin user to the
 * admin login, otherwise it loads the list from the hospital service while IsBusy drives the
 * Loading component. Edit copies a row into the shared form model and scrolls to the form; a valid
 * submit turns that model back into an entity, saves it through the service, updates the local
 * list in place and resets the form. The markup is built by hand, with helper methods that take a
 * base sequence number and use fixed offsets from it.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Blazored.Toast.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;
using DorneNo.Model.Common;
using DorneNo.Services;
using DorneNo.Web.Common;
using System;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using DorneNo.Model;
using DorneNo.Web.Shared.LoadingIndicator;
using DorneNo.Web.wwwroot.Resources;


namespace DorneNo.Web.AdminPages.ZiekenhuisPage
{
    [Route("/BEHEER/ZIEKENHUISBEHEER")]
    public class ZiekenhuisPage : ComponentBase
    {
        /// <summary>
        /// Added as a valueless attribute to each element this page renders, so that scoped styles
        /// written for this component match the hand-built markup.
        /// </summary>
        private const string CssScope = "b-hn693vgbvx";

        [Inject]
        private IToastService toastService { get; set; }
        [Inject]
        private IJSRuntime JS { get; set; }
        [Inject]
        private AppState AppState { get; set; }
        [Inject]
        private IStringLocalizer<AppResources> translator { get; set; }
        [Inject]
        private NavigationManager NavigationManager { get; set; }
        [Inject]
        private IZiekenhuisService ZiekenhuisService { get; set; }


        /// <summary>
        /// Starts true so the first render, which happens before LoadData completes, already shows
        /// the loading indicator.
        /// </summary>
        public bool IsBusy { get; set; } = true;
        /// <summary>
        /// Starts as an empty list, so the row builder can call Any() before any fetch has
        /// succeeded.
        /// </summary>
        private List<ToegelatenZiekenhuis> Ziekenhuizen { get; set; } = new List<ToegelatenZiekenhuis>();
        /// <summary>
        /// The model bound to the EditForm; an empty Id means add mode and a filled Id means edit
        /// mode. Edit and ClearEdit swap in a new instance rather than changing fields on the
        /// current one.
        /// </summary>
        private ZiekenhuisForm _ziekenhuisform { get; set; } = new ZiekenhuisForm();
        /// <summary>
        /// Worked out once at initialisation and not recomputed later; it hides both the action
        /// column and the whole form.
        /// </summary>
        private bool IsUserAllowedToEditAndAdd { get; set; }

        protected override async Task OnInitializedAsync()
        {
            // Runs before the login check, which works because the null-conditional on
            // CurrentAdminUser yields false when no one is logged in.
            IsUserAllowedToEditAndAdd = CanUserAddHospitals();

            if (AppState.CurrentAdminUser == null)
            {
                // The true argument forces a full page load, not client-side routing.
                NavigationManager.NavigateTo("/login?role=admin", true);
                return;
            }
            await LoadData();
        }

        private bool CanUserAddHospitals()
        {
            // Takes the first access-rights entry whose Division equals the current division name
            // and is true only if that entry's Roles contain Admin. Example: entries for divisions
            // A and B, current division B, gives true only when B's entry lists Admin; no matching
            // entry gives null, and null == true is false.
            return AppState.CurrentAdminUser?.AccessRights.FirstOrDefault(x => x.Division == AppState.CurrentDivision.Name)?.Roles.Any(t => t == AdminRoles.Admin) == true;
        }
        private async Task LoadData()
        {
            try
            {
                IsBusy = true;
                // On a ServiceException the list keeps its previous value, which at start-up is
                // empty, so the "no data" item is shown under the error toast.
                Ziekenhuizen = await ZiekenhuisService.FetchAlleToegelatenZiekenhuizen();
            }
            catch (ServiceException)
            {
                toastService.ShowError(translator["ErGingIetsMisOphalenDataError"]);
            }
            finally
            {
                // Clears the flag whether the fetch succeeded or failed, so the indicator never
                // stays on after a caught error.
                IsBusy = false;
            }
        }


        /// <summary>
        /// Maps the entity's DatumEinde onto the form's EindDatum; the rest copy across by matching
        /// meaning.
        /// </summary>
        private async Task Edit(ToegelatenZiekenhuis ziekenhuis)
        {
            _ziekenhuisform = new ZiekenhuisForm
            {
                Id = ziekenhuis.Id,
                Riziv = ziekenhuis.RizivNummer,
                Naam = ziekenhuis.Naam,
                StartDatum = ziekenhuis.StartDatum,
                EindDatum = ziekenhuis.DatumEinde
            };
            // Calls a page script function that must be defined globally; the id passed matches
            // the id given to the form section in BuildRenderTree.
            await JS.InvokeVoidAsync("anchorLink.scrollIntoView", "ziekenhuisformulier");
        }

        private void ClearEdit()
        {
            _ziekenhuisform = new ZiekenhuisForm();
        }

        /// <summary>
        /// Reached only through OnValidSubmit, so the DataAnnotations rules on the form model have
        /// passed before this runs.
        /// </summary>
        private async Task SubmitForm()
        {
            try
            {
                // Both timestamps are set to the local current time for adds and edits alike.
                var ziekenhuis = new ToegelatenZiekenhuis
                {
                    Id = _ziekenhuisform.Id,
                    Naam = _ziekenhuisform.Naam,
                    StartDatum = _ziekenhuisform.StartDatum.Value,
                    DatumEinde = _ziekenhuisform.EindDatum.Value,
                    RizivNummer = _ziekenhuisform.Riziv,
                    Type = "ToegelatenZiekenhuisDTO",
                    CreationDate = DateTime.Now,
                    LastModificationDate = DateTime.Now
                };

                // A new hospital (empty Id) gets an external id made of the division name, a
                // hyphen and a random base-36 id; an edit passes an empty string.
                var externalId = string.IsNullOrEmpty(_ziekenhuisform.Id) ? AppState.CurrentDivision.Name + "-" + RandomBase36IdGenerator.CreateRandomId() : "";
                var result = await ZiekenhuisService.AddOrEditToegelatenZiekenhuis(ziekenhuis, externalId);
                // Matching uses the Id the service returns; for an add that Id is not yet in the
                // list, so the item is appended at the end.
                if (Ziekenhuizen.Exists(item => item.Id == result.Id))
                {
                    // Removing and inserting at the same index keeps the edited row in its
                    // original place.
                    var i = Ziekenhuizen.FindIndex(x => x.Id == result.Id);
                    Ziekenhuizen.RemoveAt(i);
                    Ziekenhuizen.Insert(i, ziekenhuis);
                }
                else
                {
                    Ziekenhuizen.Add(ziekenhuis);
                }
                // Only reached after a successful save, so on failure the form keeps what the user
                // typed.
                ClearEdit();
                toastService.ShowSuccess(translator["UpdateSuccesvolLabel"]);
            }
            catch (ServiceException)
            {
                toastService.ShowError(translator["ErGingIetsMisError"]);
            }
        }

        /// <summary>
        /// Sequence numbers are fixed constants tied to their position in this code so the renderer
        /// can match frames between renders; each helper uses offsets from its base, so bases are
        /// spaced (5 for AddTextElement, which uses up to +3) to avoid overlap.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "section");
            builder.AddAttribute(1, "class", "admintable");
            builder.AddAttribute(2, CssScope);
            builder.OpenElement(3, "header");
            builder.AddAttribute(4, CssScope);
            AddTextElement(builder, 5, "h3", translator["ZiekenhuisTitelLabel"]);
            builder.CloseElement();
            // The column header and the list render also while loading and with an empty list, so
            // the loading indicator and the "no data" item can show.
            builder.OpenElement(10, "section");
            builder.AddAttribute(11, CssScope);
            builder.OpenElement(12, "header");
            builder.AddAttribute(13, "class", "table");
            builder.AddAttribute(14, CssScope);
            AddTextElement(builder, 15, "strong", translator["NaamLabel"]);
            AddTextElement(builder, 20, "strong", translator["RIZIVLabel"]);
            AddTextElement(builder, 25, "strong", translator["StartdatumLabel"]);
            AddTextElement(builder, 30, "strong", translator["EinddatumLabel"]);
            if (IsUserAllowedToEditAndAdd)
            {
                AddTextElement(builder, 35, "strong", translator["ActieLabel"], "actions");
            }
            builder.CloseElement();
            builder.CloseElement();
            builder.OpenElement(40, "ul");
            builder.AddAttribute(41, CssScope);
            // The rows are passed as ChildContent to the Loading component, which receives
            // IsLoading and IsListItem alongside them.
            builder.OpenComponent<Loading>(42);
            builder.AddAttribute(43, "IsLoading", IsBusy);
            builder.AddAttribute(44, "IsListItem", true);
            builder.AddAttribute(45, "ChildContent", (RenderFragment)BuildZiekenhuisRows);
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
            // The form section is rendered only for users with the Admin role in the current
            // division.
            if (IsUserAllowedToEditAndAdd)
            {
                builder.OpenElement(50, "section");
                builder.AddAttribute(51, "id", "ziekenhuisformulier");
                builder.AddAttribute(52, "class", "wgkcard admintable ziekenhuisformulier");
                builder.AddAttribute(53, CssScope);
                builder.OpenElement(54, "header");
                builder.AddAttribute(55, CssScope);
                // The heading switches between the add and edit titles on whether the form model
                // carries an Id.
                AddTextElement(builder, 56, "h3", string.IsNullOrEmpty(_ziekenhuisform.Id) ? translator["NieuwZiekenhuisToevoegenLabel"] : translator["EditZiekenhuisLabel"]);
                builder.CloseElement();
                builder.OpenComponent<EditForm>(60);
                builder.AddAttribute(61, "Model", _ziekenhuisform);
                // The parameterless SubmitForm is wrapped as an EditContext callback, so the
                // context argument is dropped.
                builder.AddAttribute(62, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, SubmitForm));
                builder.AddAttribute(63, "id", "edit");
                // The EditContext parameter is ignored; BuildFormContent reads the page's fields
                // directly.
                builder.AddAttribute(64, "ChildContent", (RenderFragment<EditContext>)(context => BuildFormContent));
                builder.CloseComponent();
                builder.CloseElement();
            }
        }

        /// <summary>
        /// An empty list renders a single item with the "no data" text instead of rows.
        /// </summary>
        private void BuildZiekenhuisRows(RenderTreeBuilder builder)
        {
            if (!Ziekenhuizen.Any())
            {
                AddTextElement(builder, 0, "li", translator["GeenGegevensBeschikbaarLabel"]);
                return;
            }
            // Every iteration reuses the same sequence numbers, so rows are matched between
            // renders by their position in the list.
            foreach (var ziekenhuis in Ziekenhuizen)
            {
                builder.OpenElement(10, "li");
                builder.AddAttribute(11, "class", "table");
                builder.AddAttribute(12, CssScope);
                AddTextElement(builder, 13, "div", ziekenhuis.Naam);
                AddTextElement(builder, 17, "div", ziekenhuis.RizivNummer);
                AddDateElement(builder, 21, ziekenhuis.StartDatum);
                AddDateElement(builder, 25, ziekenhuis.DatumEinde);
                if (IsUserAllowedToEditAndAdd)
                {
                    builder.OpenElement(30, "div");
                    builder.AddAttribute(31, "class", "actions");
                    builder.AddAttribute(32, CssScope);
                    builder.OpenElement(33, "button");
                    builder.AddAttribute(34, "class", "btn btn-link");
                    // The foreach variable is fresh in each iteration, so each button's lambda
                    // edits the row it was rendered with.
                    builder.AddAttribute(35, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Edit(ziekenhuis)));
                    builder.AddAttribute(36, CssScope);
                    builder.AddContent(37, translator["EditLabel"]);
                    builder.CloseElement();
                    builder.CloseElement();
                }
                builder.CloseElement();
            }
        }

        /// <summary>
        /// The Cancel button appears only in edit mode; in add mode an empty div fills its slot
        /// before the submit button.
        /// </summary>
        private void BuildFormContent(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "ziekenhuisform");
            builder.AddAttribute(2, CssScope);
            // Makes the EditForm check the model's data-annotation attributes, which gates
            // OnValidSubmit.
            builder.OpenComponent<DataAnnotationsValidator>(3);
            builder.CloseComponent();
            // Bases 10, 30, 50 and 70 are 20 apart because a field uses offsets up to +14 (label
            // 0–3, wrapper 4–5, input 6–12, validation 13–14).
            AddTextField(builder, 10, "naam", "NaamLabel", _ziekenhuisform.Naam, value => _ziekenhuisform.Naam = value, () => _ziekenhuisform.Naam);
            AddTextField(builder, 30, "Riziv", "RIZIVLabel", _ziekenhuisform.Riziv, value => _ziekenhuisform.Riziv = value, () => _ziekenhuisform.Riziv);
            AddDateField(builder, 50, "startdatum", "StartdatumLabel", _ziekenhuisform.StartDatum, value => _ziekenhuisform.StartDatum = value, () => _ziekenhuisform.StartDatum);
            AddDateField(builder, 70, "einddatum", "EinddatumLabel", _ziekenhuisform.EindDatum, value => _ziekenhuisform.EindDatum = value, () => _ziekenhuisform.EindDatum);
            if (!string.IsNullOrEmpty(_ziekenhuisform.Id))
            {
                builder.OpenElement(90, "button");
                builder.AddAttribute(91, "type", "button");
                builder.AddAttribute(92, "class", "btn btn-outline-warning");
                builder.AddAttribute(93, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ClearEdit));
                builder.AddAttribute(94, CssScope);
                builder.AddContent(95, translator["AnnuleerLabel"]);
                builder.CloseElement();
            }
            else
            {
                builder.OpenElement(96, "div");
                builder.AddAttribute(97, CssScope);
                builder.CloseElement();
            }
            builder.OpenElement(100, "button");
            builder.AddAttribute(101, "type", "submit");
            builder.AddAttribute(102, "class", "btn btn-primary");
            builder.AddAttribute(103, "aria-label", translator["VerzendenLabel"]);
            builder.AddAttribute(104, CssScope);
            builder.AddContent(105, translator["VerzendenLabel"]);
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Binding is wired by hand: Value supplies the current text, ValueChanged writes it back
        /// through setValue, and ValueExpression tells the input and its validation message which
        /// model member they belong to.
        /// </summary>
        private void AddTextField(RenderTreeBuilder builder, int sequence, string id, string labelKey, string value, Action<string> setValue, Expression<Func<string>> valueExpression)
        {
            AddLabel(builder, sequence, id, labelKey);
            builder.OpenElement(sequence + 4, "div");
            builder.AddAttribute(sequence + 5, CssScope);
            builder.OpenComponent<InputText>(sequence + 6);
            builder.AddAttribute(sequence + 7, "aria-label", translator[labelKey]);
            builder.AddAttribute(sequence + 8, "type", "text");
            builder.AddAttribute(sequence + 9, "id", id);
            builder.AddAttribute(sequence + 10, "Value", value);
            builder.AddAttribute(sequence + 11, "ValueChanged", EventCallback.Factory.Create(this, setValue));
            builder.AddAttribute(sequence + 12, "ValueExpression", valueExpression);
            builder.CloseComponent();
            AddValidationMessage(builder, sequence + 13, valueExpression);
            builder.CloseElement();
        }

        /// <summary>
        /// Same layout as AddTextField but with a nullable DateTime input, so an empty date field
        /// binds to null, and without the type attribute.
        /// </summary>
        private void AddDateField(RenderTreeBuilder builder, int sequence, string id, string labelKey, DateTime? value, Action<DateTime?> setValue, Expression<Func<DateTime?>> valueExpression)
        {
            AddLabel(builder, sequence, id, labelKey);
            builder.OpenElement(sequence + 4, "div");
            builder.AddAttribute(sequence + 5, CssScope);
            builder.OpenComponent<InputDate<DateTime?>>(sequence + 6);
            builder.AddAttribute(sequence + 7, "aria-label", translator[labelKey]);
            builder.AddAttribute(sequence + 8, "id", id);
            builder.AddAttribute(sequence + 9, "Value", value);
            builder.AddAttribute(sequence + 10, "ValueChanged", EventCallback.Factory.Create(this, setValue));
            builder.AddAttribute(sequence + 11, "ValueExpression", valueExpression);
            builder.CloseComponent();
            AddValidationMessage(builder, sequence + 12, valueExpression);
            builder.CloseElement();
        }

        /// <summary>
        /// The label's for attribute matches the id given to the input, linking the two.
        /// </summary>
        private void AddLabel(RenderTreeBuilder builder, int sequence, string id, string labelKey)
        {
            builder.OpenElement(sequence, "label");
            builder.AddAttribute(sequence + 1, "for", id);
            builder.AddAttribute(sequence + 2, CssScope);
            builder.AddContent(sequence + 3, translator[labelKey]);
            builder.CloseElement();
        }

        /// <summary>
        /// Generic so the ValidationMessage's type matches the type of the bound field.
        /// </summary>
        private static void AddValidationMessage<TValue>(RenderTreeBuilder builder, int sequence, Expression<Func<TValue>> forExpression)
        {
            builder.OpenComponent<ValidationMessage<TValue>>(sequence);
            builder.AddAttribute(sequence + 1, "For", forExpression);
            builder.CloseComponent();
        }

        /// <summary>
        /// The class attribute is optional; its +1 slot is simply unused when no class is given,
        /// which keeps the other offsets stable.
        /// </summary>
        private static void AddTextElement(RenderTreeBuilder builder, int sequence, string elementName, string text, string cssClass = null)
        {
            builder.OpenElement(sequence, elementName);
            if (cssClass != null)
            {
                builder.AddAttribute(sequence + 1, "class", cssClass);
            }
            builder.AddAttribute(sequence + 2, CssScope);
            builder.AddContent(sequence + 3, text);
            builder.CloseElement();
        }

        /// <summary>
        /// Displays day and month as two digits and a four-digit year separated by slashes, using
        /// invariant culture so the user's locale does not change the format.
        /// </summary>
        private static void AddDateElement(RenderTreeBuilder builder, int sequence, DateTime date)
        {
            builder.OpenElement(sequence, "time");
            builder.AddAttribute(sequence + 1, "datetime", date);
            builder.AddAttribute(sequence + 2, CssScope);
            builder.AddContent(sequence + 3, date.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture));
            builder.CloseElement();
        }
    }
}
