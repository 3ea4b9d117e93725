/*
 * Builds the side navigation menu by hand in BuildRenderTree from three sources: the injected
 * AppState (current user, patient, admin user), the menu items held by Routing, and the host
 * configuration (partner name, feedback flag, help and disclaimer URLs). OnInitialized reads the
 * configuration once and subscribes to the change events of Routing and AppState, and Dispose
 * removes those same handlers, so every change there triggers a re-render. The
 * ExtraMenuItemsRequested event from AppState is forwarded to Routing as sub-menu items. Clicking
 * the toggle button or any part of the list flips the collapsed state, and the logout link ends
 * the session through the OIDC client when one is present.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using IdentityModel.OidcClient;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.WebAssembly.Hosting;
using Microsoft.Extensions.Localization;
using DorneNo.Model;
using DorneNo.Web.Common;
using DorneNo.Web.wwwroot.Resources;
using System.Linq;
#pragma warning disable CS8618

namespace DorneNo.Web.Shared
{
    public class NavMenu : ComponentBase, IDisposable
    {
        [Inject]
        private Blazored.Toast.Services.IToastService _toastService { get; set; }
        [Inject]
        private NavigationManager _navigationManager { get; set; }
        [Inject]
        private WebAssemblyHostConfiguration _configuration { get; set; }
        [Inject]
        private Routing _routing { get; set; }
        [Inject]
        private AppState _appState { get; set; }
        [Inject]
        private IStringLocalizer<AppResources> _translator { get; set; }
        /// <summary>
        /// Starts collapsed; ToggleNavMenu flips it and the next render picks it up through
        /// NavMenuCssClass.
        /// </summary>
        private bool _collapseNavMenu = true;

        /// <summary>
        /// Set once in OnInitialized from configuration and checked before the feedback link is
        /// rendered.
        /// </summary>
        private bool HasFeedbackPageEnabled { get; set; }

        /// <summary>
        /// Maps a role key to its display name (Item1) and its icon path (Item2). The nurse keys
        /// share one name and icon, ADMIN has an empty icon path, and a role missing from the map
        /// gets no name and no icon.
        /// </summary>
        private readonly Dictionary<string, Tuple<string, string>> _existingRoles = new()
        {
            {"DOCTOR", new Tuple<string, string>(AppResources.RolDoctor, "/Assets/doctor.svg")},
            {"EHEALTH_MANDATOR", new Tuple<string, string>(AppResources.RolEhealthMandataris, "/Assets/vertrouwenspersoon.svg")},
            {"PHARMACIST", new Tuple<string, string>(AppResources.RolExterneApotheker, "/Assets/apotheker.svg")},
            {"SOCIALWORKER", new Tuple<string, string>(AppResources.RolMaatschapelijkWerker, "/Assets/sociaalwerker.svg")},
            {"PARENT", new Tuple<string, string>(AppResources.RolOuder, "/Assets/vertrouwenspersoon.svg")},
            {"PATIENT", new Tuple<string, string>(AppResources.RolPatient, "/Assets/patient.svg")},
            {"EXT_NURSE", new Tuple<string, string>(AppResources.RolVerpleegkundige, "/Assets/verpleegkundige.svg")},
            {"LORVIREX_NURSE", new Tuple<string, string>(AppResources.RolVerpleegkundige, "/Assets/verpleegkundige.svg")},
            {"TRUSTEDPERSON", new Tuple<string, string>(AppResources.RolVertrouwensPersoon, "/Assets/vertrouwenspersoon.svg")},
            {"CARE_TEAM", new Tuple<string, string>(AppResources.RolZorgteam, "/Assets/zorgteam.svg")},
            {"ADMIN", new Tuple<string, string>(AppResources.RolAdmin, "")}
        };

        /// <summary>
        /// Yields null when expanded, so the list class becomes "flex-column " with only a trailing
        /// space; when collapsed it becomes "flex-column collapse".
        /// </summary>
        private string NavMenuCssClass => _collapseNavMenu ? "collapse" : null;
        private string PartnerLogo { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // The null check comes first so the Role and AccessChannel reads are skipped by
            // short-circuit when no user is logged in.
            var isWebDoctor = _appState.CurrentUser != null &&
                              _appState.CurrentUser.Role == "DOCTOR" &&
                              _appState.CurrentUser.AccessChannel == "WEB";

            // Sequence numbers are fixed per source position so Blazor's diff can match frames
            // between renders; each branch and helper call below uses its own number.
            builder.OpenElement(0, "nav");

            builder.OpenElement(1, "button");
            builder.AddAttribute(2, "class", "navbar-toggler text-secondary align-with-image");
            builder.AddAttribute(3, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ToggleNavMenu));
            builder.AddAttribute(4, "aria-hidden", "true");
            builder.AddMarkupContent(5, "<img class=\"icon\" src=\"Assets/fontawsome/bars.svg\" alt=\"Open/close menu\">");
            builder.CloseElement();

            // Picks the logo's link target: a web doctor goes to the patient list, otherwise the
            // dashboard if Routing offers it, otherwise the logo is a plain image. Each call gets
            // its own sequence (6, 7 or 8), so a change of branch is diffed as a different region.
            if (isWebDoctor)
            {
                RenderPartnerLogo(builder, 6, "selectpatient");
            }
            else if (_routing.MenuItems != null && _routing.MenuItems.Any(m => m.Id == "dashboard"))
            {
                RenderPartnerLogo(builder, 7, "dashboard");
            }
            else
            {
                RenderPartnerLogo(builder, 8, null);
            }

            builder.OpenElement(10, "ul");
            builder.AddAttribute(11, "class", "flex-column " + NavMenuCssClass);
            // The click handler on the whole list collapses the menu again after any item is
            // chosen.
            builder.AddAttribute(12, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ToggleNavMenu));

            // The back link appears only for a web doctor who has a patient selected. Its click
            // handler clears the current patient while the href moves to the patient list.
            if (isWebDoctor && _appState.CurrentPatient != null)
            {
                var backLabel = _translator["TerugLijstPatienten"].Value;
                builder.OpenElement(13, "li");
                builder.AddAttribute(14, "class", "goback");
                builder.OpenElement(15, "a");
                builder.AddAttribute(16, "href", "selectpatient");
                builder.AddAttribute(17, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ResetCurrentPatient));
                builder.AddAttribute(18, "aria-label", backLabel);
                builder.AddContent(19, backLabel);
                builder.CloseElement();
                builder.CloseElement();
            }

            if (_routing.MenuItems != null)
            {
                // The feedback item is left out here because it is rendered separately further
                // down, after the user block and only under its own conditions.
                foreach (var item in _routing.MenuItems.Where(m => m.Id != "probleem_melden"))
                {
                    // When neither a patient nor an admin user is set, every item is skipped, so
                    // the list shows no Routing entries at all.
                    if (_appState.CurrentPatient == null && _appState.CurrentAdminUser == null)
                    {
                        continue;
                    }

                    if (item.IsEnabled)
                    {
                        builder.OpenElement(20, "li");
                        builder.AddAttribute(21, "class", item.IsSubMenu ? "submenuitem" : "");
                        RenderMenuLink(builder, 22, item);
                        builder.CloseElement();
                    }
                    else
                    {
                        // A disabled item is shown muted as an anchor without an href, so it is
                        // visible but cannot be followed.
                        builder.OpenElement(23, "li");
                        builder.OpenElement(24, "a");
                        builder.AddAttribute(25, "title", item.Title);
                        builder.AddAttribute(26, "class", "disabled text-muted");
                        builder.AddContent(27, item.Title);
                        builder.CloseElement();
                        builder.CloseElement();
                    }
                }
            }

            if (_appState.CurrentUser != null)
            {
                builder.OpenElement(30, "li");
                builder.AddAttribute(31, "class", "separator logged-in-user");
                if (_appState.CurrentUser.Role != null)
                {
                    // Role is non-null here, so TryGetValue cannot throw. An unknown role leaves
                    // roleInfo null, and the img then gets a null src.
                    _existingRoles.TryGetValue(_appState.CurrentUser.Role, out var roleInfo);
                    builder.OpenElement(32, "img");
                    builder.AddAttribute(33, "src", roleInfo?.Item2);
                    builder.AddAttribute(34, "alt");
                    builder.CloseElement();
                }

                builder.OpenElement(35, "div");
                builder.OpenElement(36, "p");
                builder.AddAttribute(37, "class", "username");
                builder.AddContent(38, _appState.CurrentUser.FullName);
                builder.CloseElement();

                builder.OpenElement(39, "p");
                builder.AddContent(40, GetRoleName(_appState.CurrentUser.Role));
                // Appends a parenthesised link to selectrole after the role name, only when
                // CanSwitchRoles allows it.
                if (CanSwitchRoles())
                {
                    builder.AddContent(41, " (");
                    builder.OpenComponent<NavLink>(42);
                    builder.AddAttribute(43, "class", "switch-role");
                    builder.AddAttribute(44, "href", "selectrole");
                    builder.AddAttribute(45, "ChildContent", (RenderFragment)(content => content.AddContent(0, _translator["WijzigRolLabel"].Value)));
                    builder.CloseComponent();
                    builder.AddContent(46, ")");
                }
                builder.CloseElement();

                // Closes the div, then the logged-in-user li.
                builder.CloseElement();
                builder.CloseElement();
            }

            // The feedback link needs three things: no admin user, the configuration flag set, and
            // a selected patient.
            if (_appState.CurrentAdminUser == null && HasFeedbackPageEnabled && _appState.CurrentPatient != null)
            {
                // The Id match here is case-insensitive through ToLower. A missing item, or null
                // MenuItems, leaves feedbackItem null and the check below false.
                var feedbackItem = _routing.MenuItems?.FirstOrDefault(m => m.Id.ToLower() == "probleem_melden");
                if (feedbackItem?.IsEnabled ?? false)
                {
                    builder.OpenElement(50, "li");
                    RenderMenuLink(builder, 51, feedbackItem);
                    builder.CloseElement();
                }
            }

            // URLs come from configuration, and a missing key gives a null href. Both links open
            // in a new tab.
            RenderExternalLink(builder, 52, _configuration["HelpUrl"], _translator["HelpMenuItem"].Value);
            RenderExternalLink(builder, 53, _configuration["DisclaimerUrl"], _translator["DisclaimerMenuItem"].Value);

            var logoutLabel = _translator["LogoutLabel"].Value;
            builder.OpenElement(54, "li");
            builder.OpenElement(55, "a");
            // The logout anchor has no href, so only the LogOut handler runs on click.
            builder.AddAttribute(56, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, LogOut));
            builder.AddAttribute(57, "class", "logout");
            builder.AddAttribute(58, "aria-label", logoutLabel);
            builder.AddContent(59, logoutLabel);
            builder.CloseElement();
            builder.CloseElement();

            // Closes the ul, then the nav.
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// OpenRegion gives the helper its own sequence space, so its inner numbers 0 to 6 do not
        /// clash with the caller's. With a null href no anchor is opened or closed, leaving just
        /// the img.
        /// </summary>
        private void RenderPartnerLogo(RenderTreeBuilder builder, int sequence, string? href)
        {
            builder.OpenRegion(sequence);
            if (href != null)
            {
                builder.OpenElement(0, "a");
                builder.AddAttribute(1, "href", href);
            }
            builder.OpenElement(2, "img");
            builder.AddAttribute(3, "src", PartnerLogo);
            builder.AddAttribute(4, "alt", "Partner Logo");
            builder.AddAttribute(5, "class", "logowgk navbar-brand");
            builder.AddAttribute(6, "aria-hidden", "true");
            builder.CloseElement();
            if (href != null)
            {
                builder.CloseElement();
            }
            builder.CloseRegion();
        }

        /// <summary>
        /// Uses the item Id as a relative href. NavLink marks the link active when it matches the
        /// current URL, and the ChildContent lambda supplies the visible title.
        /// </summary>
        private static void RenderMenuLink(RenderTreeBuilder builder, int sequence, HomeMenuItem item)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<NavLink>(0);
            builder.AddAttribute(1, "title", item.Title);
            builder.AddAttribute(2, "href", item.Id);
            builder.AddAttribute(3, "ChildContent", (RenderFragment)(content => content.AddContent(0, item.Title)));
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// Renders a list item whose anchor opens url in a new tab, with label used as both the
        /// text and the aria-label.
        /// </summary>
        private static void RenderExternalLink(RenderTreeBuilder builder, int sequence, string url, string label)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "li");
            builder.OpenElement(1, "a");
            builder.AddAttribute(2, "href", url);
            builder.AddAttribute(3, "target", "_blank");
            builder.AddAttribute(4, "aria-label", label);
            builder.AddContent(5, label);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// Returns null for a null or unknown role. The &lt;wbr/&gt; tags are removed because AddContent encodes
        /// text and would otherwise show them literally.
        /// </summary>
        private string? GetRoleName(string role)
        {
            // Dictionary TryGetValue throws on a null key, so null is swapped for an empty string,
            // which is not a key in the map.
            _existingRoles.TryGetValue(role ?? "", out var roleInfo);
            return roleInfo?.Item1?.Replace("<wbr/>", "");
        }

        protected override void OnInitialized()
        {
            var partner = _configuration["Partner:Name"];
            // bool.Parse throws when the setting is missing or is not "true" or "false", so
            // initialisation fails without it.
            HasFeedbackPageEnabled = bool.Parse(_configuration["Partner:HasFeedbackPageEnabled"]);
            // A partner name of "abc" gives "/Assets/partners/abc/Logo.svg". A missing name leaves
            // an empty folder segment.
            PartnerLogo = "/Assets/partners/" + partner + "/Logo.svg";
            // Each handler added here must be removed in Dispose, or the long-lived services keep
            // this component alive and keep calling StateHasChanged on it.
            _appState.ExtraMenuItemsRequested += AppStateOnExtraMenuItemsRequested;
            _routing.OnChange += StateHasChanged;
            _appState.OnChange += StateHasChanged;
        }

        /// <summary>
        /// Puts the requested items under e.ParentId in Routing. A re-render follows only if
        /// Routing raises OnChange.
        /// </summary>
        private void AppStateOnExtraMenuItemsRequested(object? sender, AddMenuItemsEventArgs e)
        {
            _routing.AddSubmenuItems(e.MenuItems, e.ParentId);
        }

        public void Dispose()
        {
            _appState.ExtraMenuItemsRequested -= AppStateOnExtraMenuItemsRequested;
            _routing.OnChange -= StateHasChanged;
            _appState.OnChange -= StateHasChanged;
        }

        private void ToggleNavMenu()
        {
            _collapseNavMenu = !_collapseNavMenu;
        }

        /// <summary>
        /// Without an OIDC client, a local logout clears the menu and navigates to login without a
        /// forced reload. With a client, the menu is cleared only on success, and an error is shown
        /// as a toast instead.
        /// </summary>
        private async Task LogOut()
        {

            if (_appState.Client == null)
            {
                _appState.LogoutDummy();
                _routing.MenuItems?.Clear();
                _navigationManager.NavigateTo("login", false, false);
            }
            else
            {
                var logoutResponse = await _appState.Client.LogoutAsync(new LogoutRequest());
                if (!logoutResponse.IsError)
                {
                    _routing.MenuItems!.Clear();
                }
                else
                {
                    _toastService.ShowError(logoutResponse.ErrorDescription);
                }
            }
        }

        private void ResetCurrentPatient()
        {
            _appState.ResetPatient();
        }

        /// <summary>
        /// Public so code holding a reference to this component can ask it to re-render.
        /// </summary>
        public void ChangeStateNotification()
        {
            StateHasChanged();
        }

        /// <summary>
        /// Examples: PossibleRoles ["DOCTOR"] with role DOCTOR gives false; ["DOCTOR","PATIENT"]
        /// with role DOCTOR gives true; ["PATIENT"] with role DOCTOR gives false through Contains.
        /// EHEALTH_MANDATOR and PARENT always give false, and null PossibleRoles or no user gives
        /// false.
        /// </summary>
        public bool CanSwitchRoles()
        {
            if (_appState.CurrentUser?.PossibleRoles != null)
            {

                if (_appState.CurrentUser.Role == "EHEALTH_MANDATOR" ||
                    _appState.CurrentUser.Role == "PARENT")
                {
                    return false;
                }

                if (_appState.CurrentUser.PossibleRoles.Length == 1 &&
                    _appState.CurrentUser.PossibleRoles.First() == _appState.CurrentUser.Role)
                {
                    return false;
                }

                return _appState.CurrentUser.PossibleRoles.Contains(_appState.CurrentUser.Role);
            }

            return false;
        }
    }
}
