using DorneNo.Model;
using DorneNo.Web.AuthenticationFlow;

namespace DorneNo.Web.Common
{
    /// <summary>
    /// App-wide state of the signed-in user, the selected patient and the page title. The Set
    /// methods raise OnChange, so the header and the menu re-render.
    /// </summary>
    public class AppState
    {
        /// <summary>
        /// Filled with the divisions' full names at sign-in (StartPage); static because pages read it
        /// through the type name.
        /// </summary>
        public static List<FullDivisionName> Divisions { get; set; }

        public UserConsumer CurrentUser { get; private set; }
        public AdminConsumer CurrentAdminUser { get; private set; }
        public FullPatient CurrentPatient { get; private set; }
        public FullDivisionName CurrentDivision { get; private set; }
        public string CurrentPageTitle { get; private set; }
        public ServerDetourOidcClient Client { get; set; }

        public bool ContactpersonenZichtbaar { get; set; }
        public bool ContactGegevensLORVIREXZichtbaar { get; set; }
        public bool ExterneHulpVerlenersZichtbaar { get; set; }

        public int TimesRendered { get; set; }
        public bool MobileAppBoodschapGetoond { get; set; }

        /// <summary>Time of the user's last click or key press (UTC).</summary>
        public DateTime LastActivity { get; private set; } = DateTime.UtcNow;

        public event Action OnChange;
        public event EventHandler<AddMenuItemsEventArgs> ExtraMenuItemsRequested;

        public void SetCurrentUser(UserConsumer user)
        {
            CurrentUser = user;
            NotifyStateChanged();
        }

        public void SetCurrentAdminUser(AdminConsumer adminUser)
        {
            CurrentAdminUser = adminUser;
            NotifyStateChanged();
        }

        public void SetCurrentPatient(FullPatient patient)
        {
            CurrentPatient = patient;
            NotifyStateChanged();
        }

        public void SetCurrentDivision(FullDivisionName division)
        {
            CurrentDivision = division;
            NotifyStateChanged();
        }

        public void SetPageTitle(string title)
        {
            CurrentPageTitle = title;
            NotifyStateChanged();
        }

        public void ResetPatient() => SetCurrentPatient(null);

        /// <summary>Signs out without an OIDC client: forgets the user, the admin, the division and the patient.</summary>
        public void LogoutDummy()
        {
            CurrentUser = null;
            CurrentAdminUser = null;
            CurrentDivision = null;
            CurrentPatient = null;
            NotifyStateChanged();
        }

        public void NotifyActivity() => LastActivity = DateTime.UtcNow;

        /// <summary>Asks the menu to add items under the item with id parentId.</summary>
        public void AddSubmenuItems(object sender, List<HomeMenuItem> menuItems, string parentId) =>
            ExtraMenuItemsRequested?.Invoke(sender, new AddMenuItemsEventArgs(menuItems, parentId));

        private void NotifyStateChanged() => OnChange?.Invoke();
    }
}
