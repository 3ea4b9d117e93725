using DorneNo.Model;

namespace DorneNo.Web.Shared
{
    /// <summary>
    /// What the parameter and observation pages filter on.
    /// </summary>
    public class ParameterFilter
    {
        public PeriodFilter Period { get; set; }
        public List<Bron> Bronnen { get; set; }
        public IEnumerable<Hoedanigheid> Hoedanigheden { get; set; }
    }

    public enum PeriodFilter
    {
        All,
        LastWeek,
        LastMonth,
        Lastsixmonth
    }
}
