/*
 * Builds an admin page listing the allowed organisations (ToegelatenOrganisatie) and, for users
 * with the DIVISIONADMIN role in the current division, a form to add or edit them and buttons to
 * edit or remove rows. OnInitializedAsync redirects to the admin login when no admin user is set;
 * otherwise it fixes the permission flag once and loads the list through IOrganisatieService.
 * BuildRenderTree draws the table from Organisaties and the form from _organisatieform. Edit,
 * ClearEdit and SubmitForm swap or submit that form object. SubmitForm and RemoveOrganisatie patch
 * the in-memory list instead of reloading it, so the table shows what this page sent, not a fresh
 * server read.
 */
using Blazored.Toast.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;
using DorneNo.Model;
using DorneNo.Services;
using DorneNo.Web.Common;
using DorneNo.Web.Shared.LoadingIndicator;
using DorneNo.Web.wwwroot.Resources;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;


namespace DorneNo.Web.AdminPages.OrganisatiePage
{
    [Route("/BEHEER/ORGANISATIESBEHEER")]
    public class OrganisatiesPage : ComponentBase
    {
        /// <summary>
        /// Added as a valueless attribute to every element this component renders, so style rules
        /// keyed on that attribute apply only to this page's markup; new elements need it too.
        /// </summary>
        private const string CssScope = "b-u25khw52a1";

        [Inject]
        private IJSRuntime JS { get; set; } = null!;

        [Inject]
        private IToastService toastService { get; set; } = null!;

        [Inject]
        private AppState AppState { get; set; } = null!;

        [Inject]
        private IStringLocalizer<AppResources> translator { get; set; } = null!;

        [Inject]
        private NavigationManager NavigationManager { get; set; } = null!;

        [Inject]
        private IOrganisatieService OrganisatieService { get; set; } = null!;

        /// <summary>
        /// Starts true so the first render, before LoadData finishes, already passes a loading
        /// state to the Loading component.
        /// </summary>
        public bool IsBusy { get; set; } = true;
        /// <summary>
        /// Replaced wholesale only by LoadData; after that SubmitForm and RemoveOrganisatie change
        /// it in place, and the table re-renders from it.
        /// </summary>
        private List<ToegelatenOrganisatie> Organisaties { get; set; } = new List<ToegelatenOrganisatie>();
        /// <summary>
        /// Backing model of the EditForm. An empty Id means add mode and a non-empty Id means edit
        /// mode, which selects the heading, the cancel button and whether SubmitForm asks for a new
        /// external id.
        /// </summary>
        private OrganisatieForm _organisatieform { get; set; } = new OrganisatieForm();
        /// <summary>
        /// Set once in OnInitializedAsync and not recomputed. It gates the action column header,
        /// the per-row buttons and the whole form section, so a change of division on this page
        /// does not update it.
        /// </summary>
        private bool IsUserAllowedToEditAndAdd { get; set; }


        /// <summary>
        /// Sequence numbers passed to the builder are fixed per source position because Blazor's
        /// diffing compares them between renders. New elements need their own constant numbers,
        /// never ones computed at run time or inside the loop.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "section");
            builder.AddAttribute(1, "class", "admintable");
            builder.AddAttribute(2, CssScope);
            builder.OpenElement(3, "header");
            builder.AddAttribute(4, CssScope);
            builder.OpenElement(5, "h3");
            builder.AddAttribute(6, CssScope);
            // Reading Value of a missing resource key yields the key name itself, so a typo in a
            // key shows that text instead of throwing.
            builder.AddContent(7, translator["OrganisatieTitelLabel"].Value);
            builder.CloseElement();
            builder.CloseElement();

            // With an empty list the table header, the Loading wrapper and its no-data row are all
            // skipped, and only the title heading is rendered.
            if (Organisaties.Any())
            {
                builder.OpenElement(8, "section");
                builder.AddAttribute(9, CssScope);
                builder.OpenElement(10, "header");
                builder.AddAttribute(11, "class", "table");
                builder.AddAttribute(12, CssScope);
                builder.OpenElement(13, "strong");
                builder.AddAttribute(14, CssScope);
                builder.AddContent(15, translator["NaamLabel"].Value);
                builder.CloseElement();
                // Literal line breaks between the inline header cells keep the same whitespace
                // that markup written on separate lines would produce.
                builder.AddMarkupContent(16, "\r\n");
                builder.OpenElement(17, "strong");
                builder.AddAttribute(18, CssScope);
                builder.AddContent(19, translator["KBONummerLabel"].Value);
                builder.CloseElement();
                builder.AddMarkupContent(20, "\r\n");
                builder.OpenElement(21, "strong");
                builder.AddAttribute(22, CssScope);
                builder.AddContent(23, translator["StartdatumLabel"].Value);
                builder.CloseElement();
                builder.AddMarkupContent(24, "\r\n");
                builder.OpenElement(25, "strong");
                builder.AddAttribute(26, CssScope);
                builder.AddContent(27, translator["EinddatumLabel"].Value);
                builder.CloseElement();
                // Same condition as the row buttons further down, so the header and the rows have
                // the same number of columns.
                if (IsUserAllowedToEditAndAdd)
                {
                    builder.OpenElement(28, "strong");
                    builder.AddAttribute(29, "class", "actions");
                    builder.AddAttribute(30, CssScope);
                    builder.AddContent(31, translator["ActieLabel"].Value);
                    builder.CloseElement();
                }
                builder.CloseElement();
                builder.CloseElement();
                builder.AddMarkupContent(32, "\r\n");

                builder.OpenElement(33, "ul");
                builder.AddAttribute(34, CssScope);
                builder.OpenComponent<Loading>(35);
                builder.AddAttribute(36, "IsLoading", IsBusy);
                builder.AddAttribute(37, "IsListItem", true);
                // This fragment runs when Loading renders its child content and reads Organisaties
                // at that moment, not when BuildRenderTree started.
                builder.AddAttribute(38, "ChildContent", (RenderFragment)(listBuilder =>
                {
                    if (Organisaties.Any())
                    {
                        foreach (var organisatie in Organisaties)
                        {
                            listBuilder.OpenElement(39, "li");
                            listBuilder.AddAttribute(40, "class", "table");
                            listBuilder.AddAttribute(41, CssScope);
                            listBuilder.OpenElement(42, "div");
                            listBuilder.AddAttribute(43, CssScope);
                            listBuilder.AddContent(44, organisatie.Naam);
                            listBuilder.CloseElement();
                            listBuilder.AddMarkupContent(45, "\r\n");
                            listBuilder.OpenElement(46, "div");
                            listBuilder.AddAttribute(47, CssScope);
                            listBuilder.AddContent(48, organisatie.IdNummer);
                            listBuilder.CloseElement();
                            listBuilder.AddMarkupContent(49, "\r\n");
                            listBuilder.OpenElement(50, "time");
                            listBuilder.AddAttribute(51, "datetime", organisatie.StartDatum);
                            listBuilder.AddAttribute(52, CssScope);
                            // Invariant culture keeps the slashes literal and the order day,
                            // month, four-digit year with zero padding, whatever the browser or
                            // server culture.
                            listBuilder.AddContent(53, organisatie.StartDatum.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture));
                            listBuilder.CloseElement();
                            listBuilder.AddMarkupContent(54, "\r\n");
                            listBuilder.OpenElement(55, "time");
                            listBuilder.AddAttribute(56, "datetime", organisatie.DatumEinde);
                            listBuilder.AddAttribute(57, CssScope);
                            listBuilder.AddContent(58, organisatie.DatumEinde.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture));
                            listBuilder.CloseElement();
                            if (IsUserAllowedToEditAndAdd)
                            {
                                listBuilder.OpenElement(59, "div");
                                listBuilder.AddAttribute(60, "class", "actions");
                                listBuilder.AddAttribute(61, CssScope);
                                listBuilder.OpenElement(62, "button");
                                listBuilder.AddAttribute(63, "class", "btn btn-link");
                                // The foreach variable is new on each pass, so each lambda
                                // captures its own row and the button edits that row, not the last
                                // one.
                                listBuilder.AddAttribute(64, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Edit(organisatie)));
                                listBuilder.AddAttribute(65, CssScope);
                                listBuilder.AddContent(66, translator["EditLabel"].Value);
                                listBuilder.CloseElement();
                                listBuilder.AddMarkupContent(67, "\r\n");
                                listBuilder.OpenElement(68, "button");
                                listBuilder.AddAttribute(69, "class", "btn btn-link");
                                // No confirmation step. The click goes straight to
                                // RemoveOrganisatie with this row's object.
                                listBuilder.AddAttribute(70, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => RemoveOrganisatie(organisatie)));
                                listBuilder.AddAttribute(71, CssScope);
                                listBuilder.AddContent(72, translator["VerwijderenLabel"].Value);
                                listBuilder.CloseElement();
                                listBuilder.CloseElement();
                            }
                            listBuilder.CloseElement();
                        }
                    }
                    else
                    {
                        listBuilder.OpenElement(73, "li");
                        listBuilder.AddAttribute(74, CssScope);
                        listBuilder.AddContent(75, translator["GeenGegevensBeschikbaarLabel"].Value);
                        listBuilder.CloseElement();
                    }
                }));
                builder.CloseComponent();
                builder.CloseElement();
            }
            // Closes the section opened first, so the title and table share one section and the
            // form section below is its sibling.
            builder.CloseElement();

            if (IsUserAllowedToEditAndAdd)
            {
                builder.OpenElement(76, "section");
                builder.AddAttribute(77, "id", "organisatieformulier");
                builder.AddAttribute(78, "class", "wgkcard admintable organisatieformulier");
                builder.AddAttribute(79, CssScope);
                builder.OpenElement(80, "header");
                builder.AddAttribute(81, CssScope);
                builder.OpenElement(82, "h3");
                builder.AddAttribute(83, CssScope);
                // Heading switches on the form's Id: an empty one after ClearEdit or at start
                // gives the add title, and an Id copied in by Edit gives the edit title.
                if (string.IsNullOrEmpty(_organisatieform.Id))
                {
                    builder.AddContent(84, translator["NieuwOrganisatieToevoegenLabel"].Value);
                }
                else
                {
                    builder.AddContent(85, translator["EditOrganisatieLabel"].Value);
                }
                builder.CloseElement();
                builder.CloseElement();
                builder.AddMarkupContent(86, "\r\n");

                // Model is passed on every render. When Edit or ClearEdit replaces
                // _organisatieform, EditForm sees a different model and builds a new EditContext,
                // which drops earlier validation messages.
                builder.OpenComponent<EditForm>(87);
                builder.AddAttribute(88, "Model", _organisatieform);
                // SubmitForm runs only after the DataAnnotationsValidator added below reports no
                // errors for the model.
                builder.AddAttribute(89, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, SubmitForm));
                builder.AddAttribute(90, "id", "edit");
                builder.AddAttribute(91, "ChildContent", (RenderFragment<EditContext>)(context => formBuilder =>
                {
                    formBuilder.OpenElement(92, "div");
                    formBuilder.AddAttribute(93, "class", "organisatieform");
                    formBuilder.AddAttribute(94, CssScope);
                    formBuilder.OpenComponent<DataAnnotationsValidator>(95);
                    formBuilder.CloseComponent();
                    formBuilder.AddMarkupContent(96, "\r\n");

                    formBuilder.OpenElement(97, "label");
                    formBuilder.AddAttribute(98, "for", "naam");
                    formBuilder.AddAttribute(99, CssScope);
                    formBuilder.AddContent(100, translator["NaamLabel"].Value);
                    formBuilder.CloseElement();
                    formBuilder.AddMarkupContent(101, "\r\n");
                    formBuilder.OpenElement(102, "div");
                    formBuilder.AddAttribute(103, CssScope);
                    formBuilder.OpenComponent<InputText>(104);
                    formBuilder.AddAttribute(105, "aria-label", translator["NaamLabel"].Value);
                    formBuilder.AddAttribute(106, "type", "text");
                    formBuilder.AddAttribute(107, "id", "naam");
                    formBuilder.AddAttribute(108, "Value", _organisatieform.Naam);
                    // The setter writes into whatever form object _organisatieform holds when the
                    // user types, so input always lands in the current model.
                    formBuilder.AddAttribute(109, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _organisatieform.Naam = value));
                    // ValueExpression tells InputText which model field it is bound to, so
                    // validation messages and CSS state are tracked for that field.
                    formBuilder.AddAttribute(110, "ValueExpression", (Expression<Func<string>>)(() => _organisatieform.Naam));
                    formBuilder.CloseComponent();
                    formBuilder.AddMarkupContent(111, "\r\n");
                    formBuilder.OpenComponent<ValidationMessage<string>>(112);
                    formBuilder.AddAttribute(113, "For", (Expression<Func<string>>)(() => _organisatieform.Naam));
                    formBuilder.CloseComponent();
                    formBuilder.CloseElement();
                    formBuilder.AddMarkupContent(114, "\r\n");

                    formBuilder.OpenElement(115, "label");
                    formBuilder.AddAttribute(116, "for", "kbo");
                    formBuilder.AddAttribute(117, CssScope);
                    formBuilder.AddContent(118, translator["KBONummerLabel"].Value);
                    formBuilder.CloseElement();
                    formBuilder.AddMarkupContent(119, "\r\n");
                    formBuilder.OpenElement(120, "div");
                    formBuilder.AddAttribute(121, CssScope);
                    formBuilder.OpenComponent<InputText>(122);
                    formBuilder.AddAttribute(123, "aria-label", translator["KBONummerLabel"].Value);
                    formBuilder.AddAttribute(124, "type", "text");
                    formBuilder.AddAttribute(125, "id", "kbo");
                    formBuilder.AddAttribute(126, "Value", _organisatieform.IdNummer);
                    formBuilder.AddAttribute(127, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _organisatieform.IdNummer = value));
                    formBuilder.AddAttribute(128, "ValueExpression", (Expression<Func<string>>)(() => _organisatieform.IdNummer));
                    formBuilder.CloseComponent();
                    formBuilder.AddMarkupContent(129, "\r\n");
                    formBuilder.OpenComponent<ValidationMessage<string>>(130);
                    formBuilder.AddAttribute(131, "For", (Expression<Func<string>>)(() => _organisatieform.IdNummer));
                    formBuilder.CloseComponent();
                    formBuilder.CloseElement();
                    formBuilder.AddMarkupContent(132, "\r\n");

                    formBuilder.OpenElement(133, "label");
                    formBuilder.AddAttribute(134, "for", "startdatum");
                    formBuilder.AddAttribute(135, CssScope);
                    formBuilder.AddContent(136, translator["StartdatumLabel"].Value);
                    formBuilder.CloseElement();
                    formBuilder.AddMarkupContent(137, "\r\n");
                    formBuilder.OpenElement(138, "div");
                    formBuilder.AddAttribute(139, CssScope);
                    // Nullable DateTime lets the date field be empty. SubmitForm later requires a
                    // value through the null-forgiving Value access.
                    formBuilder.OpenComponent<InputDate<DateTime?>>(140);
                    formBuilder.AddAttribute(141, "aria-label", translator["StartdatumLabel"].Value);
                    formBuilder.AddAttribute(142, "id", "startdatum");
                    formBuilder.AddAttribute(143, "Value", _organisatieform.StartDatum);
                    formBuilder.AddAttribute(144, "ValueChanged", EventCallback.Factory.Create<DateTime?>(this, value => _organisatieform.StartDatum = value));
                    formBuilder.AddAttribute(145, "ValueExpression", (Expression<Func<DateTime?>>)(() => _organisatieform.StartDatum));
                    formBuilder.CloseComponent();
                    formBuilder.AddMarkupContent(146, "\r\n");
                    formBuilder.OpenComponent<ValidationMessage<DateTime?>>(147);
                    formBuilder.AddAttribute(148, "For", (Expression<Func<DateTime?>>)(() => _organisatieform.StartDatum));
                    formBuilder.CloseComponent();
                    formBuilder.CloseElement();
                    formBuilder.AddMarkupContent(149, "\r\n");

                    formBuilder.OpenElement(150, "label");
                    formBuilder.AddAttribute(151, "for", "einddatum");
                    formBuilder.AddAttribute(152, CssScope);
                    formBuilder.AddContent(153, translator["EinddatumLabel"].Value);
                    formBuilder.CloseElement();
                    formBuilder.AddMarkupContent(154, "\r\n");
                    formBuilder.OpenElement(155, "div");
                    formBuilder.AddAttribute(156, CssScope);
                    formBuilder.OpenComponent<InputDate<DateTime?>>(157);
                    formBuilder.AddAttribute(158, "aria-label", translator["EinddatumLabel"].Value);
                    formBuilder.AddAttribute(159, "id", "einddatum");
                    formBuilder.AddAttribute(160, "Value", _organisatieform.EindDatum);
                    formBuilder.AddAttribute(161, "ValueChanged", EventCallback.Factory.Create<DateTime?>(this, value => _organisatieform.EindDatum = value));
                    formBuilder.AddAttribute(162, "ValueExpression", (Expression<Func<DateTime?>>)(() => _organisatieform.EindDatum));
                    formBuilder.CloseComponent();
                    formBuilder.AddMarkupContent(163, "\r\n");
                    formBuilder.OpenComponent<ValidationMessage<DateTime?>>(164);
                    formBuilder.AddAttribute(165, "For", (Expression<Func<DateTime?>>)(() => _organisatieform.EindDatum));
                    formBuilder.CloseComponent();
                    formBuilder.CloseElement();

                    // Cancel is only offered in edit mode. It calls ClearEdit and is type button,
                    // so it does not submit the form.
                    if (!string.IsNullOrEmpty(_organisatieform.Id))
                    {
                        formBuilder.OpenElement(166, "button");
                        formBuilder.AddAttribute(166, "type", "button");
                        formBuilder.AddAttribute(167, "class", "btn btn-outline-warning");
                        formBuilder.AddAttribute(168, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ClearEdit));
                        formBuilder.AddAttribute(169, CssScope);
                        formBuilder.AddContent(170, translator["AnnuleerLabel"].Value);
                        formBuilder.CloseElement();
                    }
                    else
                    {
                        // Markup strings bypass AddAttribute, so the scope attribute is written
                        // into the string by hand. This placeholder takes the cancel button's
                        // place so the form has the same child elements in both modes.
                        formBuilder.AddMarkupContent(171, "<div " + CssScope + "></div>");
                    }

                    formBuilder.OpenElement(172, "button");
                    formBuilder.AddAttribute(173, "type", "submit");
                    formBuilder.AddAttribute(174, "class", "btn btn-primary");
                    formBuilder.AddAttribute(175, "aria-label", translator["VerzendenLabel"].Value);
                    formBuilder.AddAttribute(176, CssScope);
                    formBuilder.AddContent(177, translator["VerzendenLabel"].Value);
                    formBuilder.CloseElement();
                    formBuilder.CloseElement();
                }));
                builder.CloseComponent();
                builder.CloseElement();
            }
        }

        /// <summary>
        /// Runs before data exists. Without an admin user it forces a full reload to the login page
        /// with the admin role and returns, so nothing is loaded or permitted.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            if (AppState.CurrentAdminUser == null)
            {
                NavigationManager.NavigateTo("/login?role=admin", true);
                return;
            }

            // Must run after the null check above, because CanUserAddOrganisaties dereferences
            // CurrentAdminUser without a check.
            IsUserAllowedToEditAndAdd = CanUserAddOrganisaties();

            await LoadData();
        }

        /// <summary>
        /// On ServiceException the user sees a toast and Organisaties keeps its previous value,
        /// which on first load is the empty list. Other exceptions propagate, but finally still
        /// clears IsBusy.
        /// </summary>
        private async Task LoadData()
        {
            try
            {
                IsBusy = true;
                Organisaties = await OrganisatieService.FetchAlleToegelatenOrganisaties();
            }
            catch (ServiceException)
            {
                // The LocalizedString converts implicitly to the string the toast service takes.
                toastService.ShowError(translator["ErGingIetsMisOphalenDataError"]);
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Picks the first access-right entry whose Division equals the current division's name and
        /// checks its roles for DIVISIONADMIN. No matching entry or null Roles gives null, and the
        /// comparison with true turns that into false. For example, with entries for divisions A
        /// and B and current division B, only B's roles count. A second entry for B would be
        /// ignored.
        /// </summary>
        private bool CanUserAddOrganisaties()
        {
            return AppState.CurrentAdminUser.AccessRights.FirstOrDefault(x => x.Division == AppState.CurrentDivision.Name)?.Roles?.Any(t => t == AdminRoles.DIVISIONADMIN) == true;
        }

        /// <summary>
        /// Copies the row into a new form object, so typing in the form does not change the list
        /// row before a successful submit. As an event callback, the page re-renders when this
        /// method yields and again when it ends. The JS call then scrolls to the section whose id
        /// is organisatieformulier.
        /// </summary>
        private async Task Edit(ToegelatenOrganisatie organisatie)
        {
            _organisatieform = new OrganisatieForm()
            {
                Id = organisatie.Id,
                IdNummer = organisatie.IdNummer,
                Naam = organisatie.Naam,
                StartDatum = organisatie.StartDatum,
                EindDatum = organisatie.DatumEinde
            };
            await JS.InvokeVoidAsync("anchorLink.scrollIntoView", "organisatieformulier");
        }
        /// <summary>
        /// A fresh form has no Id, which puts the page back in add mode and, through EditForm's
        /// model change, clears validation state.
        /// </summary>
        private void ClearEdit()
        {
            _organisatieform = new OrganisatieForm();
        }

        /// <summary>
        /// Relies on both dates being set when a valid submit arrives. A null date throws
        /// InvalidOperationException, which the ServiceException handler below does not catch. Both
        /// timestamps are set to local now on add and edit alike.
        /// </summary>
        private async Task SubmitForm()
        {
            try
            {
                var toSubmit = new ToegelatenOrganisatie
                {
                    Id = _organisatieform.Id,
                    Naam = _organisatieform.Naam,
                    StartDatum = _organisatieform.StartDatum!.Value,
                    DatumEinde = _organisatieform.EindDatum!.Value,
                    IdNummer = _organisatieform.IdNummer,
                    Type = "OrganisatieDTO", 
                    CreationDate = DateTime.Now, 
                    LastModificationDate = DateTime.Now,
                    OrganisationIdType = "CBE"
                };

                // New organisations get an external id of the current division name, a dash and a
                // random id. For division X that is "X-" followed by the random part. Edits pass
                // an empty string.
                var externalId = string.IsNullOrEmpty(_organisatieform.Id) ? AppState.CurrentDivision.Name + "-" + RandomBase36IdGenerator.CreateRandomId() : "";

                var organisatie = await OrganisatieService.AddOrEditToegelatenOrganisatie(toSubmit, externalId);

                // Only the service result's Id is used. The local row stored is toSubmit itself,
                // not the returned object. A known Id is replaced at the same index so the table
                // order stays put, and an unknown Id is appended.
                if(Organisaties.Exists(item => item.Id == organisatie.Id))
                {
                    var organisatieIndex = Organisaties.FindIndex(x => x.Id == organisatie.Id);
                    Organisaties.RemoveAt(organisatieIndex);
                    Organisaties.Insert(organisatieIndex, toSubmit);
                } else
                {
                    Organisaties.Add(toSubmit);
                }

                // Reached only on success. The form returns to add mode. After a ServiceException
                // the form keeps its values, so the user can submit again.
                ClearEdit();
                toastService.ShowSuccess(translator["UpdateSuccesvolLabel"]);
            }
            catch (ServiceException)
            {
                toastService.ShowError(translator["ErGingIetsMisError"]);
            }
        }

        /// <summary>
        /// No exception handler here, unlike LoadData and SubmitForm, so a ServiceException from
        /// the service is not turned into a toast. A false result leaves the list unchanged and
        /// shows an error.
        /// </summary>
        private async Task RemoveOrganisatie(ToegelatenOrganisatie organisatie)
        {
            var result = await OrganisatieService.RemoveOrganisatie(organisatie.Id);

            if(result)
            {
                // Removes by reference. That works because the button passed the very object held
                // in Organisaties.
                Organisaties.Remove(organisatie);
                toastService.ShowSuccess(translator["UpdateSuccesvolLabel"]);
            } else
            {
                toastService.ShowError(translator["ErGingIetsMisError"]);
            }
        }
    }
}
