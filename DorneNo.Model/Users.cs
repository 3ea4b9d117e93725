/*
 * Shapes for sign-in, the current user and patients. The token triple returned by the token calls,
 * the user and admin profiles, patient identity and address, and the audit and break-the-glass
 * records read by administrators. FullPatient builds its display name from two stored parts.
 */
namespace DorneNo.Model
{
    public class TokenResponse
    {
        public string AccessToken { get; set; }
        public string RefreshToken { get; set; }
        /// <summary>
        /// The token lifetime as an int, with no unit given here.
        /// </summary>
        public int ExpiresIn { get; set; }
    }

    public class UserConsumer
    {
        public string Ssin { get; set; }
        public string Role { get; set; }
        /// <summary>
        /// The roles GetRoleExchange can switch to. It starts empty, so a user without alternatives
        /// sees none.
        /// </summary>
        public string[] PossibleRoles { get; set; } = Array.Empty<string>();
        public string AccessChannel { get; set; }
        public string FullName { get; set; }
        /// <summary>
        /// No initializer: null when the backend sends no patients. Otherwise a string key maps to
        /// an array of patients, each known only by Ssin.
        /// </summary>
        public Dictionary<string, DriverPatient[]> Patients { get; set; }
    }

    public class DriverPatient
    {
        public string Ssin { get; set; }
    }

    public class AdminConsumer
    {
        public string Ssin { get; set; }
        /// <summary>
        /// One entry per division, each holding the admin roles granted there.
        /// </summary>
        public List<AccessRights> AccessRights { get; set; } = new List<AccessRights>();
    }

    public class AccessRights
    {
        public string Division { get; set; }
        public List<AdminRoles> Roles { get; set; } = new List<AdminRoles>();
    }

    public enum AdminRoles
    {
        Admin,
        Monitor,
        DIVISIONADMIN
    }

    public class PatientSsin
    {
        public string Ssin { get; set; }
    }

    /// <summary>
    /// Pairs the internal Id with the Insz, and is nested in ToegangsRechten to name the patient.
    /// </summary>
    public class PatientId
    {
        public string Id { get; set; }
        public string Insz { get; set; }
    }

    public class FullPatient
    {
        public string Id { get; set; }
        public string Insz { get; set; }
        public string Voornaam { get; set; }
        public string Naam { get; set; }
        /// <summary>
        /// Naam first, then Voornaam: with Naam "B" and Voornaam "A" this gives "B A", the reverse
        /// of Administrator.FullName.
        /// </summary>
        public string FullName => $"{Naam} {Voornaam}";
        public DateTime Geboortedatum { get; set; }
        public DateTime PalliatiefSinds { get; set; }
        public string Gsm { get; set; }
        public string Email { get; set; }
        public bool FeedbackEnabled { get; set; }
        public bool UitZorg { get; set; }
        public Adres Adres { get; set; }
    }

    public class Adres
    {
        public string FullAddress { get; set; }
        public string Postcode { get; set; }
        public string Gemeente { get; set; }
        public Land Land { get; set; }
    }

    public class Land
    {
        public string Beschrijving { get; set; }
    }

    public class AdresPatient
    {
        /// <summary>
        /// Two flags, so one address can be both the care address and the domicile.
        /// </summary>
        public bool Verzorgingsadres { get; set; }
        public bool Domicilieadres { get; set; }
        public string Straat { get; set; }
        public string Huisnummer { get; set; }
        public string Busnummer { get; set; }
        public string Postcode { get; set; }
        public string Gemeente { get; set; }
        public string VasteLijn { get; set; }
        public string Opmerking { get; set; }
    }

    public class BreakTheGlassRequest
    {
        public string Reason { get; set; }
    }

    public class ConsumerBreakTheGlassDetail
    {
        public string Id { get; set; }
        public string Insz { get; set; }
        public string Reason { get; set; }
        public DateTime CreationDate { get; set; }
    }

    public class AuditLog
    {
        public string Id { get; set; }
        public string Insz { get; set; }
        public string Tab { get; set; }
        /// <summary>
        /// Marks entries where access was gained through break-the-glass. The reasons are listed
        /// separately through ConsumerBreakTheGlassDetail.
        /// </summary>
        public bool BreakTheGlass { get; set; }
        public DateTime CreationDate { get; set; }
    }
}
