/*
 * Shapes of a patient's people: personal contacts, departments and external carers. Each comes as
 * one main-division group plus a list of groups for other divisions. The lists start empty, so a
 * reader can loop over them without null checks. The per-division group objects themselves have no
 * default and may be null.
 */
namespace DorneNo.Model
{
    public class ContactPersonen
    {
        /// <summary>
        /// No initializer: null unless the backend sends the main division's contacts.
        /// </summary>
        public ContactsPerDivision ContactsForMainDivision { get; set; }
        public List<ContactsPerDivision> ContactsForOtherDivisions { get; set; } = new List<ContactsPerDivision>();
    }

    public class ContactsPerDivision
    {
        public string Division { get; set; }
        public List<ContactPerson> Contacten { get; set; } = new List<ContactPerson>();
    }

    public class ContactPerson
    {
        public string FullName { get; set; }
        public RelatieType RelatieType { get; set; }
        public string Gsm { get; set; }
        public string Telefoon { get; set; }
        public string Email { get; set; }
        public string Opmerking { get; set; }
        public string Insz { get; set; }
        public bool IsPrimairContact { get; set; }
        /// <summary>
        /// Kept next to Toegangsrecht, which holds the access itself. ManageAccessRights travels as
        /// its own flag.
        /// </summary>
        public bool ManageAccessRights { get; set; }
        public Toegangsrecht Toegangsrecht { get; set; }
    }

    public class RelatieType
    {
        public string Omschrijving { get; set; }
    }

    /// <summary>
    /// A contact's access to the patient's data. Source 0: given on this site, so the patient can take it back here;
    /// any other Source: given elsewhere, so its checkbox is disabled.
    /// </summary>
    public class Toegangsrecht
    {
        public string Id { get; set; }
        public int Source { get; set; }
    }

    /// <summary>
    /// The body of UpdateToegangsRechten. It links a contact's Insz to the patient, and its Id is
    /// the one DeleteToegangsRechten takes in the route.
    /// </summary>
    public class ToegangsRechten
    {
        public string Id { get; set; }
        /// <summary>
        /// The patient appears as both an internal Id and an Insz through PatientId.
        /// </summary>
        public PatientId PatientId { get; set; }
        public string Insz { get; set; }
    }

    public class DepartementOverview
    {
        public DepartementsPerDivision DepartmentForMainDivision { get; set; }
        public List<DepartementsPerDivision> DepartmentsForOtherDivision { get; set; } = new List<DepartementsPerDivision>();
    }

    public class DepartementsPerDivision
    {
        public string Division { get; set; }
        public List<DepartementContact> DepartementContacts { get; set; } = new List<DepartementContact>();
    }

    public class DepartementContact
    {
        /// <summary>
        /// An int, so department contacts can be put in a fixed order by sorting on it.
        /// </summary>
        public int Volgorde { get; set; }
        public string Email { get; set; }
        public string Telefoon { get; set; }
        public string Voornaam { get; set; }
        public string Naam { get; set; }
        public string Functie { get; set; }
        /// <summary>
        /// Every contact carries its own Departement, so contacts of one department repeat its
        /// address and opening hours.
        /// </summary>
        public Departement Departement { get; set; }
    }

    public class Departement
    {
        public string Naam { get; set; }
        public string Openingsuren { get; set; }
        public string Straat { get; set; }
        public string Huisnummer { get; set; }
        public string Busnummer { get; set; }
        public string Postcode { get; set; }
        public string Gemeente { get; set; }
    }

    /// <summary>
    /// Same main-plus-others layout as ContactPersonen and DepartementOverview.
    /// </summary>
    public class ExterneHulpverlener
    {
        public ExternalRescuersPerDivision ExternalRescuersForMainDivision { get; set; }
        public List<ExternalRescuersPerDivision> ExternalRescuersForOtherDivisions { get; set; } = new List<ExternalRescuersPerDivision>();
    }

    public class ExternalRescuersPerDivision
    {
        public string Division { get; set; }
        public List<ExternalRescuer> ExternalRescuers { get; set; } = new List<ExternalRescuer>();
    }

    public class ExternalRescuer
    {
        public string Naam { get; set; }
        public string Email { get; set; }
        public string Telefoon { get; set; }
        public string Gsm { get; set; }
        public DienstverleningsType DienstverleningsType { get; set; }
    }

    public class DienstverleningsType
    {
        public string Omschrijving { get; set; }
    }
}
