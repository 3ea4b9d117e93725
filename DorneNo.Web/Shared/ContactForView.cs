/*
 * Holds the view models of the contact cards: a titled group of contacts with an optional
 * subtitle, and each contact's display fields and access-right flags.
 */
namespace DorneNo.Web.Shared
{
    /// <summary>
    /// The contacts of one division as ContactGegevensCard shows them.
    /// </summary>
    public class ContactPerDivisionForView
    {
        /// <summary>
        /// The list is kept by reference, so items added to it later also show in the card.
        /// </summary>
        public ContactPerDivisionForView(string title, List<ContactForView> contacts, string subTitle = null)
        {
            Title = title;
            ContactForViews = contacts;
            SubTitle = subTitle;
        }

        public string Title { get; }
        public string SubTitle { get; }
        public List<ContactForView> ContactForViews { get; }
    }

    public class ContactForView
    {
        public string Email { get; set; }
        public string Telefoon { get; set; }
        public string Gsm { get; set; }
        public string VoledigeNaam { get; set; }
        public string Functie { get; set; }
        public string Opmerking { get; set; }
        public string Insz { get; set; }
        public bool AccessRights { get; set; }
        public bool ManageAccessRights { get; set; }
        public bool IsTrustedPerson { get; set; }
        public bool IsTrustedPersonOrig { get; set; }
        public string ToegangsrechtId { get; set; }
    }
}
