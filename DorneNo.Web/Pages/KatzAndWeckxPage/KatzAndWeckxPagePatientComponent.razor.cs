/*
 * Renders a grey card with the profile's category and its period. Each end of the period is
 * formatted twice: once as visible text and once as the machine-readable datetime attribute of a
 * time element. Labels come from the injected localizer.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;
using DorneNo.Model;
using DorneNo.Web.wwwroot.Resources;
using System.Globalization;

namespace DorneNo.Web.Pages.KatzAndWeckxPage
{
    public class KatzAndWeckxPagePatientComponent : ComponentBase
    {
        [Parameter]
        public FullProfiel Profiel { get; set; }

        [Inject]
        IStringLocalizer<AppResources> translator { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Both display strings are formatted before any frame is opened; the invariant culture
            // keeps "/" literal and day and month zero-padded, whatever the user's culture.
            var beginDatum = Profiel.DatumBegin.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture);
            var eindDatum = Profiel.DatumEinde.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture);

            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "wgkcard greycard");
            builder.AddAttribute(2, "b-9ltgq9kpb6");

            builder.OpenElement(3, "span");
            builder.AddAttribute(4, "b-9ltgq9kpb6");
            builder.OpenElement(5, "strong");
            builder.AddAttribute(6, "b-9ltgq9kpb6");
            builder.AddContent(7, translator["ProfielLabel"].Value);
            builder.CloseElement();
            builder.AddContent(8, " ");
            builder.AddContent(9, Profiel?.ProfielCategorie);
            builder.CloseElement();

            builder.AddMarkupContent(10, "<br b-9ltgq9kpb6>\r\n    ");

            builder.OpenElement(11, "span");
            builder.AddAttribute(12, "class", "second-title");
            builder.AddAttribute(13, "b-9ltgq9kpb6");
            builder.OpenElement(14, "strong");
            builder.AddAttribute(15, "b-9ltgq9kpb6");
            builder.AddContent(16, translator["PeriodeLabel"].Value);
            builder.CloseElement();
            builder.AddContent(17, " ");

            builder.OpenElement(18, "time");
            // The datetime attribute uses the yyyy-MM-dd form that the HTML time element expects,
            // while the visible text is the dd/MM/yyyy string prepared above.
            builder.AddAttribute(19, "datetime", Profiel.DatumBegin.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture));
            builder.AddAttribute(20, "b-9ltgq9kpb6");
            builder.AddContent(21, beginDatum);
            builder.CloseElement();

            // A plain " - " text node separates the two time elements inside the same span.
            builder.AddContent(22, " - ");

            builder.OpenElement(23, "time");
            builder.AddAttribute(24, "datetime", Profiel.DatumEinde.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture));
            builder.AddAttribute(25, "b-9ltgq9kpb6");
            builder.AddContent(26, eindDatum);
            builder.CloseElement();

            // The first CloseElement ends the period span and the second ends the card div.
            builder.CloseElement();
            builder.CloseElement();
        }
    }
}
