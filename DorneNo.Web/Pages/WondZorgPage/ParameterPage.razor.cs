using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;
using DorneNo.Model;
using DorneNo.Web.Shared.GraphAndTableComponent;
using DorneNo.Web.wwwroot.Resources;
using System.Collections.Generic;
using System.Linq;

namespace DorneNo.Web.Pages.WondZorgPage
{
    public partial class ParameterPage
    {
        [Inject] IStringLocalizer<AppResources> translator { get; set; }
        [Parameter] public List<ParameterTypeList> ParametersTypes { get; set; }
        private List<ParameterGraphModel> Parameters { get; set; } = new();

        // Metod som körs när vi initializerar sidan / Method that gets fired when initializing the page
        protected override void OnInitialized()
        {
            // A null or empty list adds no models, and the page then shows its no-parameters text.
            if (ParametersTypes != null && ParametersTypes.Any())
            {
                PlotCharts();
            }
        }

        // Bygger en grafmodell per parametertyp / Builds a graph model per parameter type
        private void PlotCharts()
        {
            // Visits each parameter type id once across all lists, in first-seen order.
            foreach (string parameterTypeId in ParametersTypes.SelectMany(x => x.Parameters.Select(c => c.ParameterType.Id).Distinct()).Distinct())
            {
                var parameterGraph = new ParameterGraphModel();

                // Type "2" gets no chart of its own; its values are folded into the type "1"
                // model.
                if (parameterTypeId != "2")
                {
                    // Samling av "onderdruk" värden när vi kommer till id 1
                    if (parameterTypeId == "1")
                    {
                        var onderdrukValues = ParametersTypes.SelectMany(x => x.Parameters.Where(c => c.ParameterType.Id == "2"));
                        parameterGraph.OnderdrukValues = onderdrukValues.Select(x => new ParameterGraphWaardes { Date = x.Tijdstip, Value = x.Waarde.ToString(), Remark = x.Opmerking }).ToList();
                        // Stays null when there are no type "2" values, and the title below then
                        // shows only the type "1" description.
                        parameterGraph.Title = onderdrukValues.FirstOrDefault()?.ParameterType?.Omschrijving;
                    }

                    // For varje ParameterTypeList hämta alla parametrar där ParameterType är lika med parameterTypeId-- Sammplingen av värden med rätt ParameterTypeId
                    var parameterValues = ParametersTypes.SelectMany(x => x.Parameters.Where(c => c.ParameterType.Id == parameterTypeId));
                    parameterGraph.ParameterValues = parameterValues.Select(x => new ParameterGraphWaardes { Date = x.Tijdstip, Value = x.Waarde.ToString(), Remark = x.Opmerking }).ToList();

                    // Titel som ska visas ovaför grafen får uppsamlingens första element i listan och dras av deras omsrkivning / Set the graph title 
                    ParameterType parameterType = parameterValues.FirstOrDefault()?.ParameterType;
                    // Gives "description of 1/description of 2", for example "A/B" when the type
                    // "1" description is "A" and the type "2" description is "B".
                    parameterGraph.Title = string.IsNullOrEmpty(parameterGraph.Title) ? parameterType.Omschrijving : parameterType.Omschrijving + "/" + parameterGraph.Title;
                    parameterGraph.Unit = parameterType.Eenheid;
                    // An unset Grafiek counts as false, so the type is shown without a chart.
                    parameterGraph.HasGraph = parameterType?.Grafiek ?? false;

                    // add graph model to collection
                    Parameters.Add(parameterGraph);
                }
            }
        }
    }
}
