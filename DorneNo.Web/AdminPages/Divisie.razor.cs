using Blazored.Toast.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.WebAssembly.Hosting;
using Microsoft.Extensions.Localization;
using DorneNo.Model;
using DorneNo.Model.Security;
using DorneNo.Services;
using DorneNo.Web.Common;
using DorneNo.Web.wwwroot.Resources;
using System.Diagnostics.CodeAnalysis;

namespace DorneNo.Web.AdminPages
{
    [Route("/BEHEER/DIVISIE")]
    public class DivisiePage : ComponentBase
    {
        /// <summary>
        /// Scope attribute added to every element so the component-scoped CSS selectors match them.
        /// </summary>
        private const string CssScope = "b-vxhfiw8ydl";

        [Inject] private ITokenStore _tokenStore { get; set; }
        [Inject] private WebAssemblyHostConfiguration _configuration { get; set; }
        [Inject] private IToastService toastService { get; set; }
        [Inject] private IStringLocalizer<AppResources> translator { get; set; }
        [Inject] private Routing Routing { get; set; }
        [Inject] private AppState AppState { get; set; }
        [Inject] private NavigationManager NavigationManager { get; set; }
        [Inject] private IUserService UserService { get; set; }
        public bool IsBusy { get; set; } = true;
        private string PartnerIcon { get; set; }
        List<AccessRights> AccessRights { get; set; } = new List<AccessRights>();

        /// <summary>
        /// Toont de lijst van divisies waarvoor de gebruiker toegangsrechten heeft, zodat er een gekozen kan worden.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Nothing renders while the list is empty, which covers loading, a single division
            // selected automatically, and no rights at all.
            if (!AccessRights.Any())
            {
                return;
            }

            builder.OpenElement(0, "section");
            builder.AddAttribute(1, "class", "division-container wgkcard");
            builder.AddAttribute(2, CssScope);

            builder.OpenElement(3, "header");
            builder.AddAttribute(4, CssScope);
            builder.OpenElement(5, "h4");
            builder.AddAttribute(6, CssScope);
            builder.AddContent(7, translator["KiesUwDivisieLabel"].Value);
            builder.CloseElement();
            builder.OpenElement(9, "p");
            builder.AddAttribute(10, CssScope);
            builder.AddContent(11, translator["MeerdereDivisiesGevondenLabel"].Value);
            builder.AddMarkupContent(12, "<br " + CssScope + ">");
            builder.OpenElement(13, "strong");
            builder.AddAttribute(14, CssScope);
            builder.AddContent(15, translator["GelieveEenTeKiezenLabel"].Value);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(17, "ul");
            builder.AddAttribute(18, CssScope);
            foreach (var accessRight in AccessRights)
            {
                // An unknown division shows its name.
                var divisionFullName = GetDivisionFullName(accessRight.Division);

                builder.OpenElement(19, "li");
                // The lambda captures the loop variable; foreach gives each iteration its own
                // copy, so each item selects its own division.
                builder.AddAttribute(20, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SelectDivision(accessRight)));
                builder.AddAttribute(21, CssScope);
                builder.OpenElement(22, "img");
                builder.AddAttribute(23, "src", PartnerIcon);
                builder.AddAttribute(24, "alt", divisionFullName);
                builder.AddAttribute(25, CssScope);
                builder.CloseElement();
                builder.OpenElement(27, "p");
                builder.AddAttribute(28, CssScope);
                builder.AddContent(29, divisionFullName);
                builder.CloseElement();
                builder.CloseElement();
            }
            builder.CloseElement();

            builder.OpenElement(34, "p");
            builder.AddAttribute(35, CssScope);
            builder.AddContent(36, translator["DivisieWisselenLabel"].Value);
            builder.CloseElement();

            builder.CloseElement();
        }

        private string GetDivisionFullName(string divisionName)
        {
            return AppState.Divisions?.FirstOrDefault(x => x.Name == divisionName)?.FullName ?? divisionName;
        }

        /// <summary>
        /// Haalt de juiste icoon voor de partner op uit het configuratiebestand van het project.
        /// Haalt op basis van de toegangsrechten de juiste divisie op en voegt deze toe aan de toegankelijke divisies voor de ingelogde gebruiker.
        /// Indien de gebruiker slecht toegangsrechten voor 1 divisie heeft, dan wordt het menu automatisch geladen voor deze divisie.
        /// Indien de gebruiker geen toegangsrechten heeft, dan wordt de gebruiker naar de inlogpagina gestuurd.
        /// </summary>
        /// <returns></returns>
        protected override async Task OnInitializedAsync()
        {
            // The icon path is built from the configured partner name and is the same for every
            // division.
            var cluster = _configuration["Partner:Name"];
            this.PartnerIcon = $"Assets/partners/{cluster}/Icon.png";

            //Als er geen admin aangemeld is, doorverwijzen naar de login page
            if (AppState.CurrentAdminUser == null)
            {
                NavigationManager.NavigateTo("/login?role=admin", true);
                return;
            }

            // Haalt AdminUser opnieuw op (om op refresh pagina juiste divisies te tonen)
            AppState.SetCurrentAdminUser(await UserService.FetchAdminUserObject());
            // With more than one right the user chooses; with exactly one it is selected at once;
            // with none the user goes back to login.
            if (AppState.CurrentAdminUser.AccessRights.Count > 1)
            {
                this.AccessRights = AppState.CurrentAdminUser.AccessRights;
            }
            else if (AppState.CurrentAdminUser.AccessRights.Any())
            {
                //Als er maar 1 access right (divisie) gevonden wordt, doorverwijzen naar het juiste menu
                await SelectDivision(AppState.CurrentAdminUser.AccessRights.First());
            }
            else
            {
                // Without any access rights the admin cannot work in a division, so the page
                // forces a new login.
                NavigationManager.NavigateTo("/login?role=admin", true);
            }
        }

        /// <summary>
        /// Methode om op basis van de geselecteerde divisie door te verwijzen naar het juiste menu
        /// </summary>
        /// <param name="accessRight"></param>
        private async Task SelectDivision(AccessRights accessRight)
        {
                try
                {
                    IsBusy = true;
                    // An unknown division is refused before the tokens are switched.
                    var division = AppState.Divisions.FirstOrDefault(x => x.Name == accessRight.Division)
                        ?? throw new ServiceException(accessRight.Division);
                    var tokenResult = await UserService.SwitchDivision(accessRight.Division);
                    // The old values are read first because UpdateAsync takes the previous value
                    // next to the new one.
                    var oldAccessToken = await _tokenStore.GetAsync("access_token");
                    var oldRefreshToken = await _tokenStore.GetAsync("refresh_token");
                    var oldExpiresAt = await _tokenStore.GetAsync("expires_in");
                    await _tokenStore.UpdateAsync("access_token", tokenResult.AccessToken, oldAccessToken);
                    await _tokenStore.UpdateAsync("refresh_token", tokenResult.RefreshToken, oldRefreshToken);
                    // The lifetime in seconds is stored as an absolute UTC time in round-trip "o"
                    // format; for example, 3600 at 10:00Z is stored as 11:00Z.
                    await _tokenStore.UpdateAsync("expires_in", DateTime.UtcNow.AddSeconds(tokenResult.ExpiresIn).ToString("o"), oldExpiresAt);

                    AppState.SetCurrentDivision(division);
                    AppState.SetPageTitle(translator["IngelogdBijLabel"] + AppState.CurrentDivision.Name);
                    NavigationManager.NavigateTo(Routing.CreateAdminMenu(division.Name), false, false);
                }
                catch (ServiceException)
            {
                toastService.ShowError(translator["ErGingIetsMisLabel"]);
            }
            finally
            {
                // Runs on both success and failure, so the busy flag never stays set.
                IsBusy = false;
            }
        }
    }
}
