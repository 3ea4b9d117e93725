/*
 * Renders the page header: a screen-reader-only h1, the current page title from AppState and, when
 * a patient is selected, that patient's name, birth date and status labels. OnInitialized
 * subscribes StateHasChanged to AppState.OnChange and Dispose removes it, so the header re-renders
 * whenever AppState reports a change.
 */
using System;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;
using DorneNo.Web.Common;
using DorneNo.Web.wwwroot.Resources;
using System.Globalization;
#pragma warning disable CS8618

namespace DorneNo.Web.Shared
{
    public class PageHeader : ComponentBase, IDisposable
    {
        [Inject]
        private IStringLocalizer<AppResources> translator { get; set; }
        [Inject]
        private AppState AppState { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "top-row px-4 py-2");
            builder.OpenElement(2, "header");
            builder.AddMarkupContent(3, "<h1 class=\"screen-reader-only\">Mijn LORVIREX</h1>");

            builder.OpenElement(4, "h2");
            builder.AddAttribute(5, "class", "text-secondary title");
            builder.OpenElement(6, "span");
            builder.AddContent(7, AppState.CurrentPageTitle);
            builder.CloseElement();
            builder.CloseElement();

            // Read once into a local so every patient field in this render comes from the same
            // object.
            var patient = AppState.CurrentPatient;
            if (patient != null)
            {
                builder.OpenElement(8, "div");
                builder.AddAttribute(9, "class", "patient-info text-dark ml-2 my-0");

                builder.OpenElement(10, "p");
                builder.AddAttribute(11, "class", "patient-full-name");
                builder.AddContent(12, patient.FullName);
                builder.CloseElement();

                builder.OpenElement(13, "p");
                builder.AddAttribute(14, "class", "patient-birthday");
                // The datetime attribute uses the current culture's short date format, while the
                // visible text below uses a fixed pattern. With the invariant culture, 3 March
                // 1980 shows as "03/03/1980", and the "/" stays a literal slash whatever the
                // user's culture.
                builder.AddAttribute(15, "datetime", patient.Geboortedatum.ToString("d"));
                builder.AddContent(16, patient.Geboortedatum.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture));
                builder.CloseElement();

                builder.OpenElement(17, "div");
                builder.AddAttribute(18, "class", "patient-labels");
                // DateTime.MinValue counts as "not set", and only users in the DOCTOR role see
                // this label.
                if (patient.PalliatiefSinds != DateTime.MinValue && AppState.CurrentUser.Role == "DOCTOR")
                {
                    builder.OpenElement(19, "span");
                    builder.AddAttribute(20, "class", "palliatief");
                    builder.AddContent(21, translator["PalliatiefLabel"].Value);
                    builder.CloseElement();
                }
                // Shown to every user when the flag is set, independent of the palliative label.
                if (patient.UitZorg)
                {
                    builder.OpenElement(22, "span");
                    builder.AddAttribute(23, "class", "uitzorg");
                    builder.AddContent(24, translator["UitZorgLabel"].Value);
                    builder.CloseElement();
                }
                builder.CloseElement();

                builder.CloseElement();
            }

            builder.CloseElement();
            builder.CloseElement();
        }

        protected override void OnInitialized()
        {
            AppState.OnChange += StateHasChanged;
        }

        public void Dispose()
        {
            AppState.OnChange -= StateHasChanged;
        }
    }
}
