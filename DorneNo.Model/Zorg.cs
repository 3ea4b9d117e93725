/*
 * Plain data classes for care records: care entries, dossiers, treatments with their instructions
 * and observations, TIME wound parameters, photos, and nutrition and hydration notes. They hold no
 * logic. Most of them are what the care service passes on from its repository, and TypeZorgDossier
 * picks which kind of care dossier a call asks for.
 */
namespace DorneNo.Model
{
    /// <summary>
    /// The member name is what the API receives, so the wound-care dossier (value 0, the default)
    /// is sent as "Wondzorg".
    /// </summary>
    public enum TypeZorgDossier
    {
        Wondzorg = 0,
        /// <summary>
        /// Has no explicit value, so it takes the next one, 1.
        /// </summary>
        Infuustherapie
    }

    public class FullZorg
    {
        public string Id { get; set; }
        public string ZorgType { get; set; }
        public string Info { get; set; }
        public string Frequentie { get; set; }
        public DateTime DatumBegin { get; set; }
        /// <summary>
        /// Nullable, unlike DatumBegin, so a care entry may have no end date.
        /// </summary>
        public DateTime? DatumEinde { get; set; }
    }

    public class SmallDossier
    {
        public string Id { get; set; }
        public string Titel { get; set; }
    }

    /// <summary>
    /// Adds a type and a start date to the Id and Titel it inherits, so it can stand wherever a
    /// SmallDossier is expected.
    /// </summary>
    public class FullZorgdossier : SmallDossier
    {
        public string Type { get; set; }
        public DateTime DatumBegin { get; set; }
    }

    public class FullBehandeling
    {
        public List<FullZorgInstructie> Zorginstructies { get; set; }
        public List<FullObservatie> Observaties { get; set; }
    }

    public class FullZorgInstructie
    {
        public DateTime DatumBegin { get; set; }
        public string Beschrijving { get; set; }
        public bool IsLast { get; set; }
    }

    public class FullTIMEParameter
    {
        public DateTime Datum { get; set; }
        public string Weefsel { get; set; }
        public string Infectie { get; set; }
        public string Vocht { get; set; }
        public string Wondrand { get; set; }
        public bool IsLast { get; set; }
    }

    public class FullFoto
    {
        public string Id { get; set; }
        public DateTime Datum { get; set; }
        public string Omschrijving { get; set; }
        public string Data { get; set; }
    }

    /// <summary>
    /// Groups the photos that share one Date.
    /// </summary>
    public class FotoDateModel
    {
        public DateTime Date { get; set; }
        public List<FullFoto> Fotos { get; set; }
        public bool IsLast { get; set; }
    }

    public class VoedingsInfo
    {
        public string Beschrijving { get; set; }
    }

    public class HydratatieToestand
    {
        public string Beschrijving { get; set; }
    }
}
