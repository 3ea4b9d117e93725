namespace DorneNo.Web.Shared.GraphAndTableComponent
{
    /// <summary>
    /// One parameter type as shown in a graph or a table. For blood pressure, ParameterValues hold
    /// the upper values and OnderdrukValues the lower ones.
    /// </summary>
    public class ParameterGraphModel
    {
        public string Title { get; set; }
        public string Unit { get; set; }
        public bool HasGraph { get; set; }
        public List<ParameterGraphWaardes> ParameterValues { get; set; } = new();
        public List<ParameterGraphWaardes> OnderdrukValues { get; set; }
    }

    public class ParameterGraphWaardes
    {
        public DateTime Date { get; set; }
        public string Bron { get; set; }
        public string Hoedanigheid { get; set; }
        public string Value { get; set; }
        public string Remark { get; set; }
    }
}
