/*
 * Turns the parameter lists into one graph model per parameter type and renders each one through
 * SwitchGraphTable, or a single message when there are none. OnInitialized fills Parameters once
 * from ParametersTypes through PlotCharts, and BuildRenderTree only reads that list, so the models
 * exist before the first render. Type id "2" gets no model of its own; its values are carried
 * inside the type "1" model.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;
using DorneNo.Model;
using DorneNo.Web.Shared.GraphAndTableComponent;
using DorneNo.Web.wwwroot.Resources;
using System.Collections.Generic;
using System.Linq;

namespace DorneNo.Web.Pages.InfuusTherapie
{
    public class ParameterPage : ComponentBase
    {
        [Parameter]
        public List<ParameterTypeList> ParametersTypes { get; set; }
        [Inject]
        IStringLocalizer<AppResources> translator { get; set; }
        /// <summary>
        /// Starts empty, so without input the page shows the no-parameters message instead of any
        /// graph.
        /// </summary>
        List<ParameterGraphModel> Parameters { get; set; } = new List<ParameterGraphModel>();

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "section");
            builder.AddAttribute(1, "class", "parameters");

            builder.OpenElement(2, "header");
            builder.AddAttribute(3, "class", "screen-reader-only");
            builder.AddContent(4, translator["ParametersTabLabel"].Value);
            builder.CloseElement();

            if (Parameters.Any())
            {
                foreach (var parameter in Parameters)
                {
                    builder.OpenComponent<SwitchGraphTable>(5);
                    builder.AddAttribute(6, "ParameterValue", parameter);
                    builder.CloseComponent();
                }
            }
            else
            {
                builder.OpenElement(7, "p");
                builder.AddAttribute(8, "class", "wgkcard");
                builder.AddContent(9, translator["GeenParametersLabel"].Value);
                builder.CloseElement();
            }

            builder.CloseElement();
        }

        protected override void OnInitialized()
        {
            // Null or empty input leaves Parameters empty. The list is built only here, so a later
            // change of ParametersTypes does not rebuild it.
            if (ParametersTypes != null && ParametersTypes.Any())
            {
                PlotCharts();
            }
        }
        private void PlotCharts()
        {
            //get all available parametertypeIds
            var ids = ParametersTypes.SelectMany(x => x.Parameters.Select(c => c.ParameterType.Id).Distinct()).Distinct();

            // The ids are distinct across all lists, so a type spread over several lists still
            // yields one model holding all of its values.
            foreach (var parameterTypeId in ids)
            {
                var parameterGraph = new ParameterGraphModel();

                // Type "2" is skipped here because its values are attached to the type "1" model
                // below.
                if (parameterTypeId == "2") continue;

                if (parameterTypeId == "1")
                {
                    var onderdrukValues = ParametersTypes.SelectMany(x => x.Parameters.Where(c => c.ParameterType.Id == "2"));
                    parameterGraph.OnderdrukValues = onderdrukValues.Select(x => new ParameterGraphWaardes()
                    {
                        Date = x.Tijdstip,
                        Value = x.Waarde.ToString(),
                        Remark = x.Opmerking
                    }).ToList();
                    // The title starts as the description of type "2". It stays null when there
                    // are no type "2" values.
                    parameterGraph.Title = onderdrukValues.FirstOrDefault()?.ParameterType?.Omschrijving;
                }
                var parameterValues = ParametersTypes.SelectMany(x => x.Parameters.Where(c => c.ParameterType.Id == parameterTypeId));
                
                parameterGraph.ParameterValues = parameterValues.Select(x => new ParameterGraphWaardes()
                {
                    Date = x.Tijdstip,
                    Value = x.Waarde.ToString(),
                    Remark = x.Opmerking
                }).ToList();

                var parameterType = parameterValues.FirstOrDefault()?.ParameterType;
                // With type "1" described as "A" and type "2" as "B", the title becomes "A/B".
                // Without type "2" values it is just "A".
                parameterGraph.Title = string.IsNullOrEmpty(parameterGraph.Title) ? parameterType.Omschrijving : parameterType.Omschrijving + "/" + parameterGraph.Title;
                parameterGraph.Unit = parameterType.Eenheid;

                // A missing Grafiek value counts as no graph.
                parameterGraph.HasGraph = parameterType?.Grafiek ?? false;

                Parameters.Add(parameterGraph);
            }
        }
    }

}
