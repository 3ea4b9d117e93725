/*
 * Shows the current patient's department contacts in a slide-in. An address block with the partner
 * logo, a route link and opening hours comes first, followed by the contact persons or a message
 * that there are none. OnInitializedAsync builds the logo path from configuration and, when a
 * current patient exists, calls LoadData. LoadData fetches the department overview and fills the
 * Departement and DepartmentContacts fields that BuildRenderTree reads. While those fields are
 * null or the list is empty, only the no-contacts message is rendered.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.WebAssembly.Hosting;
using Microsoft.Extensions.Localization;
using DorneNo.Model;
using DorneNo.Services;
using DorneNo.Web.Common;
using DorneNo.Web.wwwroot.Resources;

namespace DorneNo.Web.Shared
{
    public class ContactGegevensLORVIREXSlideIn : ComponentBase
    {
        /// <summary>
        /// Added as a valueless attribute to every element opened here and repeated inside the icon
        /// and line-break markup below.
        /// </summary>
        private const string Scope = "b-saerrot36d";

        /// <summary>
        /// The trailing line break and indentation in this string are emitted with the icon.
        /// </summary>
        private const string AddressIcon = "<svg aria-hidden=\"true\" focusable=\"false\" role=\"img\" xmlns=\"http://www.w3.org/2000/svg\" viewBox=\"-128 -128 768 768\" b-saerrot36d><path fill=\"currentColor\" d=\"M444.52 3.52L28.74 195.42c-47.97 22.39-31.98 92.75 19.19 92.75h175.91v175.91c0 51.17 70.36 67.17 92.75 19.19l191.9-415.78c15.99-38.39-25.59-79.97-63.97-63.97z\" b-saerrot36d></path></svg>\r\n                ";

        private const string PhoneIcon = "<svg aria-hidden=\"true\" focusable=\"false\" role=\"img\" xmlns=\"http://www.w3.org/2000/svg\" viewBox=\"0 0 512 512\" class=\"phone\" fill=\"currentColor\" b-saerrot36d><path d=\"M497.39 361.8l-112-48a24 24 0 0 0-28 6.9l-49.6 60.6A370.66 370.66 0 0 1 130.6 204.11l60.6-49.6a23.94 23.94 0 0 0 6.9-28l-48-112A24.16 24.16 0 0 0 122.6.61l-104 24A24 24 0 0 0 0 48c0 256.5 207.9 464 464 464a24 24 0 0 0 23.4-18.6l24-104a24.29 24.29 0 0 0-14.01-27.6z\" b-saerrot36d></path></svg>\r\n                            ";

        private const string MailIcon = "<svg aria-hidden=\"true\" focusable=\"false\" class=\"mail\" role=\"img\" xmlns=\"http://www.w3.org/2000/svg\" viewBox=\"-64 -64 640 640\" b-saerrot36d><path fill=\"currentColor\" d=\"M502.3 190.8c3.9-3.1 9.7-.2 9.7 4.7V400c0 26.5-21.5 48-48 48H48c-26.5 0-48-21.5-48-48V195.6c0-5 5.7-7.8 9.7-4.7 22.4 17.4 52.1 39.5 154.1 113.6 21.1 15.4 56.7 47.8 92.2 47.6 35.7.3 72-32.8 92.3-47.6 102-74.1 131.6-96.3 154-113.7zM256 320c23.2.4 56.6-29.2 73.4-41.4 132.7-96.3 142.8-104.7 173.4-128.7 5.8-4.5 9.2-11.5 9.2-18.9v-19c0-26.5-21.5-48-48-48H48C21.5 64 0 85.5 0 112v19c0 7.4 3.4 14.3 9.2 18.9 30.6 23.9 40.7 32.4 173.4 128.7 16.8 12.2 50.2 41.8 73.4 41.4z\" b-saerrot36d></path></svg>\r\n                            ";

        [Inject]
        private WebAssemblyHostConfiguration _configuration { get; set; } = null!;

        [Inject]
        private IStringLocalizer<AppResources> translator { get; set; } = null!;

        [Inject]
        private IDepartementService DepartmentService { get; set; } = null!;

        [Inject]
        private AppState AppState { get; set; } = null!;

        /// <summary>
        /// Taken from the first contact in DepartmentContacts; while it is null, the whole address
        /// block is skipped.
        /// </summary>
        private Departement Departement = null!;
        /// <summary>
        /// Holds the main division's contacts when the overview has a main division, otherwise all
        /// contacts of the other divisions.
        /// </summary>
        private List<DepartementContact> DepartmentContacts = null!;
        /// <summary>
        /// Built once in OnInitializedAsync and used as the img source.
        /// </summary>
        private string PartnerLogo { get; set; } = null!;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // On the render that happens while LoadData is still awaiting, this is null and no
            // address block appears.
            if (Departement != null)
            {
                // Parts are joined with "+": for example, Postcode "9000", Gemeente "Gent", Straat
                // "Kerkstraat", Huisnummer "1" and an empty Busnummer give
                // "...?daddr=9000+Gent+Kerkstraat+1+".
                var mapsLink = "http://maps.google.com/?daddr=" + Departement.Postcode + "+" + Departement.Gemeente + "+"
                    + Departement.Straat + "+" + Departement.Huisnummer + "+" + Departement.Busnummer;

                builder.OpenElement(0, "div");
                builder.AddAttribute(1, "class", "background-wrapper");
                builder.AddAttribute(2, Scope);

                builder.OpenElement(3, "img");
                builder.AddAttribute(4, "src", PartnerLogo);
                builder.AddAttribute(5, "alt", "Logo");
                builder.AddAttribute(6, "class", "logowgk");
                builder.AddAttribute(7, "aria-hidden", "true");
                builder.AddAttribute(8, Scope);
                builder.CloseElement();
                builder.AddMarkupContent(9, "\r\n        ");

                builder.OpenElement(10, "address");
                builder.AddAttribute(11, Scope);
                builder.OpenElement(12, "a");
                builder.AddAttribute(13, "href", mapsLink);
                builder.AddAttribute(14, "target", "_blank");
                builder.AddAttribute(15, "aria-label", translator["AdresLabel"]);
                builder.AddAttribute(16, Scope);
                builder.AddMarkupContent(17, AddressIcon);
                builder.OpenElement(18, "span");
                builder.AddAttribute(19, Scope);
                builder.AddContent(20, Departement.Straat);
                builder.AddContent(21, " ");
                builder.AddContent(22, Departement.Huisnummer);
                builder.AddContent(23, " ");
                builder.AddContent(24, Departement.Busnummer);
                builder.AddMarkupContent(25, "<br b-saerrot36d>");
                builder.AddContent(26, Departement.Postcode);
                builder.AddContent(27, " ");
                builder.AddContent(28, Departement.Gemeente);
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();

                // Opening hours are optional and, when present, are inserted as raw HTML through
                // MarkupString.
                if (!string.IsNullOrEmpty(Departement.Openingsuren))
                {
                    builder.OpenElement(29, "p");
                    builder.AddAttribute(30, "class", "openingsuren");
                    builder.AddAttribute(31, Scope);
                    builder.AddContent(32, (MarkupString)Departement.Openingsuren);
                    builder.CloseElement();
                }

                builder.CloseElement();
            }

            // The list uses sequence numbers 33 to 65 and the message uses 66 to 68, so the
            // renderer's diff treats the two branches as separate content.
            if (DepartmentContacts != null && DepartmentContacts.Any())
            {
                string callLabel = translator["BelLabel"];
                string mailLabel = translator["MailLabel"];

                builder.OpenElement(33, "ul");
                builder.AddAttribute(34, Scope);
                foreach (var contact in DepartmentContacts)
                {
                    builder.OpenElement(35, "li");
                    builder.AddAttribute(36, Scope);

                    builder.OpenElement(37, "header");
                    builder.AddAttribute(38, Scope);
                    builder.OpenElement(39, "h4");
                    builder.AddAttribute(40, Scope);
                    // The heading shows first name then last name.
                    builder.AddContent(41, contact.Voornaam);
                    builder.AddContent(42, " ");
                    builder.AddContent(43, contact.Naam);
                    builder.CloseElement();
                    builder.AddMarkupContent(44, "\r\n                    ");
                    builder.OpenElement(45, "span");
                    builder.AddAttribute(46, Scope);
                    builder.AddContent(47, contact.Functie);
                    builder.CloseElement();
                    builder.CloseElement();

                    // IsNullOrWhiteSpace means a number of only spaces produces no link; each link
                    // sits in its own address element.
                    if (!string.IsNullOrWhiteSpace(contact.Telefoon))
                    {
                        // The title puts Naam before Voornaam: with callLabel "C", Naam "N",
                        // Voornaam "V" and Telefoon "09", it reads "C N V 09".
                        var phoneTitle = callLabel + " " + contact.Naam + " " + contact.Voornaam + " " + contact.Telefoon;
                        builder.OpenElement(48, "address");
                        builder.AddAttribute(49, Scope);
                        builder.OpenElement(50, "a");
                        builder.AddAttribute(51, "href", "tel:" + contact.Telefoon);
                        builder.AddAttribute(52, "title", phoneTitle);
                        builder.AddAttribute(53, "aria-label", phoneTitle);
                        builder.AddAttribute(54, Scope);
                        builder.AddMarkupContent(55, PhoneIcon);
                        builder.AddContent(56, contact.Telefoon);
                        builder.CloseElement();
                        builder.CloseElement();
                    }

                    if (!string.IsNullOrWhiteSpace(contact.Email))
                    {
                        // Label and address are joined with two spaces here.
                        var mailTitle = mailLabel + "  " + contact.Email;
                        builder.OpenElement(57, "address");
                        builder.AddAttribute(58, Scope);
                        builder.OpenElement(59, "a");
                        builder.AddAttribute(60, "href", "mailto:" + contact.Email);
                        builder.AddAttribute(61, "title", mailTitle);
                        builder.AddAttribute(62, "aria-label", mailTitle);
                        builder.AddAttribute(63, Scope);
                        builder.AddMarkupContent(64, MailIcon);
                        builder.AddContent(65, contact.Email);
                        builder.CloseElement();
                        builder.CloseElement();
                    }

                    builder.CloseElement();
                }
                builder.CloseElement();
            }
            else
            {
                builder.OpenElement(66, "p");
                builder.AddAttribute(67, Scope);
                builder.AddContent(68, translator["GeenContactPersonenLabel"]);
                builder.CloseElement();
            }
        }

        protected override async Task OnInitializedAsync()
        {
            // If Partner:Name is "Demo", the logo path becomes "Assets/partners/Demo/Logo.svg"; a
            // missing key concatenates as empty, giving "Assets/partners//Logo.svg".
            var configName = _configuration["Partner:Name"];
            PartnerLogo = "Assets/partners/" + configName + "/Logo.svg";
            // Without a current patient nothing is fetched, so the fields stay null and only the
            // no-contacts message is shown.
            if (AppState != null && AppState.CurrentPatient != null)
            {
                await LoadData();
            }
        }

        private async Task LoadData()
        {
            DepartementOverview? model = null;
            // Departement is reset before fetching so an empty or failed fetch shows no address
            // block; DepartmentContacts is not reset here.
            Departement = null!;
            try
            {
                model = await DepartmentService.FetchDepartementContact(AppState.CurrentPatient.Insz);

                // A null overview leaves DepartmentContacts as it was before this call.
                if (model == null)
                {
                    return;
                }

                if (model.DepartmentForMainDivision == null)
                {
                    // SelectMany flattens the contacts of every other division, in division order,
                    // into one list.
                    DepartmentContacts = new List<DepartementContact>(model.DepartmentsForOtherDivision.SelectMany(c => c.DepartementContacts));
                }
                else
                {
                    DepartmentContacts = new List<DepartementContact>(model.DepartmentForMainDivision.DepartementContacts);
                }
                if (DepartmentContacts != null && DepartmentContacts.Any())
                {
                    // Only the first contact's department supplies the address, so when contacts
                    // come from several departments, the others' addresses are not shown.
                    Departement = DepartmentContacts[0].Departement;
                }
            }
            catch (ServiceException)
            {
                // A ServiceException ends loading silently; the fields keep whatever was assigned
                // before it was thrown, and the exception does not reach OnInitializedAsync.
                return;
            }
        }
    }
}
