/*
 * Shapes for the patient's parameters. The result carries the sources, a whitelist of parameter
 * types, and one series of values per type. Scales map numbers to descriptions, and
 * ExterneParameter is what the app posts back. Read values carry Waarde as a double and Tijdstip
 * as a DateTime, while the posted form sends both as strings.
 */
namespace DorneNo.Model
{
    public class ParametersResult
    {
        public List<Bron> Bronnen { get; set; } = new List<Bron>();
        /// <summary>
        /// The parameter types that may be entered, each with its possible qualifiers, as opposed
        /// to the measured series in Parameters.
        /// </summary>
        public ParameterWhitelist[] ParameterWhitelist { get; set; } = Array.Empty<ParameterWhitelist>();
        public List<ParameterReeks> Parameters { get; set; } = new List<ParameterReeks>();
    }

    /// <summary>
    /// All values of one parameter type.
    /// </summary>
    public class ParameterReeks
    {
        public string ParameterTypeId { get; set; }
        public List<ParameterValue> Values { get; set; } = new List<ParameterValue>();
    }

    public class ParameterValue
    {
        public DateTime Tijdstip { get; set; }
        /// <summary>
        /// Each value names its own source and user role, which the bronnen and rollen filters of
        /// the API select on.
        /// </summary>
        public TypeBron TypeBron { get; set; }
        public string Gebruikersrol { get; set; }
        public double Waarde { get; set; }
        public string Opmerking { get; set; }
        public ParameterType ParameterType { get; set; }
    }

    public class TypeBron
    {
        public string Id { get; set; }
        public string Weergave { get; set; }
    }

    public class Bron
    {
        public string Id { get; set; }
        public string Weergave { get; set; }
        /// <summary>
        /// IsSelected marks the sources picked for the bronnen filter, and Hoedanigheid below does
        /// the same for roles.
        /// </summary>
        public bool IsSelected { get; set; }
    }

    public class Hoedanigheid
    {
        public string Omschrijving { get; set; }
        public bool IsSelected { get; set; }
    }

    public class ParameterType
    {
        public string Id { get; set; }
        public string Omschrijving { get; set; }
        public string Eenheid { get; set; }
        /// <summary>
        /// Nullable, so true, false and unset are three separate states.
        /// </summary>
        public bool? Grafiek { get; set; }
        public List<ParameterSchaal> ParameterSchalen { get; set; } = new List<ParameterSchaal>();
    }

    /// <summary>
    /// A named point on a parameter's scale: values equal to Waarde can be shown as Omschrijving.
    /// </summary>
    public class ParameterSchaal
    {
        public double Waarde { get; set; }
        public string Omschrijving { get; set; }
    }

    public class ParameterTypeList
    {
        public List<ParameterValue> Parameters { get; set; } = new List<ParameterValue>();
    }

    public class ParameterWhitelist
    {
        public string ParametertypeId { get; set; }
        public string ParameterWeergave { get; set; }
        public string ParameterEenheid { get; set; }
        /// <summary>
        /// No initializer, unlike the other lists here, so it is null unless the backend sends it.
        /// </summary>
        public Kwalificator[] Kwalificators { get; set; }
    }

    public class Kwalificator
    {
        public string Id { get; set; }
        public string Omschrijving { get; set; }
    }

    /// <summary>
    /// Posted in a list to CreateExterneParameter. Tijdstip and Waarde are strings here and must be
    /// formatted before sending.
    /// </summary>
    public class ExterneParameter
    {
        public string Tijdstip { get; set; }
        public string KwalificatorTypeId { get; set; }
        public string ParameterTypeId { get; set; }
        public string Opmerking { get; set; }
        public string Waarde { get; set; }
    }

    /// <summary>
    /// A file to download, such as the parameters printed as a PDF.
    /// </summary>
    public class Bestand
    {
        public string Filename { get; set; }
        public byte[] Data { get; set; }
    }
}
