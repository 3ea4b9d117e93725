/*
 * Renders an empty div and, after each render, turns the bound readings into named numeric series
 * with one shared date list, then passes the captured div, series, localized date label and unit
 * to the JavaScript plotGraph function.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;
using Microsoft.Extensions.Localization;
using DorneNo.Web.wwwroot.Resources;

namespace DorneNo.Web.Shared.GraphAndTableComponent
{
    public class GraphComponent : ComponentBase
    {
        private ElementReference _graphReference;
        private IJSObjectReference _jsModule;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            // The captured reference is filled in only after rendering, so it is usable in
            // OnAfterRenderAsync.
            builder.AddElementReferenceCapture(1, value => _graphReference = value);
            builder.CloseElement();
        }

        [Parameter]
        public ParameterGraphModel ParameterValue { get; set; }

        /// <summary>
        /// firstrender is not checked, so plotGraph runs after every render.
        /// </summary>
        protected override async Task OnAfterRenderAsync(bool firstrender)
        {
            var jsData = new Dictionary<string, List<double>>();
            var jsDate = ParameterValue.ParameterValues.Select(x => x.Date).ToList();

            // Any title containing "bovendruk" in any case, e.g. "Max Bovendruk", gets the fixed
            // label "Bovendruk".
            string label = ParameterValue.Title.ToUpper().Contains("BOVENDRUK") ? "Bovendruk" : ParameterValue.Title;

            // Double.Parse uses the current culture and throws on a non-numeric value.
            jsData.Add(label, ParameterValue.ParameterValues.Select(x => Double.Parse(x.Value)).ToList());

            // The date list comes only from ParameterValues, so Onderdruk points are matched to
            // those dates.
            if (ParameterValue.OnderdrukValues != null && ParameterValue.OnderdrukValues.Any())
            {
                jsData.Add("Onderdruk", ParameterValue.OnderdrukValues.Select(x => Double.Parse(x.Value)).ToList());
            }

            await JsRuntime.InvokeVoidAsync("plotGraph", new object[] { _graphReference, jsData, jsDate, translator["DatumLabel"].ToString(), ParameterValue.Unit });
        }

        [Inject]
        private IStringLocalizer<AppResources> translator { get; set; }

        [Inject]
        private IJSRuntime JsRuntime { get; set; }
    }
}
