/*
 * Shapes of the patient's dossier: the dashboard summary, the dossier sections with their access
 * rights, and the lists for allergies, diseases, reports, observations, profiles, statuses,
 * planned care and medication. Arrays and lists start empty so pages can loop over them at once.
 * Some dates arrive as strings and others as DateTime, and the comments below say which.
 */
namespace DorneNo.Model
{
    /// <summary>
    /// Holds only the main division, unlike the contact overviews, which also list other divisions.
    /// </summary>
    public class Dossier
    {
        public DossierDivision DossierForMainDivision { get; set; }
    }

    /// <summary>
    /// The dashboard's summary of one division's dossier.
    /// </summary>
    public class DossierDivision
    {
        public string Division { get; set; }
        public FullZorg[] VoorgeschrevenZorgen { get; set; } = Array.Empty<FullZorg>();
        public DossierObservatie[] Observaties { get; set; } = Array.Empty<DossierObservatie>();
        public Allergie[] Allergieen { get; set; } = Array.Empty<Allergie>();
        public Aandoening[] OverdraagbareAandoeningen { get; set; } = Array.Empty<Aandoening>();
        public Verslag[] RelevanteVerslagen { get; set; } = Array.Empty<Verslag>();
        public ContactPerson[] Contactpersonen { get; set; } = Array.Empty<ContactPerson>();
        public List<DepartementContact> DepartementContacten { get; set; } = new List<DepartementContact>();
    }

    /// <summary>
    /// A dossier section. Its DossierRechten list says which roles may see it, and DataAvailable
    /// says whether it holds data.
    /// </summary>
    public class DossierOnderdeel
    {
        public string Id { get; set; }
        public bool DataAvailable { get; set; }
        public string Division { get; set; }
        public DateTime CreationDate { get; set; }
        public List<DossierRechten> DossierRechten { get; set; } = new List<DossierRechten>();
    }

    /// <summary>
    /// Ties a role (RolId) to a section (DossieronderdeelId) within a division. AllowAccessToPage
    /// posts it and answers with the stored copy.
    /// </summary>
    public class DossierRechten
    {
        public string Id { get; set; }
        public string RolId { get; set; }
        public string DossieronderdeelId { get; set; }
        public string Division { get; set; }
        public string Type { get; set; }
        public DateTime CreationDate { get; set; }
        public DateTime LastModificationDate { get; set; }
    }

    public class Allergie
    {
        public string Id { get; set; }
        public string Titel { get; set; }
        /// <summary>
        /// DatumDiagnose and DatumEinde stay strings as sent. Only CreationDate is a DateTime, so
        /// sorting by date uses CreationDate.
        /// </summary>
        public string DatumDiagnose { get; set; }
        public string DatumEinde { get; set; }
        public string Bron { get; set; }
        public string Info { get; set; }
        public string Status { get; set; }
        public DateTime CreationDate { get; set; }
    }

    /// <summary>
    /// Inherits every allergy field and adds the protective measures, so diseases and allergies can
    /// share display code.
    /// </summary>
    public class Aandoening : Allergie
    {
        public string Beschermingsmaatregelen { get; set; }
    }

    public class Verslag
    {
        public string Id { get; set; }
        public string Titel { get; set; }
        public string Onderwerp { get; set; }
        public DateTime CreationDate { get; set; }
    }

    public class VerslagBestand
    {
        public string Id { get; set; }
        public string Filename { get; set; }
        /// <summary>
        /// The report file's content as text, unlike the byte array in Bestand.
        /// </summary>
        public string Data { get; set; }
    }

    public class FullVerslag : Verslag
    {
        public string Auteur { get; set; }
    }

    public class FullObservatie
    {
        public string Id { get; set; }
        public string Omschrijving { get; set; }
        public string Omschrijving2 { get; set; }
        public string ObservatieType { get; set; }
        /// <summary>
        /// Datum is kept as sent, as a string, and ParsedDate carries the same moment as a DateTime
        /// for sorting and comparing.
        /// </summary>
        public string Datum { get; set; }
        public DateTime ParsedDate { get; set; }
        public DateTime CreationDate { get; set; }
        public bool VisibleForPatient { get; set; }
        /// <summary>
        /// Each detail carries its own Datum and Status string, so one observation can have a dated
        /// trail of entries.
        /// </summary>
        public List<ObservatieDetail> ObservatieDetails { get; set; } = new List<ObservatieDetail>();
    }

    /// <summary>
    /// An observation as the dashboard lists it: unlike FullObservatie, its Datum is a date.
    /// </summary>
    public class DossierObservatie
    {
        public DateTime Datum { get; set; }
        public string Omschrijving { get; set; }
        public DateTime CreationDate { get; set; }
    }

    public class ObservatieDetail
    {
        public string Datum { get; set; }
        public string Info { get; set; }
        public string Status { get; set; }
    }

    public class FullProfiel
    {
        public string Id { get; set; }
        public DateTime DatumBegin { get; set; }
        public DateTime DatumEinde { get; set; }
        public string ProfielCategorie { get; set; }
    }

    public class FullStatus
    {
        public string Id { get; set; }
        public string Status { get; set; }
        public string Reden { get; set; }
        public DateTime DatumBegin { get; set; }
        public DateTime DatumEinde { get; set; }
    }

    /// <summary>
    /// The planned care of one week. StartOfWeek echoes the string passed to GetIngeplandeZorgen.
    /// </summary>
    public class FullIngeplandeZorgWeekOverview
    {
        public string StartOfWeek { get; set; }
        public List<FullZorg> Zorgen { get; set; } = new List<FullZorg>();
    }

    public class MedicatieOverview
    {
        public MedicatieDivision MedicationForMainDivision { get; set; }
    }

    public class MedicatieDivision
    {
        public string Division { get; set; }
        /// <summary>
        /// Medication in management comes grouped by Groep. The medication not in management,
        /// below, is one flat list.
        /// </summary>
        public List<GroepMedicatie> InBeheerMedicatiePerGroep { get; set; } = new List<GroepMedicatie>();
        public List<FullMedicatie> NietInBeheerMedicatie { get; set; } = new List<FullMedicatie>();
    }

    public class GroepMedicatie
    {
        public string Groep { get; set; }
        public List<FullMedicatie> Medicatie { get; set; } = new List<FullMedicatie>();
    }

    public class FullMedicatie
    {
        public string Naam { get; set; }
        public DateTime Van { get; set; }
        public DateTime Tot { get; set; }
        public string Inname { get; set; }
        /// <summary>
        /// Maps an integer key to text. The keys share their type with MedicatieSchemaDto.Column,
        /// but nothing here ties the two together.
        /// </summary>
        public Dictionary<int, string> Columns { get; set; } = new Dictionary<int, string>();
        public string Opmerking { get; set; }
        public List<MedicatieSchemaDto> MedicatieSchemaDtos { get; set; } = new List<MedicatieSchemaDto>();
    }

    public class MedicatieSchemaDto
    {
        public int Column { get; set; }
        public string Naam { get; set; }
        public string Aantal { get; set; }
        public string ToedieningsmomentVrij { get; set; }
    }

    /// <summary>
    /// The medication schema as a PDF; Data is the file's content in base64, or empty when there is none.
    /// </summary>
    public class MedicatiePdf
    {
        public string Filename { get; set; }
        public string Data { get; set; }
    }
}
