/*
 * Data shapes for the administration side: the menu, divisions and their health check,
 * administrators, the admitted organisations and hospitals, and the division tokens and consumers.
 * IDorneNoApi sends and returns these classes as they are, and holds no behaviour beyond two
 * computed names.
 */
namespace DorneNo.Model
{
    public class HomeMenuItem
    {
        public string Id { get; set; }
        public string Title { get; set; }
        public Action Action { get; set; }
        public bool IsEnabled { get; set; }
        public bool IsSubMenu { get; set; }
    }

    /// <summary>
    /// A division's short Name next to its FullName, as GetDivisions lists them and CheckAlive
    /// carries them. The empty constructor lets an instance be created and filled property by
    /// property, and the two-argument one sets both at once.
    /// </summary>
    public class FullDivisionName
    {
        public FullDivisionName()
        {
        }

        public FullDivisionName(string name, string fullName)
        {
            Name = name;
            FullName = fullName;
        }

        public string Name { get; set; }
        public string FullName { get; set; }
    }

    /// <summary>
    /// The answer of GetCheckAlive for one division: whether it responded (Status), its database
    /// name, its clock, and two timings kept as longs.
    /// </summary>
    public class CheckAlive
    {
        public FullDivisionName Division { get; set; }
        public bool Status { get; set; }
        public string DbName { get; set; }
        public DateTime ServerTime { get; set; }
        public long ExecutionTime { get; set; }
        public long RoundTripTime { get; set; }
    }

    public class Administrator
    {
        public string Id { get; set; }
        public string Naam { get; set; }
        public string Voornaam { get; set; }
        /// <summary>
        /// Computed from Voornaam, then a space, then Naam: with Voornaam "A" and Naam "B" this
        /// gives "A B". FullPatient puts the two the other way round.
        /// </summary>
        public string FullName => $"{Voornaam} {Naam}";
        /// <summary>
        /// Starts as an empty list, so code can read it without a null check unless it is set to
        /// null.
        /// </summary>
        public List<AdminRoles> Roles { get; set; } = new List<AdminRoles>();
    }

    public class AddAdministratorModel
    {
        public string Type { get; set; }
        public string Id { get; set; }
        public string Insz { get; set; }
        public string Naam { get; set; }
        public string Voornaam { get; set; }
        /// <summary>
        /// Roles travel here as plain strings, while Administrator and AccessRights keep them as
        /// the AdminRoles enum.
        /// </summary>
        public List<string> Roles { get; set; }
    }

    /// <summary>
    /// Body and answer of the add and edit calls for admitted organisations, whose id is sent both
    /// in the route and in this body.
    /// </summary>
    public class ToegelatenOrganisatie
    {
        public string Id { get; set; }
        public string Naam { get; set; }
        public string IdNummer { get; set; }
        public string OrganisationIdType { get; set; }
        public DateTime StartDatum { get; set; }
        public DateTime DatumEinde { get; set; }
        public string Type { get; set; }
        public DateTime CreationDate { get; set; }
        public DateTime LastModificationDate { get; set; }
    }

    /// <summary>
    /// Same shape as ToegelatenOrganisatie, with a RizivNummer in place of IdNummer and
    /// OrganisationIdType.
    /// </summary>
    public class ToegelatenZiekenhuis
    {
        public string Id { get; set; }
        public string Naam { get; set; }
        public string RizivNummer { get; set; }
        public DateTime StartDatum { get; set; }
        public DateTime DatumEinde { get; set; }
        public string Type { get; set; }
        public DateTime CreationDate { get; set; }
        public DateTime LastModificationDate { get; set; }
    }

    public enum AuditTabsEnum
    {
        Admin,
        Doctor,
        Patient
    }

    public class AccessTokens
    {
        public string Id { get; set; }
        public string Division { get; set; }
        public string Token { get; set; }
    }

    /// <summary>
    /// Sent as the body of both AddDivisionConsumer and AddAccessToken; the latter answers with the
    /// AccessTokens record it made.
    /// </summary>
    public class DivisionConsumer
    {
        public string Id { get; set; }
        public string Division { get; set; }
        public string Naam { get; set; }
    }
}
