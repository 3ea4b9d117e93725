/*
 * Renders a card with a form for a new administrator: an Insz field, surname and first-name text
 * fields, one checkbox for each entry in the form model's role list, and a submit button. Each
 * input writes back into UserForm through its ValueChanged callback. EditForm with
 * DataAnnotationsValidator calls SubmitForm only once that model validates. SubmitForm builds an
 * AddAdministratorModel from UserForm and the current division in AppState and sends it to
 * IAdministratorService. On success it shows a toast and hands the new Administrator to the parent
 * through AdminAdded; on failure it maps the service's error text to a translated error toast.
 */
using System.Linq.Expressions;
using Blazored.Toast.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;
using DorneNo.Model;
using DorneNo.Services;
using DorneNo.Web.Common;
using DorneNo.Web.wwwroot.Resources;

namespace DorneNo.Web.AdminPages.GebruikersbeheerPage;

public class AddNewUserForm : ComponentBase
{
    /// <summary>
    /// Added as a valueless attribute to every element this component emits, so stylesheet rules
    /// scoped to that attribute apply to them. Child components such as InputText and InputCheckbox
    /// are not given it.
    /// </summary>
    private const string CssScope = "b-eyc7ymn2wr";

    [Inject] private IToastService toastService { get; set; }
    /// <summary>
    /// Invoked only after the service reports success, with an Administrator built from the
    /// submitted values. The parent page uses it to append the new row to its table.
    /// </summary>
    [Parameter] public Action<Administrator> AdminAdded { get; set; }

    /// <summary>
    /// The one model instance bound for the component's lifetime. The EditForm validates it and
    /// each input's ValueChanged callback writes into it, so SubmitForm reads what the user typed
    /// and ticked from here.
    /// </summary>
    private NewUserForm UserForm { get; set; } = new NewUserForm();

    [Inject] private IAdministratorService AdministratorService { get; set; } = null!;

    [Inject] private IStringLocalizer<AppResources> translator { get; set; } = null!;

    [Inject] private AppState AppState { get; set; } = null!;

    /// <summary>
    /// Each sequence number is tied to its place in the source and must stay the same between
    /// renders so the diff can match nodes. Inside the role loop the same numbers repeat for every
    /// role, so role items are matched by their order.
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
        builder.AddContent(7, translator["NieuweGebruikerToevoegenLabel"]);
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenComponent<EditForm>(9);
        builder.AddAttribute(10, "Model", UserForm);
        // OnValidSubmit fires only when validation passes, so SubmitForm never receives a model
        // that the data annotations reject.
        builder.AddAttribute(11, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, SubmitForm));
        // The EditContext passed to this fragment is not used; the fields bind directly to
        // UserForm.
        builder.AddAttribute(12, "ChildContent", (RenderFragment<EditContext>)(context => formBuilder =>
        {
            // Applies the data-annotation attributes on UserForm when the form is submitted and
            // when a field changes, and feeds the ValidationMessage components below.
            formBuilder.OpenComponent<DataAnnotationsValidator>(13);
            formBuilder.CloseComponent();

            formBuilder.OpenElement(15, "div");
            formBuilder.AddAttribute(16, "class", "userformgrid");
            formBuilder.AddAttribute(17, CssScope);

            formBuilder.OpenElement(18, "label");
            formBuilder.AddAttribute(19, "for", "insz");
            formBuilder.AddAttribute(20, CssScope);
            formBuilder.AddContent(21, translator["INSZLabel"]);
            formBuilder.CloseElement();
            formBuilder.OpenElement(23, "div");
            formBuilder.AddAttribute(24, CssScope);
            formBuilder.OpenComponent<InputText>(25);
            formBuilder.AddAttribute(26, "aria-label", translator["INSZLabel"]);
            formBuilder.AddAttribute(27, "type", "text");
            formBuilder.AddAttribute(28, "id", "insz");
            formBuilder.AddAttribute(29, "Value", UserForm.Insz);
            // Value, ValueChanged and ValueExpression together form the two-way binding. The
            // callback stores the typed text in UserForm, and the expression tells the EditContext
            // which field is being edited so validation messages attach to Insz.
            formBuilder.AddAttribute(30, "ValueChanged", EventCallback.Factory.Create<string>(this, (string value) => UserForm.Insz = value));
            formBuilder.AddAttribute(31, "ValueExpression", (Expression<Func<string>>)(() => UserForm.Insz));
            formBuilder.CloseComponent();
            formBuilder.OpenComponent<ValidationMessage<string>>(33);
            formBuilder.AddAttribute(34, "For", (Expression<Func<string>>)(() => UserForm.Insz));
            formBuilder.CloseComponent();
            formBuilder.CloseElement();

            formBuilder.OpenElement(36, "label");
            formBuilder.AddAttribute(37, "for", "naam");
            formBuilder.AddAttribute(38, CssScope);
            formBuilder.AddContent(39, translator["NaamLabel"]);
            formBuilder.CloseElement();
            formBuilder.OpenElement(41, "div");
            formBuilder.AddAttribute(42, CssScope);
            formBuilder.OpenComponent<InputText>(43);
            formBuilder.AddAttribute(44, "aria-label", translator["NaamLabel"]);
            formBuilder.AddAttribute(45, "type", "text");
            formBuilder.AddAttribute(46, "id", "naam");
            formBuilder.AddAttribute(47, "Value", UserForm.Naam);
            // Same binding pattern as the Insz field, here for Naam.
            formBuilder.AddAttribute(48, "ValueChanged", EventCallback.Factory.Create<string>(this, (string value) => UserForm.Naam = value));
            formBuilder.AddAttribute(49, "ValueExpression", (Expression<Func<string>>)(() => UserForm.Naam));
            formBuilder.CloseComponent();
            formBuilder.OpenComponent<ValidationMessage<string>>(51);
            formBuilder.AddAttribute(52, "For", (Expression<Func<string>>)(() => UserForm.Naam));
            formBuilder.CloseComponent();
            formBuilder.CloseElement();

            formBuilder.OpenElement(54, "label");
            formBuilder.AddAttribute(55, "for", "voornaam");
            formBuilder.AddAttribute(56, CssScope);
            formBuilder.AddContent(57, translator["VoornaamLabel"]);
            formBuilder.CloseElement();
            formBuilder.OpenElement(59, "div");
            formBuilder.AddAttribute(60, CssScope);
            formBuilder.OpenComponent<InputText>(61);
            formBuilder.AddAttribute(62, "aria-label", translator["VoornaamLabel"]);
            formBuilder.AddAttribute(63, "type", "text");
            formBuilder.AddAttribute(64, "id", "voornaam");
            formBuilder.AddAttribute(65, "Value", UserForm.Voornaam);
            // Same binding pattern again, here for Voornaam.
            formBuilder.AddAttribute(66, "ValueChanged", EventCallback.Factory.Create<string>(this, (string value) => UserForm.Voornaam = value));
            formBuilder.AddAttribute(67, "ValueExpression", (Expression<Func<string>>)(() => UserForm.Voornaam));
            formBuilder.CloseComponent();
            formBuilder.OpenComponent<ValidationMessage<string>>(69);
            formBuilder.AddAttribute(70, "For", (Expression<Func<string>>)(() => UserForm.Voornaam));
            formBuilder.CloseComponent();
            formBuilder.CloseElement();

            formBuilder.OpenElement(72, "label");
            formBuilder.AddAttribute(73, CssScope);
            formBuilder.AddContent(74, translator["GebruikersrollenLabel"]);
            formBuilder.CloseElement();
            formBuilder.OpenElement(76, "div");
            formBuilder.AddAttribute(77, "class", "checkboxes");
            formBuilder.AddAttribute(78, CssScope);
            // One checkbox for each role entry already in UserForm.Gebruikersrollen. The lambdas
            // capture the loop variable rol, so each ValueChanged sets IsSelected on its own
            // entry.
            foreach (var rol in UserForm.Gebruikersrollen)
            {
                formBuilder.OpenComponent<InputCheckbox>(79);
                // The display text lowercases the role name and turns underscores into spaces, so
                // a role named AB_CD is labelled ab cd. The raw name stays the id so that the
                // label's for attribute below points at this checkbox.
                formBuilder.AddAttribute(80, "aria-label", rol.Role.ToLower().Replace("_", " "));
                formBuilder.AddAttribute(81, "id", rol.Role);
                formBuilder.AddAttribute(82, "Value", rol.IsSelected);
                formBuilder.AddAttribute(83, "ValueChanged", EventCallback.Factory.Create<bool>(this, (bool value) => rol.IsSelected = value));
                formBuilder.AddAttribute(84, "ValueExpression", (Expression<Func<bool>>)(() => rol.IsSelected));
                formBuilder.CloseComponent();
                formBuilder.OpenElement(86, "div");
                formBuilder.AddAttribute(87, CssScope);
                formBuilder.OpenElement(88, "label");
                formBuilder.AddAttribute(89, "for", rol.Role);
                formBuilder.AddAttribute(90, "class", "checkbox");
                formBuilder.AddAttribute(91, CssScope);
                formBuilder.AddContent(92, rol.Role.ToLower().Replace("_", " "));
                formBuilder.CloseElement();
                // This sits inside the loop, so it is rendered once for each role, and every
                // instance shows any message for the whole role list.
                formBuilder.OpenComponent<ValidationMessage<List<UserRole>>>(94);
                formBuilder.AddAttribute(95, "For", (Expression<Func<List<UserRole>>>)(() => UserForm.Gebruikersrollen));
                formBuilder.CloseComponent();
                formBuilder.CloseElement();
            }
            formBuilder.CloseElement();

            // An empty element that takes one child position in the userformgrid container ahead
            // of the submit button.
            formBuilder.AddMarkupContent(96, $"<div {CssScope}></div>");
            formBuilder.OpenElement(97, "button");
            formBuilder.AddAttribute(98, "type", "submit");
            formBuilder.AddAttribute(99, "class", "btn btn-primary");
            formBuilder.AddAttribute(100, "aria-label", translator["VerzendenLabel"]);
            formBuilder.AddAttribute(101, CssScope);
            formBuilder.AddContent(102, translator["VerzendenLabel"]);
            formBuilder.CloseElement();

            formBuilder.CloseElement();
        }));
        builder.CloseComponent();
        builder.CloseElement();
    }

    /// <summary>
    /// Returns a Task so the EditForm awaits it and an exception thrown here reaches the renderer.
    /// </summary>
    private async Task SubmitForm()
    {
        // Id is the division name followed by the local time as
        // _day_month_year_hour_minute_second, two digits each except a four-digit year, so it has
        // one-second resolution. Roles keeps only the ticked entries, in list order.
        AddAdministratorModel admin = new AddAdministratorModel()
        {
            Type = "administratorDTO",
            Id = AppState.CurrentDivision.Name + DateTime.Now.ToString("_dd_MM_yyyy_HH_mm_ss"),
            Insz = UserForm.Insz,
            Naam = UserForm.Naam,
            Voornaam = UserForm.Voornaam,
            Roles = UserForm.Gebruikersrollen.Where(x => x.IsSelected).Select(x => x.Role).ToList()
        };

        // The service's outcome comes back as a Result, and HasError chooses between the success
        // path and the error toast.
        Result result = await AdministratorService.AddAdministrator(admin);
        if (!result.HasError)
        {
            toastService.ShowSuccess(translator["GebruikerToegevoegdMessage"]);
            // Role strings are turned back into AdminRoles by member name. Enum.Parse without
            // ignoreCase is case-sensitive, and it throws if a name is not a member.
            List<AdminRoles> roles = new List<AdminRoles>();
            foreach (var rol in admin.Roles)
            {
                roles.Add((AdminRoles)Enum.Parse(typeof(AdminRoles), rol));
            }
            // The Administrator handed to the parent carries the Id generated above, the two names
            // and the parsed roles; Insz is not set on it.
            AdminAdded(new Administrator()
            {
                Id = admin.Id,
                Naam = admin.Naam,
                Voornaam = admin.Voornaam,
                Roles = roles
            });
        }
        else
        {
            string errormessage = "";
            // Error text is matched by substring. When both known texts appear, the later check
            // wins and the Insz-in-use message is shown.
            if (result.ErrorMessage.Contains("Administrator.insz is geen geldig insz"))
            {
                errormessage = translator["GeenGeldigInszLabel"];
            }
            if (result.ErrorMessage.Contains("be.belbevex.lorvirex.infrastructure.exceptions.BusinessValidationException: De administrator met hashed insz"))
            {
                errormessage = translator["InszAlInGebuikErrorLabel"];
            }

            // Neither known text matched, so a generic translated error is shown instead.
            if (errormessage.Equals(""))
            {
                errormessage = translator["ErGingIetsMisError"];
            }
            toastService.ShowError(errormessage);
        }
    }
}
