/*
 * Renders a patient's home dashboard by building the render tree by hand. It waits for browser
 * detection, then may show a mobile-app promotion, then lays out cards that summarise the
 * patient's dossier, followed by a floating action button and a contact slide-in.
 * OnInitializedAsync reads the partner settings, sends users who are not signed in to the login
 * page, and then loads the dossier. Until that load finishes the dossier fields are null, so the
 * cards show their loading text. Most cards are opened through OpenCard and OpenScoped, which
 * stamp the scope attribute on each element and leave elements open for the caller to close. After
 * rendering on phones and tablets, counters in AppState decide whether to offer opening the app
 * through JavaScript interop.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.WebAssembly.Hosting;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;
using DorneNo.Model;
using DorneNo.Services;
using DorneNo.Web.Common;
using DorneNo.Web.Shared;
using DorneNo.Web.wwwroot.Resources;
using PSC.Blazor.Components.BrowserDetect;
using Radzen;
using System;
using System.Globalization;
using System.Linq;
using System.Text.Encodings.Web;
using System.Threading.Tasks;

namespace DorneNo.Web.Pages
{
    /// <summary>
    /// The component is reached at /DASHBOARD, and all of its output comes from the BuildRenderTree
    /// override below.
    /// </summary>
    [Route("/DASHBOARD")]
    public class DashboardPatient: ComponentBase
    {
        /// <summary>
        /// This valueless attribute is written onto every element and into every raw markup string,
        /// so rules from the component's scoped stylesheet match this output. Changing it here
        /// without changing those strings would split elements between two scopes.
        /// </summary>
        private const string ScopeAttribute = "b-rkmg2389oj";

        /// <summary>
        /// It is formatted with the invariant culture, so the slash stays a literal "/" and the day
        /// comes before the month whatever the browser culture is.
        /// </summary>
        private const string DateFormat = "dd/MM/yyyy";

        /// <summary>
        /// This is a resource key, not display text, and it goes through Translator like every
        /// other key.
        /// </summary>
        private const string LoadingKey = "Loading...";

        [Inject]
        private IJSRuntime JSRuntime { get; set; }

        [Inject]
        private DialogService _dialogService { get; set; }

        [Inject]
        WebAssemblyHostConfiguration Configuration { get; set; }

        [Inject]
        AppState AppState { get; set; }

        [Inject]
        NavigationManager NavigationManager { get; set; }

        [Inject]
        IDossierService DossierService { get; set; }

        [Inject]
        IStringLocalizer<AppResources> Translator { get; set; }

        private string PartnerIcon { get; set; }

        /// <summary>
        /// It stays null until FetchDossier returns. The null-conditional chains in BuildRenderTree
        /// turn that into a null list, which each card renders as the loading message.
        /// </summary>
        private Dossier _dossierPatient;

        
        /// <summary>
        /// After loading it is sorted ascending by Volgorde. Null means still loading, and an empty
        /// array means there are no contacts.
        /// </summary>
        private DepartementContact[] _departmentContacts;

        
        /// <summary>
        /// Only the first entry is displayed and dialled.
        /// </summary>
        private ContactPerson[] _primaryContactPersons;

        /// <summary>
        /// It is false when Partner:HasMobileApp is missing or is not a valid boolean, because
        /// TryParse then yields false.
        /// </summary>
        private bool HasMobileApp { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "script");
            builder.AddAttribute(1, "src", "js/appInterop.js");
            builder.AddAttribute(2, ScopeAttribute);
            builder.CloseElement();

            builder.OpenComponent<PSC.Blazor.Components.BrowserDetect.BrowserDetect>(3);
            builder.AddAttribute(4, "BrowserInfo", Info);
            // The callback is created with this component as receiver, so setting Info also
            // re-renders this component, which then moves past the placeholder branch below.
            builder.AddAttribute(5, "BrowserInfoChanged", EventCallback.Factory.Create<BrowserInfo>(this, value => { Info = value; }));
            builder.CloseComponent();

            // Until detection reports, only the placeholder is rendered and no cards are built.
            // OnAfterRenderAsync also skips its prompt logic while Info is null.
            if (Info == null)
            {
                builder.AddMarkupContent(6, "<p b-rkmg2389oj>Loading browser info...</p>");
                return;
            }

            if (HasMobileApp)
            {
                OpenScoped(builder, 10, "section", "mobileapp-promo");
                builder.AddMarkupContent(13, "<img src=\"Assets/Logo_overzicht.jpg\" b-rkmg2389oj>");
                OpenScoped(builder, 14, "div", "grid-right");
                OpenScoped(builder, 17, "header");
                OpenScoped(builder, 20, "h3");
                builder.AddContent(23, Translator["PromoHeader"]);
                builder.CloseElement();
                builder.CloseElement();
                // The description is cast to MarkupString, so it is inserted as HTML instead of as
                // escaped text.
                builder.AddContent(24, (MarkupString)Translator["PromoDescription"].ToString());
                builder.CloseElement();
                builder.CloseElement();
            }

            // The first section holds care, observations, allergies and infections, and the second
            // holds reports, the contact person and the partner.
            OpenScoped(builder, 30, "div", "flex-container");

            OpenScoped(builder, 33, "section");
            // Card bases are 100 apart because each card claims offsets of up to +48 from its
            // base. For example, the card at 200 uses 200–215 for its frame, 216 for loading, 220
            // for empty, 224–234 for each item and 235–241 for its link.
            AddCareCard(builder, 100);
            // Only observations are sorted, newest CreationDate first, before the first five are
            // taken; the row still shows Datum. When _dossierPatient is null, ?. short-circuits
            // the whole chain including OrderByDescending, and null is passed.
            AddDatedCard(builder, 200, "ObservatiesLabel", "GeenObservatiesLabel", "observaties",
                _dossierPatient?.DossierForMainDivision.Observaties.OrderByDescending(o => o.CreationDate).ToArray(),
                m => m.Datum, m => m.Omschrijving);
            AddDatedCard(builder, 300, "AllergieIntolerantieLabel", "GeenAllergieIntolerantieLabel", "allergieen",
                _dossierPatient?.DossierForMainDivision.Allergieen,
                t => t.CreationDate, t => t.Titel);
            AddDatedCard(builder, 400, "InfectiesAandoeningenLabel", "GeenInfectiesAandoeningenLabel", "allergieen",
                _dossierPatient?.DossierForMainDivision.OverdraagbareAandoeningen,
                a => a.CreationDate, a => a.Titel);
            builder.CloseElement();

            OpenScoped(builder, 500, "section");
            AddDatedCard(builder, 510, "RelevanteDocumentenLabel", "GeenRelevanteDocumentenLabel", "verslagen",
                _dossierPatient?.DossierForMainDivision.RelevanteVerslagen,
                d => d.CreationDate, d => d.Onderwerp);
            AddContactPersonCard(builder, 600);
            AddPartnerCard(builder, 700);
            builder.CloseElement();

            builder.CloseElement();

            builder.OpenComponent<FloatingActionButton>(800);
            builder.AddAttribute(801, "CurrentPageTitle", Translator["StartPaginaMenu"]);
            builder.CloseComponent();

            // TargetedLink matches the "#contactgegevens-lorvirex" href of the anchor rendered by
            // AddPartnerCard.
            builder.OpenComponent<Slidein>(810);
            builder.AddAttribute(811, "TargetedLink", "contactgegevens-lorvirex");
            builder.AddAttribute(812, "ExtraClasses", "contactgegevens-lorvirex");
            builder.AddAttribute(813, "HeaderTitle", ContactgegevensLabel);
            builder.AddAttribute(814, "ChildContent", (RenderFragment)(content =>
            {
                content.OpenComponent<ContactGegevensLORVIREXSlideIn>(815);
                content.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// This works like AddDatedCard, but each row shows a begin date, a care type and an info
        /// block. OpenCard leaves the section, div and ul open; the two closes after the list close
        /// the ul and div, the link lands inside the section, and the last close ends the section.
        /// </summary>
        private void AddCareCard(RenderTreeBuilder builder, int sequence)
        {
            var zorgen = _dossierPatient?.DossierForMainDivision.VoorgeschrevenZorgen;
            string title = Translator["HuidigeZorgenLabel"];

            OpenCard(builder, sequence, title);
            if (zorgen == null)
            {
                AddListItem(builder, sequence + 16, Translator[LoadingKey]);
            }
            else if (zorgen.Length == 0)
            {
                AddListItem(builder, sequence + 20, Translator["GeenHuidigeZorgenLabel"]);
            }
            else
            {
                // At most five rows are shown. The link to "zorgen" appears whenever there is at
                // least one item, even if all of them fit.
                foreach (var zorg in zorgen.Take(5))
                {
                    string begin = zorg.DatumBegin.ToString(DateFormat, CultureInfo.InvariantCulture);

                    // Every iteration reuses the same sequence numbers, as loops in a render tree
                    // do, so rows are matched by position between renders.
                    builder.OpenElement(sequence + 24, "li");
                    builder.AddAttribute(sequence + 25, "id", "huidigezorgen");
                    builder.AddAttribute(sequence + 26, ScopeAttribute);

                    OpenScoped(builder, sequence + 27, "div", "datumentype");
                    builder.OpenElement(sequence + 30, "time");
                    builder.AddAttribute(sequence + 31, "datetime", begin);
                    builder.AddAttribute(sequence + 32, ScopeAttribute);
                    builder.AddContent(sequence + 33, begin);
                    builder.CloseElement();
                    OpenScoped(builder, sequence + 34, "span");
                    builder.AddContent(sequence + 37, zorg.ZorgType);
                    builder.CloseElement();
                    builder.CloseElement();

                    OpenScoped(builder, sequence + 38, "div", "zorginfo");
                    builder.AddContent(sequence + 41, zorg.Info);
                    builder.CloseElement();

                    builder.CloseElement();
                }
            }
            builder.CloseElement();
            builder.CloseElement();

            // A lifted comparison with a null Length is false, so no link is rendered while
            // loading.
            if (zorgen?.Length > 0)
            {
                AddCardLink(builder, sequence + 42, "zorgen", title);
            }
            builder.CloseElement();
        }

        /// <summary>
        /// This builds a card for any list whose items reduce to a date and a line of text, calling
        /// each selector once per shown item. A null list gives the loading text, an empty list
        /// gives emptyKey's text, and otherwise up to five dated rows are shown plus a link to
        /// href.
        /// </summary>
        private void AddDatedCard<T>(RenderTreeBuilder builder, int sequence, string titleKey, string emptyKey, string href,
            T[] items, Func<T, DateTime> date, Func<T, string> text)
        {
            string title = Translator[titleKey];

            OpenCard(builder, sequence, title);
            if (items == null)
            {
                AddListItem(builder, sequence + 16, Translator[LoadingKey]);
            }
            else if (items.Length == 0)
            {
                AddListItem(builder, sequence + 20, Translator[emptyKey]);
            }
            else
            {
                foreach (var item in items.Take(5))
                {
                    AddDatedItem(builder, sequence + 24, date(item), text(item));
                }
            }
            builder.CloseElement();
            builder.CloseElement();

            if (items?.Length > 0)
            {
                AddCardLink(builder, sequence + 35, href, title);
            }
            builder.CloseElement();
        }

        /// <summary>
        /// The name, the relation description if present and the mobile number if not blank are
        /// shown as separate rows. A null array and an empty array both show the "no contact" text,
        /// so unlike the other cards this one has no loading state while the dossier loads.
        /// </summary>
        private void AddContactPersonCard(RenderTreeBuilder builder, int sequence)
        {
            OpenCard(builder, sequence, Translator["EersteContactPersoonLabel"]);
            if (_primaryContactPersons == null || _primaryContactPersons.Length == 0)
            {
                AddListItem(builder, sequence + 16, Translator["GeenEersteContactPersoonLabel"]);
            }
            else
            {
                var contact = _primaryContactPersons[0];
                AddListItem(builder, sequence + 20, contact.FullName);
                if (contact.RelatieType?.Omschrijving != null)
                {
                    AddListItem(builder, sequence + 24, contact.RelatieType.Omschrijving);
                }
                if (!string.IsNullOrWhiteSpace(contact.Gsm))
                {
                    AddListItem(builder, sequence + 28, contact.Gsm);
                }
            }
            builder.CloseElement();
            builder.CloseElement();

            // The call button prefers Gsm and uses Telefoon only when Gsm is blank; when both are
            // blank no button appears. Bases 32 and 40 keep the two variants apart in the diff.
            if (_primaryContactPersons?.Length > 0)
            {
                var contact = _primaryContactPersons[0];
                string callLabel = Translator["BelLabel"];
                if (!string.IsNullOrWhiteSpace(contact.Gsm))
                {
                    AddPhoneLink(builder, sequence + 32, contact.Gsm,
                        $"{callLabel}   {contact.FullName} {contact.Gsm}",
                        $"{callLabel}  {contact.FullName} {contact.Gsm}");
                }
                else if (!string.IsNullOrWhiteSpace(contact.Telefoon))
                {
                    AddPhoneLink(builder, sequence + 40, contact.Telefoon,
                        $"{callLabel}  {contact.FullName} {contact.Telefoon}",
                        $"{callLabel}  {contact.FullName} {contact.Telefoon}");
                }
            }
            builder.CloseElement();
        }

        /// <summary>
        /// This copies OpenCard's structure by hand but puts the partner icon, whose path is set in
        /// OnInitializedAsync, before the inner div.
        /// </summary>
        private void AddPartnerCard(RenderTreeBuilder builder, int sequence)
        {
            OpenScoped(builder, sequence, "section", "wgkcard dashboard-card");
            builder.OpenElement(sequence + 3, "img");
            builder.AddAttribute(sequence + 4, "src", PartnerIcon);
            builder.AddAttribute(sequence + 5, "alt", "icon");
            builder.AddAttribute(sequence + 6, "class", "icon-lorvirex");
            builder.AddAttribute(sequence + 7, ScopeAttribute);
            builder.CloseElement();

            OpenScoped(builder, sequence + 8, "div");
            OpenScoped(builder, sequence + 11, "header");
            OpenScoped(builder, sequence + 14, "h3", "text-info font-weight-bold");
            builder.AddContent(sequence + 17, ContactgegevensLabel);
            builder.CloseElement();
            builder.CloseElement();

            OpenScoped(builder, sequence + 18, "ul");
            if (_departmentContacts == null)
            {
                AddListItem(builder, sequence + 21, Translator[LoadingKey]);
            }
            else if (_departmentContacts.Length == 0)
            {
                AddListItem(builder, sequence + 25, Translator["GeenContactPersonenLabel"]);
            }
            else
            {
                // Only one department name is shown: the one with the lowest Volgorde. If that
                // contact has no Departement, the row renders empty.
                AddListItem(builder, sequence + 29, _departmentContacts.MinBy(c => c.Volgorde)?.Departement?.Naam);
            }
            builder.CloseElement();
            builder.CloseElement();

            // Instead of AddCardLink this uses the AnchorLink component, pointed at an in-page
            // fragment rather than at a list page.
            if (_departmentContacts?.Length > 0)
            {
                builder.OpenComponent<AnchorLink>(sequence + 33);
                builder.AddAttribute(sequence + 34, "class", "btn btn-primary card__link");
                builder.AddAttribute(sequence + 35, "title", ContactgegevensLabel);
                builder.AddAttribute(sequence + 36, "aria-label", ContactgegevensLabel);
                builder.AddAttribute(sequence + 37, "href", "#contactgegevens-lorvirex");
                builder.AddAttribute(sequence + 38, "ChildContent", (RenderFragment)(content =>
                    content.AddMarkupContent(sequence + 39, "<img src=\"Assets/fontawsome/angle-right-dark.svg\" aria-hidden=\"true\" b-rkmg2389oj>")));
                builder.CloseComponent();
            }
            builder.CloseElement();
        }

        /// <summary>
        /// This leaves three elements open: the section, the inner div and the ul; the header is
        /// already closed. Callers must close the ul and the div, may add a link, and then close
        /// the section. It uses offsets +0 to +15.
        /// </summary>
        private static void OpenCard(RenderTreeBuilder builder, int sequence, string title)
        {
            OpenScoped(builder, sequence, "section", "wgkcard dashboard-card");
            OpenScoped(builder, sequence + 3, "div");
            OpenScoped(builder, sequence + 6, "header");
            OpenScoped(builder, sequence + 9, "h3", "text-info font-weight-bold");
            builder.AddContent(sequence + 12, title);
            builder.CloseElement();
            builder.CloseElement();
            OpenScoped(builder, sequence + 13, "ul");
        }

        /// <summary>
        /// This uses the sequence numbers sequence, +1 and +2. When cssClass is null, +1 goes
        /// unused, so callers can always advance by three. The element is left open.
        /// </summary>
        private static void OpenScoped(RenderTreeBuilder builder, int sequence, string element, string cssClass = null)
        {
            builder.OpenElement(sequence, element);
            if (cssClass != null)
            {
                builder.AddAttribute(sequence + 1, "class", cssClass);
            }
            builder.AddAttribute(sequence + 2, ScopeAttribute);
        }

        /// <summary>
        /// It uses four sequence numbers, which is why callers space list items four apart. Null
        /// text renders nothing.
        /// </summary>
        private static void AddListItem(RenderTreeBuilder builder, int sequence, string text)
        {
            OpenScoped(builder, sequence, "li");
            builder.AddContent(sequence + 3, text);
            builder.CloseElement();
        }

        /// <summary>
        /// It consumes offsets +0 to +10 and writes the same formatted string into the datetime
        /// attribute and the visible text.
        /// </summary>
        private static void AddDatedItem(RenderTreeBuilder builder, int sequence, DateTime date, string text)
        {
            string formatted = date.ToString(DateFormat, CultureInfo.InvariantCulture);

            OpenScoped(builder, sequence, "li");
            builder.OpenElement(sequence + 3, "time");
            builder.AddAttribute(sequence + 4, "datetime", formatted);
            builder.AddAttribute(sequence + 5, ScopeAttribute);
            builder.AddContent(sequence + 6, formatted);
            builder.CloseElement();
            OpenScoped(builder, sequence + 7, "span");
            builder.AddContent(sequence + 10, text);
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// The href is a relative page name such as "observaties". The title doubles as tooltip and
        /// aria-label, and offsets +0 to +6 are used.
        /// </summary>
        private static void AddCardLink(RenderTreeBuilder builder, int sequence, string href, string title)
        {
            builder.OpenElement(sequence, "a");
            builder.AddAttribute(sequence + 1, "class", "btn btn-secondary card__link");
            builder.AddAttribute(sequence + 2, "href", href);
            builder.AddAttribute(sequence + 3, "title", title);
            builder.AddAttribute(sequence + 4, "aria-label", title);
            builder.AddAttribute(sequence + 5, ScopeAttribute);
            builder.AddMarkupContent(sequence + 6, "<img src=\"Assets/fontawsome/angle-right.svg\" aria-hidden=\"true\" b-rkmg2389oj>");
            builder.CloseElement();
        }

        /// <summary>
        /// The "tel:" prefix makes the number open the device dialler. The number is used exactly
        /// as stored.
        /// </summary>
        private static void AddPhoneLink(RenderTreeBuilder builder, int sequence, string number, string title, string ariaLabel)
        {
            builder.OpenElement(sequence, "a");
            builder.AddAttribute(sequence + 1, "class", "btn btn-primary card__link");
            builder.AddAttribute(sequence + 2, "href", "tel:" + number);
            builder.AddAttribute(sequence + 3, "title", title);
            builder.AddAttribute(sequence + 4, "aria-label", ariaLabel);
            builder.AddAttribute(sequence + 5, ScopeAttribute);
            builder.AddMarkupContent(sequence + 6, "<img src=\"Assets/fontawsome/phone-alt-dark.svg\" aria-hidden=\"true\" b-rkmg2389oj>");
            builder.CloseElement();
        }

        
        /// <summary>
        /// The page title, icon path and label are set before the login check, so they are in place
        /// even on the redirecting path.
        /// </summary>
        protected override async System.Threading.Tasks.Task OnInitializedAsync()
        {
            AppState.SetPageTitle(Translator["HomepageTitle"]);

            bool.TryParse(Configuration["Partner:HasMobileApp"], out var hasMobileApp);
            HasMobileApp = hasMobileApp;

            string huidigeKlant = Configuration["Partner:Name"];
           
            PartnerIcon = $"Assets/partners/{huidigeKlant}/Icon.png";

            ContactgegevensLabel = $"{Translator["ContactgegevensLabel"]} {huidigeKlant}";

            if (AppState.CurrentUser == null)
            {
                // forceLoad true makes the browser fully reload into the login page. The return
                // keeps the dossier fetch from running without a user.
                NavigationManager.NavigateTo("/login", true);
                return;
            }


            // This dereferences AppState.CurrentPatient without a null check, so a signed-in user
            // is expected to have a current patient. While it awaits, a render shows loading
            // texts.
            _dossierPatient = await DossierService.FetchDossier(AppState.CurrentPatient.Insz);

             _primaryContactPersons = _dossierPatient.DossierForMainDivision.Contactpersonen;

            // Sorting here puts the lowest Volgorde first for every later use.
            _departmentContacts = _dossierPatient.DossierForMainDivision.DepartementContacten.OrderBy(c => c.Volgorde).ToArray();


        }

        /// <summary>
        /// The render counter lives in AppState, so it counts renders across pages for the whole
        /// session. The app prompt is offered only during the first render once the browser is
        /// known, and only once per session after it has been accepted or ruled out.
        /// </summary>
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            // Only renders with the app setting on and the browser known are counted. For example,
            // the first render with Info null adds nothing; the render after detection makes
            // TimesRendered 1 and may prompt; any later render makes 2 or more and is skipped.
            if (HasMobileApp && Info != null)
            {
                AppState.TimesRendered++;
                if (!AppState.MobileAppBoodschapGetoond && AppState.TimesRendered <= 1)
                {
                    // Only Android, iPhone, iPad and iPad Pro get the dialog. Other browsers take
                    // the else branch.
                    if (Info?.IsAndroid == true || Info?.IsIPad == true || Info?.IsIPhone == true || Info?.IsIPadPro == true)
                    {
                        if (await _dialogService.Confirm(Translator["AppDownloaden"],
                           Translator["AppBeschikbaar"], new ConfirmOptions() { OkButtonText = Translator["JaLabel"], CancelButtonText = Translator["NeeLabel"] }) == true)
                        {
                            // Only a "yes" marks the message as shown. Declining leaves it
                            // unmarked, but the render count keeps it from being offered again.
                            AppState.MobileAppBoodschapGetoond = true;
                            await OpenApp();
                        }

                    }
                    else
                    {
                        // Non-mobile browsers are marked as handled at once, so they are never
                        // prompted this session.
                        AppState.MobileAppBoodschapGetoond = true;
                    }
                }

            }

        }

        /// <summary>
        /// It is set by the BrowserDetect callback and stays null until detection finishes, which
        /// holds back both the dashboard markup and the app prompt.
        /// </summary>
        public BrowserInfo Info { get; set; }

        /// <summary>
        /// It holds the translated label followed by the partner name and serves as the partner
        /// card heading, the slide-in title and the anchor tooltip.
        /// </summary>
        private string ContactgegevensLabel {get; set; }

        
        /// <summary>
        /// Android devices get the Android launcher. Every other device that reaches here, meaning
        /// iPhone, iPad or iPad Pro, gets the iOS one. Both are called by name under appInterop
        /// through JavaScript interop.
        /// </summary>
        private async Task OpenApp()
        {
            if (Info?.IsAndroid == true)
            {
                await JSRuntime.InvokeVoidAsync(identifier: "appInterop.launchAppOnAndroidDevice");
            }
            else
            {
                await JSRuntime.InvokeVoidAsync(identifier: "appInterop.launchAppOnIOSDevice");
            }

        }

    }
}
