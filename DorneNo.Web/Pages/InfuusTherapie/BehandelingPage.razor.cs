/*
 * Renders a treatment summary as one outer section, built directly with RenderTreeBuilder from the
 * five list parameters the parent supplies. Allergies, nutrition and hydration always get a
 * header, followed by either a bulleted list or a localized fallback text when their list is null
 * or empty. Observations and care instructions are left out entirely in that case. Observations
 * are listed newest first by their parsed date. Care instructions go to the shared Timeline
 * component, one TimelineItem per instruction, with header and body passed as render fragments.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;
using DorneNo.Model;
using DorneNo.Web.Common;
using DorneNo.Web.wwwroot.Resources;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace DorneNo.Web.Pages.InfuusTherapie
{
    /// <summary>
    /// Holds no state of its own beyond the parameters and injected services, so each render reads
    /// whatever lists are currently assigned.
    /// </summary>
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

        /// <summary>
        /// Sequence numbers are fixed literals tied to each position in the code, and items inside
        /// a loop reuse the same numbers; the renderer's diff matches frames between renders on
        /// these numbers, so any added frame needs its own new number that keeps the order within
        /// the method.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Every section and the timeline below are nested inside this element, which is closed
            // only by the final CloseElement, so each Open and Close call in between must stay
            // balanced.
            builder.OpenElement(0, "section");
            builder.AddAttribute(1, "class", "behandeling");
            builder.AddAttribute(2, "b-htwm1rcu4o");

            // allergies
            builder.OpenElement(3, "section");
            builder.AddAttribute(4, "b-htwm1rcu4o");
            builder.OpenElement(5, "header");
            builder.AddAttribute(6, "b-htwm1rcu4o");
            builder.OpenElement(7, "h4");
            builder.AddAttribute(8, "b-htwm1rcu4o");
            builder.AddContent(9, translator["InfoAllergienLabel"].Value);
            builder.CloseElement();
            builder.CloseElement();
            // A null list and an empty list are treated alike: both skip the ul and show the
            // localized "no allergy or intolerance" text instead.
            if (RelevantAllergies != null && RelevantAllergies.Count > 0)
            {
                builder.OpenElement(10, "ul");
                builder.AddAttribute(11, "b-htwm1rcu4o");
                // Each allergy becomes one li holding the bold title, then Info and Bron on their
                // own lines, each prefixed with the same marker markup.
                foreach (var allergie in RelevantAllergies)
                {
                    builder.OpenElement(12, "li");
                    builder.AddAttribute(13, "b-htwm1rcu4o");
                    builder.OpenElement(14, "strong");
                    builder.AddAttribute(15, "b-htwm1rcu4o");
                    builder.AddContent(16, allergie.Titel);
                    builder.CloseElement();
                    // AddMarkupContent writes its string as raw HTML while AddContent encodes
                    // text, so patient values such as Titel, Info and Bron must stay in AddContent
                    // calls.
                    builder.AddMarkupContent(17, "<br b-htwm1rcu4o>\r\n                        ");
                    builder.OpenElement(18, "span");
                    builder.AddAttribute(19, "b-htwm1rcu4o");
                    builder.AddMarkupContent(20, "&#x2587 ");
                    builder.AddContent(21, allergie.Info);
                    builder.CloseElement();
                    builder.AddMarkupContent(22, "<br b-htwm1rcu4o>\r\n                        ");
                    builder.OpenElement(23, "span");
                    builder.AddAttribute(24, "b-htwm1rcu4o");
                    builder.AddMarkupContent(25, "&#x2587 ");
                    builder.AddContent(26, allergie.Bron);
                    builder.CloseElement();
                    builder.CloseElement();
                }
                builder.CloseElement();
            }
            else
            {
                // The fallback text sits directly in the section after the header, without a
                // wrapping element.
                builder.AddContent(27, translator["GeenAllergieIntolerantieLabel"].Value);
            }
            builder.CloseElement();

            // Only whitespace between sections; it carries no data.
            builder.AddMarkupContent(28, "\r\n    \r\n    ");

            // nutrition
            builder.OpenElement(29, "section");
            builder.AddAttribute(30, "b-htwm1rcu4o");
            builder.OpenElement(31, "header");
            builder.AddAttribute(32, "b-htwm1rcu4o");
            builder.OpenElement(33, "h4");
            builder.AddAttribute(34, "b-htwm1rcu4o");
            builder.AddContent(35, translator["VoedingsInfoLabel"].Value);
            builder.CloseElement();
            builder.CloseElement();
            // Same null-or-empty rule as the allergies: a fallback text replaces the list.
            if (VoedingsInfos != null && VoedingsInfos.Count > 0)
            {
                builder.OpenElement(36, "ul");
                builder.AddAttribute(37, "b-htwm1rcu4o");
                foreach (var voedingsInfo in VoedingsInfos)
                {
                    builder.OpenElement(38, "li");
                    builder.AddAttribute(39, "b-htwm1rcu4o");
                    builder.AddContent(40, voedingsInfo.Beschrijving);
                    builder.CloseElement();
                }
                builder.CloseElement();
            }
            else
            {
                builder.AddContent(41, translator["GeenVoedingsinfoLabel"].Value);
            }
            builder.CloseElement();

            builder.AddMarkupContent(42, "\r\n\r\n    \r\n    ");

            // hydration
            builder.OpenElement(43, "section");
            builder.AddAttribute(44, "b-htwm1rcu4o");
            builder.OpenElement(45, "header");
            builder.AddAttribute(46, "b-htwm1rcu4o");
            builder.OpenElement(47, "h4");
            builder.AddAttribute(48, "b-htwm1rcu4o");
            builder.AddContent(49, translator["HydratatietoestandLabel"].Value);
            builder.CloseElement();
            builder.CloseElement();
            // Same null-or-empty rule again, here with the hydration fallback text.
            if (HydratatieToestanden != null && HydratatieToestanden.Count > 0)
            {
                builder.OpenElement(50, "ul");
                builder.AddAttribute(51, "b-htwm1rcu4o");
                foreach (var hydratatieToestand in HydratatieToestanden)
                {
                    builder.OpenElement(52, "li");
                    builder.AddAttribute(53, "b-htwm1rcu4o");
                    builder.AddContent(54, hydratatieToestand.Beschrijving);
                    builder.CloseElement();
                }
                builder.CloseElement();
            }
            else
            {
                builder.AddContent(55, translator["GeenHydratatietoestandLabel"].Value);
            }
            builder.CloseElement();

            // observations, newest first
            if (FullObservaties != null && FullObservaties.Any())
            {
                // Unlike the three sections above, there is no fallback: without observations the
                // whole section, header included, is not rendered.
                builder.OpenElement(56, "section");
                builder.AddAttribute(57, "b-htwm1rcu4o");
                builder.OpenElement(58, "header");
                builder.AddAttribute(59, "b-htwm1rcu4o");
                builder.OpenElement(60, "h4");
                builder.AddAttribute(61, "b-htwm1rcu4o");
                builder.AddContent(62, translator["ObservatiesLabel"].Value);
                builder.CloseElement();
                builder.CloseElement();
                builder.AddMarkupContent(63, "\r\n            ");
                builder.OpenElement(64, "ul");
                builder.AddAttribute(65, "b-htwm1rcu4o");
                // The order comes from ParsedDate while the text shown is the Datum string;
                // OrderByDescending is stable, so observations with equal ParsedDate keep their
                // incoming order, and the parameter list itself is not reordered.
                foreach (var observatie in FullObservaties.OrderByDescending(c => c.ParsedDate))
                {
                    // The date li and the description p are both direct children of the ul, so
                    // each observation adds two siblings rather than one li holding both.
                    builder.OpenElement(66, "li");
                    builder.AddAttribute(67, "b-htwm1rcu4o");
                    builder.AddContent(68, observatie.Datum);
                    builder.CloseElement();
                    builder.AddMarkupContent(69, "\r\n                    ");
                    builder.OpenElement(70, "p");
                    builder.AddAttribute(71, "b-htwm1rcu4o");
                    builder.AddContent(72, observatie.Omschrijving);
                    // The second description is appended after a line break only when it has
                    // non-whitespace content; otherwise the paragraph holds just Omschrijving.
                    if (!string.IsNullOrWhiteSpace(observatie.Omschrijving2))
                    {
                        builder.AddMarkupContent(73, "<br b-htwm1rcu4o>");
                        builder.AddContent(74, observatie.Omschrijving2);
                    }
                    builder.CloseElement();
                }
                builder.CloseElement();
                builder.CloseElement();
            }

            // care instructions timeline
            if (FullZorgInstructies != null && FullZorgInstructies.Any())
            {
                // Instructions keep the order of the incoming list, since unlike observations they
                // are not sorted here.
                builder.OpenComponent<Shared.Timeline.Timeline>(75);
                // Timeline receives its items as a ChildContent fragment that it renders itself,
                // so this lambda and its loop run when Timeline renders, reading the list as it is
                // at that time.
                builder.AddAttribute(76, "ChildContent", (RenderFragment)(items =>
                {
                    foreach (var zorgInstructie in FullZorgInstructies)
                    {
                        items.OpenComponent<Shared.Timeline.TimelineItem>(77);
                        // Year and day-month go in as separate strings; with the invariant culture
                        // the "/" in dd/MM stays a literal slash instead of a culture's date
                        // separator, and both parts are zero-padded, so day 5 of month 3 gives
                        // "05/03".
                        items.AddAttribute(78, "Jaar", zorgInstructie.DatumBegin.ToString("yyyy", CultureInfo.InvariantCulture));
                        items.AddAttribute(79, "Datum", zorgInstructie.DatumBegin.ToString("dd/MM", CultureInfo.InvariantCulture));
                        items.AddAttribute(80, "Header", (RenderFragment)(content =>
                        {
                            // Every item gets the same localized header; only the dates and the
                            // description differ per instruction.
                            content.AddContent(81, translator["BehandelplanDetailsLabel"].Value);
                        }));
                        items.AddAttribute(82, "ChildContent", (RenderFragment)(content =>
                        {
                            content.OpenElement(83, "p");
                            content.AddAttribute(84, "b-htwm1rcu4o");
                            content.AddContent(85, zorgInstructie.Beschrijving);
                            content.CloseElement();
                        }));
                        items.CloseComponent();
                    }
                }));
                builder.CloseComponent();
            }

            // Closes the outer section opened at the top of the method.
            builder.CloseElement();
        }
    }
}
