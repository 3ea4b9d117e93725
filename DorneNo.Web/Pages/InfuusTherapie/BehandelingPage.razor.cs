using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;
using DorneNo.Model;
using DorneNo.Repositories;
using DorneNo.Web.Common;
using DorneNo.Web.wwwroot.Resources;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace DorneNo.Web.Pages.InfuusTherapie
{
    public class BehandelingPage : ComponentBase
    {

        [Parameter]
        public List<FullZorgInstructie> FullZorgInstructies { get; set; }

        [Parameter]
        public List<FullObservatie> FullObservaties { get; set; }

        [Parameter]
        public List<VoedingsInfo> VoedingsInfos { get; set; }

        [Parameter]
        public List<HydratatieToestand> HydratatieToestanden { get; set; }

        [Parameter]
        public List<Allergie> RelevantAllergies { get; set; }

        [Inject]
        IStringLocalizer<AppResources> translator { get; set; }

        [Inject]
        AppState AppState { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            __builder.OpenElement(0, "section");
            __builder.AddAttribute(1, "class", "behandeling");
            __builder.AddAttribute(2, "b-htwm1rcu4o");

            // allergies
            __builder.OpenElement(3, "section");
            __builder.AddAttribute(4, "b-htwm1rcu4o");
            __builder.OpenElement(5, "header");
            __builder.AddAttribute(6, "b-htwm1rcu4o");
            __builder.OpenElement(7, "h4");
            __builder.AddAttribute(8, "b-htwm1rcu4o");
            __builder.AddContent(9, translator["InfoAllergienLabel"].Value);
            __builder.CloseElement();
            __builder.CloseElement();
            if (RelevantAllergies != null && RelevantAllergies.Count > 0)
            {
                __builder.OpenElement(10, "ul");
                __builder.AddAttribute(11, "b-htwm1rcu4o");
                foreach (var allergie in RelevantAllergies)
                {
                    __builder.OpenElement(12, "li");
                    __builder.AddAttribute(13, "b-htwm1rcu4o");
                    __builder.OpenElement(14, "strong");
                    __builder.AddAttribute(15, "b-htwm1rcu4o");
                    __builder.AddContent(16, allergie.Titel);
                    __builder.CloseElement();
                    __builder.AddMarkupContent(17, "<br b-htwm1rcu4o>\r\n                        ");
                    __builder.OpenElement(18, "span");
                    __builder.AddAttribute(19, "b-htwm1rcu4o");
                    __builder.AddMarkupContent(20, "&#x2587 ");
                    __builder.AddContent(21, allergie.Info);
                    __builder.CloseElement();
                    __builder.AddMarkupContent(22, "<br b-htwm1rcu4o>\r\n                        ");
                    __builder.OpenElement(23, "span");
                    __builder.AddAttribute(24, "b-htwm1rcu4o");
                    __builder.AddMarkupContent(25, "&#x2587 ");
                    __builder.AddContent(26, allergie.Bron);
                    __builder.CloseElement();
                    __builder.CloseElement();
                }
                __builder.CloseElement();
            }
            else
            {
                __builder.AddContent(27, translator["GeenAllergieIntolerantieLabel"].Value);
            }
            __builder.CloseElement();

            __builder.AddMarkupContent(28, "\r\n    \r\n    ");

            // nutrition
            __builder.OpenElement(29, "section");
            __builder.AddAttribute(30, "b-htwm1rcu4o");
            __builder.OpenElement(31, "header");
            __builder.AddAttribute(32, "b-htwm1rcu4o");
            __builder.OpenElement(33, "h4");
            __builder.AddAttribute(34, "b-htwm1rcu4o");
            __builder.AddContent(35, translator["VoedingsInfoLabel"].Value);
            __builder.CloseElement();
            __builder.CloseElement();
            if (VoedingsInfos != null && VoedingsInfos.Count > 0)
            {
                __builder.OpenElement(36, "ul");
                __builder.AddAttribute(37, "b-htwm1rcu4o");
                foreach (var voedingsInfo in VoedingsInfos)
                {
                    __builder.OpenElement(38, "li");
                    __builder.AddAttribute(39, "b-htwm1rcu4o");
                    __builder.AddContent(40, voedingsInfo.Beschrijving);
                    __builder.CloseElement();
                }
                __builder.CloseElement();
            }
            else
            {
                __builder.AddContent(41, translator["GeenVoedingsinfoLabel"].Value);
            }
            __builder.CloseElement();

            __builder.AddMarkupContent(42, "\r\n\r\n    \r\n    ");

            // hydration
            __builder.OpenElement(43, "section");
            __builder.AddAttribute(44, "b-htwm1rcu4o");
            __builder.OpenElement(45, "header");
            __builder.AddAttribute(46, "b-htwm1rcu4o");
            __builder.OpenElement(47, "h4");
            __builder.AddAttribute(48, "b-htwm1rcu4o");
            __builder.AddContent(49, translator["HydratatietoestandLabel"].Value);
            __builder.CloseElement();
            __builder.CloseElement();
            if (HydratatieToestanden != null && HydratatieToestanden.Count > 0)
            {
                __builder.OpenElement(50, "ul");
                __builder.AddAttribute(51, "b-htwm1rcu4o");
                foreach (var hydratatieToestand in HydratatieToestanden)
                {
                    __builder.OpenElement(52, "li");
                    __builder.AddAttribute(53, "b-htwm1rcu4o");
                    __builder.AddContent(54, hydratatieToestand.Beschrijving);
                    __builder.CloseElement();
                }
                __builder.CloseElement();
            }
            else
            {
                __builder.AddContent(55, translator["GeenHydratatietoestandLabel"].Value);
            }
            __builder.CloseElement();

            // observations, newest first
            if (FullObservaties != null && FullObservaties.Any())
            {
                __builder.OpenElement(56, "section");
                __builder.AddAttribute(57, "b-htwm1rcu4o");
                __builder.OpenElement(58, "header");
                __builder.AddAttribute(59, "b-htwm1rcu4o");
                __builder.OpenElement(60, "h4");
                __builder.AddAttribute(61, "b-htwm1rcu4o");
                __builder.AddContent(62, translator["ObservatiesLabel"].Value);
                __builder.CloseElement();
                __builder.CloseElement();
                __builder.AddMarkupContent(63, "\r\n            ");
                __builder.OpenElement(64, "ul");
                __builder.AddAttribute(65, "b-htwm1rcu4o");
                foreach (var observatie in FullObservaties.OrderByDescending(c => c.ParsedDate))
                {
                    __builder.OpenElement(66, "li");
                    __builder.AddAttribute(67, "b-htwm1rcu4o");
                    __builder.AddContent(68, observatie.Datum);
                    __builder.CloseElement();
                    __builder.AddMarkupContent(69, "\r\n                    ");
                    __builder.OpenElement(70, "p");
                    __builder.AddAttribute(71, "b-htwm1rcu4o");
                    __builder.AddContent(72, observatie.Omschrijving);
                    if (!string.IsNullOrWhiteSpace(observatie.Omschrijving2))
                    {
                        __builder.AddMarkupContent(73, "<br b-htwm1rcu4o>");
                        __builder.AddContent(74, observatie.Omschrijving2);
                    }
                    __builder.CloseElement();
                }
                __builder.CloseElement();
                __builder.CloseElement();
            }

            // care instructions timeline
            if (FullZorgInstructies != null && FullZorgInstructies.Any())
            {
                __builder.OpenComponent<Shared.Timeline.Timeline>(75);
                __builder.AddAttribute(76, "ChildContent", (RenderFragment)(__builder2 =>
                {
                    foreach (var zorgInstructie in FullZorgInstructies)
                    {
                        __builder2.OpenComponent<Shared.Timeline.TimelineItem>(77);
                        __builder2.AddAttribute(78, "Jaar", zorgInstructie.DatumBegin.ToString("yyyy", CultureInfo.InvariantCulture));
                        __builder2.AddAttribute(79, "Datum", zorgInstructie.DatumBegin.ToString("dd/MM", CultureInfo.InvariantCulture));
                        __builder2.AddAttribute(80, "Header", (RenderFragment)(__builder3 =>
                        {
                            __builder3.AddContent(81, translator["BehandelplanDetailsLabel"].Value);
                        }));
                        __builder2.AddAttribute(82, "ChildContent", (RenderFragment)(__builder3 =>
                        {
                            __builder3.OpenElement(83, "p");
                            __builder3.AddAttribute(84, "b-htwm1rcu4o");
                            __builder3.AddContent(85, zorgInstructie.Beschrijving);
                            __builder3.CloseElement();
                        }));
                        __builder2.CloseComponent();
                    }
                }));
                __builder.CloseComponent();
            }

            __builder.CloseElement();
        }
    }
}
