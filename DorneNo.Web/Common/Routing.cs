/*
 * Builds the navigation menu held in MenuItems and raises OnChange after each rebuild or extension
 * so subscribers can redraw. CreateMenu turns the dossier sections fetched for a patient into
 * entries in a fixed order, starting with the home entry, which is always enabled. CreateAdminMenu
 * instead fills the list with admin pages chosen by division and returns the route to open first.
 * AddSubmenuItems inserts entries right below an existing one. MenuItems has no initial value, so
 * one of the Create methods must run before AddSubmenuItems. The constant keys serve both as route
 * segments and as lowercase ids matched against section ids.
 */
using DorneNo.Model;
using DorneNo.Web.wwwroot.Resources;

namespace DorneNo.Web.Common
{
    public class Routing
    {
        //Routing keys
        public const string HomePageKey = "dashboard";
        /// <summary>
        /// These keys name pages reached outside the menus built here; neither Create method adds
        /// them.
        /// </summary>
        public const string DoctorHomePageKey = "selectpatient";
        public const string DummyLoginPageKey = "dummylogin";
        public const string HoedanigheidPageKey = "selectrole";

        /// <summary>
        /// Section keys are lowercase because CreateMenu compares them with lowercased section ids;
        /// a key containing an uppercase letter would never match.
        /// </summary>
        public const string ZorgPageKey = "zorgen";
        public const string ParametersPageKey = "parameters";
        public const string ObservatiesPageKey = "observaties";
        public const string DocumentenPageKey = "verslagen";
        public const string AllergieenPageKey = "allergieen";
        /// <summary>
        /// In this class it acts as a route prefix: the wondzorg and infuustherapie entries open
        /// below it, e.g. zorgdossier/infuustherapie.
        /// </summary>
        public const string ZorgDossierPageKey = "zorgdossier";
        public const string LoginPageKey = "login";
        public const string WondzorgPageKey = "wondzorg";
        public const string MedicatieSchemaPageKey = "medicatie_info";
        public const string AlgemeneInformatiePageKey = "algemene_info";
        public const string DiabetesPageKey = "diabetes";
        public const string InfuustherapiePageKey = "infuustherapie";
        /// <summary>
        /// Both the profiel_patient and the profiel_arts sections map to this single menu entry.
        /// </summary>
        public const string KatzAndWeckxPageKey = "profiel_patient";
        /// <summary>
        /// One menu entry stands for three sections: contactpersonen,
        /// contactpersonen_toegang_beheer and externe_hulpverleners.
        /// </summary>
        public const string ContactPageKey = "contactgegevens_lorvirex";
        public const string ContactPersonenPageKey = "contactpersonen";
        public const string ContactHulpverlenersPageKey = "externe_hulpverleners";
        public const string FeedbackPageKey = "feedback";
        public const string MeldEenProbleemPageKey = "probleem_melden";
        public const string UitZorgPageKey = "status_uit_zorg";
        public const string PlanningPageKey = "planning";

        public const string GeenGegevensPageKey = "geengegevens";

        /// <summary>
        /// Admin keys include the beheer/ segment and are used whole, both as menu ids and as the
        /// route CreateAdminMenu returns.
        /// </summary>
        public const string AdminDivisiePageKey = "beheer/divisie";
        public const string AdminGebruikersbeheerPageKey = "beheer/gebruikersbeheer";
        public const string AdminZiekenhuisbeheerPageKey = "beheer/ziekenhuisbeheer";
        public const string AdminOrganisatiesbeheerPageKey = "beheer/organisatiesbeheer";
        public const string AdminToegangsrechtenPageKey = "beheer/toegangsrechten";
        public const string AdminSecurityTokensPageKey = "beheer/securitytokens";
        public const string AdminAuditLogsPageKey = "beheer/auditlogs";
        public const string AdminBreakTheGlassPageKey = "beheer/breaktheglass";
        public const string AdminFeedbackbeheerPageKey = "beheer/feedback";
        public const string AdminCheckAlivePageKey = "beheer/checkalive";

        /// <summary>
        /// The Create methods replace the whole list, while AddSubmenuItems changes it in place;
        /// external code can read it but not reassign it.
        /// </summary>
        public List<HomeMenuItem> MenuItems { get; private set; }

        /// <summary>
        /// Nullable because it may have no subscribers; NotifyStateChanged then does nothing.
        /// </summary>
        public event Action? OnChange;

        private void NotifyStateChanged() => OnChange?.Invoke();

        /// <summary>
        /// Menu order follows the order of the if blocks below, not the order of the sections in
        /// the list. A page with no matching section gets no entry. A matched section with
        /// DataAvailable false gives a visible but disabled entry. Ids are lowercased before
        /// comparing, so "Zorgen" still matches; a section with a null Id would throw.
        /// </summary>
        public void CreateMenu(List<DossierOnderdeel> dossiers)
        {
            MenuItems = new List<HomeMenuItem>
            {
                new HomeMenuItem { Id = Routing.HomePageKey, Title = AppResources.StartPaginaMenu, IsEnabled = true }
            };

            // Any guards the First call, which would otherwise throw on no match. When ids repeat,
            // First takes the earliest section in list order.
            if (dossiers.Any(c => c.Id.ToLower() == Routing.ZorgPageKey))
            {
                var dossier = dossiers.First(c => c.Id.ToLower() == Routing.ZorgPageKey);
                MenuItems.Add(new HomeMenuItem { Id = Routing.ZorgPageKey, Title = AppResources.ZorgenMenu, IsEnabled = dossier.DataAvailable });
            }

            // Either section id produces the same Parameters entry. If both are present, the one
            // listed first decides IsEnabled, e.g. parameters_input (false) before parameters
            // (true) gives a disabled entry.
            if (dossiers.Any(c => c.Id.ToLower() == Routing.ParametersPageKey || c.Id.ToLower() == "parameters_input"))
            {
                var dossier = dossiers.First(c => c.Id.ToLower() == Routing.ParametersPageKey || c.Id.ToLower() == "parameters_input");
                MenuItems.Add(new HomeMenuItem { Id = Routing.ParametersPageKey, Title = AppResources.ParametersMenu, IsEnabled = dossier.DataAvailable });
            }

            if (dossiers.Any(c => c.Id.ToLower() == Routing.ObservatiesPageKey))
            {
                var dossier = dossiers.First(c => c.Id.ToLower() == Routing.ObservatiesPageKey);
                MenuItems.Add(new HomeMenuItem { Id = Routing.ObservatiesPageKey, Title = AppResources.ObservatiesLabel, IsEnabled = dossier.DataAvailable });
            }

            if (dossiers.Any(c => c.Id.ToLower() == Routing.AllergieenPageKey))
            {
                var dossier= dossiers.First(c => c.Id.ToLower() == Routing.AllergieenPageKey);
                MenuItems.Add(new HomeMenuItem { Id = Routing.AllergieenPageKey, Title = AppResources.AllergieenLabel, IsEnabled = dossier.DataAvailable });
            }

            if (dossiers.Any(c => c.Id.ToLower() == Routing.MedicatieSchemaPageKey))
            {
                var dossier= dossiers.First(c => c.Id.ToLower() == Routing.MedicatieSchemaPageKey);
                MenuItems.Add(new HomeMenuItem { Id = Routing.MedicatieSchemaPageKey, Title = AppResources.MedicatieMenu, IsEnabled = dossier.DataAvailable });
            }

            // Like Parameters, ingeplande_zorgen is an alternative id for the planning entry.
            if (dossiers.Any(c => c.Id.ToLower() == Routing.PlanningPageKey || c.Id.ToLower() == "ingeplande_zorgen"))
            {
                var dossier = dossiers.First(c => c.Id.ToLower() == Routing.PlanningPageKey || c.Id.ToLower() == "ingeplande_zorgen");
                MenuItems.Add(new HomeMenuItem { Id = Routing.PlanningPageKey, Title = AppResources.PlanningMenu, IsEnabled = dossier.DataAvailable });
            }
            
            if (dossiers.Any(c => c.Id.ToLower() == Routing.WondzorgPageKey))
            {
                var dossier = dossiers.First(c => c.Id.ToLower() == Routing.WondzorgPageKey);
                // This entry routes to zorgdossier/wondzorg/main rather than to the bare key.
                MenuItems.Add(new HomeMenuItem { Id = $"{Routing.ZorgDossierPageKey}/{Routing.WondzorgPageKey}/main", Title = AppResources.WondzorgMenu, IsEnabled = dossier.DataAvailable });
            }

            if (dossiers.Any(c => c.Id.ToLower() == Routing.InfuustherapiePageKey))
            {
                var dossier = dossiers.First(c => c.Id.ToLower() == Routing.InfuustherapiePageKey);
                // Routes to zorgdossier/infuustherapie.
                MenuItems.Add(new HomeMenuItem { Id = $"{Routing.ZorgDossierPageKey}/{Routing.InfuustherapiePageKey}", Title = AppResources.InfuustherapieMenu, IsEnabled = dossier.DataAvailable });
            }

            if (dossiers.Any(c => c.Id.ToLower() == Routing.KatzAndWeckxPageKey || c.Id.ToLower() == "profiel_arts"))
            {
                var dossier = dossiers.First(c => c.Id.ToLower() == Routing.KatzAndWeckxPageKey || c.Id.ToLower() == "profiel_arts");
                MenuItems.Add(new HomeMenuItem { Id = Routing.KatzAndWeckxPageKey, Title = AppResources.KatzAndWekxMenu, IsEnabled = dossier.DataAvailable });
            }

            if (dossiers.Any(c => c.Id.ToLower() == Routing.DocumentenPageKey))
            {
                var dossier = dossiers.First(c => c.Id.ToLower() == Routing.DocumentenPageKey);
                MenuItems.Add(new HomeMenuItem { Id = Routing.DocumentenPageKey, Title = AppResources.DocumentenMenu, IsEnabled = dossier.DataAvailable });
            }

            if (dossiers.Any(c => c.Id.ToLower() == Routing.AlgemeneInformatiePageKey))
            {
                var dossier = dossiers.First(c => c.Id.ToLower() == Routing.AlgemeneInformatiePageKey);
                MenuItems.Add(new HomeMenuItem { Id = Routing.AlgemeneInformatiePageKey, Title = AppResources.AlgemeneInformatieMenu, IsEnabled = dossier.DataAvailable });
            }

            if (dossiers.Any(c => c.Id.ToLower() == Routing.ContactPersonenPageKey || c.Id.ToLower() == "contactpersonen_toegang_beheer" || c.Id.ToLower() == Routing.ContactHulpverlenersPageKey))
            {
                // Sorting by DataAvailable descending puts sections that have data first, so the
                // entry is enabled if any of the three sections has data. For example,
                // contactpersonen false plus externe_hulpverleners true gives an enabled entry.
                var dossier = dossiers.FindAll(c => c.Id.ToLower() == Routing.ContactPersonenPageKey || c.Id.ToLower() == "contactpersonen_toegang_beheer" || c.Id.ToLower() == Routing.ContactHulpverlenersPageKey).OrderByDescending(x=> x.DataAvailable).First();
                MenuItems.Add(new HomeMenuItem { Id = Routing.ContactPageKey, Title = AppResources.ContactgegevensLabel, IsEnabled = dossier.DataAvailable });
            }

            if (dossiers.Any(c => c.Id.ToLower() == Routing.UitZorgPageKey))
            {
                var dossier = dossiers.First(c => c.Id.ToLower() == Routing.UitZorgPageKey);
                MenuItems.Add(new HomeMenuItem { Id = Routing.UitZorgPageKey, Title = AppResources.UitZorgMenu, IsEnabled = dossier.DataAvailable });
            }

            if (dossiers.Any(c => c.Id.ToLower() == Routing.FeedbackPageKey))
            {
                var dossier = dossiers.First(c => c.Id.ToLower() == Routing.FeedbackPageKey);
                MenuItems.Add(new HomeMenuItem { Id = Routing.FeedbackPageKey, Title = AppResources.FeedbackMenu, IsEnabled = dossier.DataAvailable });
            }

            if (dossiers.Any(c => c.Id.ToLower() == Routing.MeldEenProbleemPageKey))
            {
                var dossier = dossiers.First(c => c.Id.ToLower() == Routing.MeldEenProbleemPageKey);
                MenuItems.Add(new HomeMenuItem { Id = Routing.MeldEenProbleemPageKey, Title = AppResources.MeldEenProbleemMenu, IsEnabled = dossier.DataAvailable });
            }

            // Raised once, after the list is complete, so subscribers never see a half-built menu.
            NotifyStateChanged();
        }

        /// <summary>
        /// Only the exact, case-sensitive value "FED" gets the short two-entry menu; any other
        /// division, including null, gets the full nine-entry menu. Unlike CreateMenu, there is no
        /// home entry.
        /// </summary>
        public string CreateAdminMenu(string division)
        {
            if (division == "FED")
            {
                MenuItems = new List<HomeMenuItem>
                {
                    new HomeMenuItem { Id = Routing.AdminZiekenhuisbeheerPageKey, Title = AppResources.ZiekenhuisWebserviceMenu, IsEnabled = true },
                    new HomeMenuItem { Id = Routing.AdminOrganisatiesbeheerPageKey, Title =  AppResources.OrganisatieWebserviceMenu, IsEnabled = true }
                };

                //eerste item in de lijst opent bij navigateren
                NotifyStateChanged();
                // This return must match the first entry above; keep them in step if the order
                // changes.
                return Routing.AdminZiekenhuisbeheerPageKey;
            }

            MenuItems = new List<HomeMenuItem>
            {
                new HomeMenuItem { Id = Routing.AdminGebruikersbeheerPageKey, Title = AppResources.GebruikersbeheerMenu, IsEnabled = true },
                new HomeMenuItem { Id = Routing.AdminZiekenhuisbeheerPageKey, Title = AppResources.ZiekenhuisWebserviceMenu, IsEnabled = true },
                new HomeMenuItem { Id = Routing.AdminOrganisatiesbeheerPageKey, Title = AppResources. OrganisatieWebserviceMenu, IsEnabled = true },
                new HomeMenuItem { Id = Routing.AdminBreakTheGlassPageKey, Title = AppResources.BreakTheGlassMenu, IsEnabled = true },
                new HomeMenuItem { Id = Routing.AdminToegangsrechtenPageKey, Title = AppResources.ToegangsrechtenMenu, IsEnabled = true },
                new HomeMenuItem { Id = Routing.AdminAuditLogsPageKey, Title = AppResources.AuditLogsMenu, IsEnabled = true },
                new HomeMenuItem { Id = Routing.AdminSecurityTokensPageKey, Title = AppResources.SecurityTokensMenu, IsEnabled = true },
                new HomeMenuItem { Id = Routing.AdminFeedbackbeheerPageKey, Title = AppResources.FeedbackbeheerMenu, IsEnabled = true },
                new HomeMenuItem { Id = Routing.AdminCheckAlivePageKey, Title = AppResources.CheckAlivebeheerMenu, IsEnabled = true }
            };

            //eerste item in de lijst opent bij navigateren
            NotifyStateChanged();
            // Matches the first entry of the full list.
            return Routing.AdminGebruikersbeheerPageKey;
        }

        /// <summary>
        /// Throws if parentId is null, or if no entry's Id equals its lowercased form, because
        /// First finds nothing. Parent ids with uppercase letters therefore can never be found.
        /// </summary>
        public void AddSubmenuItems(List<HomeMenuItem> menuItems, string parentId)
        {
            parentId = parentId.ToLower();
            // IndexOf finds the position of the first entry whose Id matches.
            var index = MenuItems.IndexOf(MenuItems.First(c => c.Id == parentId));

            foreach (var menuItem in menuItems)
            {
                // Items whose Id is already in the menu are skipped, so calling this twice adds
                // nothing new. A skipped item does not move index. For example, with the parent at
                // 2 and items A and B, both new, A goes to 3 and B to 4; if A already exists, B
                // goes to 3.
                if (!MenuItems.Any(x => x.Id == menuItem.Id))
                {
                    // Changes the caller's objects: every inserted item is forced to be an enabled
                    // submenu, whatever values it had.
                    menuItem.IsSubMenu = true;
                    menuItem.IsEnabled = true;
                    // Pre-increment puts each item right after the previous one, keeping the given
                    // order below the parent.
                    MenuItems.Insert(++index, menuItem);
                }
            }
            NotifyStateChanged();
        }
    }
}
