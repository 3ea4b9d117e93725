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

        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            var beginDatum = Profiel.DatumBegin.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture);
            var eindDatum = Profiel.DatumEinde.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture);

            __builder.OpenElement(0, "div");
            __builder.AddAttribute(1, "class", "wgkcard greycard");
            __builder.AddAttribute(2, "b-9ltgq9kpb6");

            __builder.OpenElement(3, "span");
            __builder.AddAttribute(4, "b-9ltgq9kpb6");
            __builder.OpenElement(5, "strong");
            __builder.AddAttribute(6, "b-9ltgq9kpb6");
            __builder.AddContent(7, translator["ProfielLabel"].Value);
            __builder.CloseElement();
            __builder.AddContent(8, " ");
            __builder.AddContent(9, Profiel?.ProfielCategorie);
            __builder.CloseElement();

            __builder.AddMarkupContent(10, "<br b-9ltgq9kpb6>\r\n    ");

            __builder.OpenElement(11, "span");
            __builder.AddAttribute(12, "class", "second-title");
            __builder.AddAttribute(13, "b-9ltgq9kpb6");
            __builder.OpenElement(14, "strong");
            __builder.AddAttribute(15, "b-9ltgq9kpb6");
            __builder.AddContent(16, translator["PeriodeLabel"].Value);
            __builder.CloseElement();
            __builder.AddContent(17, " ");

            __builder.OpenElement(18, "time");
            __builder.AddAttribute(19, "datetime", Profiel.DatumBegin.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture));
            __builder.AddAttribute(20, "b-9ltgq9kpb6");
            __builder.AddContent(21, beginDatum);
            __builder.CloseElement();

            __builder.AddContent(22, " - ");

            __builder.OpenElement(23, "time");
            __builder.AddAttribute(24, "datetime", Profiel.DatumEinde.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture));
            __builder.AddAttribute(25, "b-9ltgq9kpb6");
            __builder.AddContent(26, eindDatum);
            __builder.CloseElement();

            __builder.CloseElement();
            __builder.CloseElement();
        }
    }
}
