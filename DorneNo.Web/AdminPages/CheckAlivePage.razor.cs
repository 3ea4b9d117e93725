using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using DorneNo.Model;
using DorneNo.Services;
using DorneNo.Web.Common;
using System.Diagnostics;

namespace DorneNo.Web.AdminPages
{
    /// <summary>
    /// Admin-only page; users without an admin session are sent to the admin login.
    /// </summary>
    [Route("/BEHEER/CHECKALIVE")]
    public class CheckAlivePage : ComponentBase
    {
        [Inject] private NavigationManager _navigationManager { get; set; }
        [Inject] private ICheckAliveService CheckAliveService { get; set; }
        [Inject] private AppState AppState { get; set; }
        private List<CheckAlive> CheckAlives { get; set; }
        /// <summary>
        /// One stopwatch shared by every call; this only works because the divisions are checked
        /// one after another, never in parallel.
        /// </summary>
        private Stopwatch stopWatch = new Stopwatch();

        /// <summary>
        /// Toont per divisie de status van de databank, of een foutmelding als er geen verbinding was.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.AddMarkupContent(0, "<h3>\r\n    Check Alive Response\r\n</h3>");
            // Only the heading renders until the first initialisation has created the list.
            if (CheckAlives == null)
            {
                return;
            }

            foreach (var checkAlive in CheckAlives)
            {
                // Sequence numbers are fixed per branch and leave room for the helpers, which use
                // sequence to sequence+3, so the diff sees a stable tree on each render.
                if (checkAlive.Status)
                {
                    builder.AddMarkupContent(1, "<br>");
                    // The header helper takes sequences 2 to 4; the list starts at 6 so they do
                    // not overlap.
                    AddDatabaseHeader(builder, 2, checkAlive.Division.FullName);
                    builder.OpenElement(6, "ul");
                    builder.AddMarkupContent(7, "<li>status: SUCCESS</li>");
                    AddListItem(builder, 8, "database name: ", checkAlive.DbName);
                    AddListItem(builder, 12, "server time: ", checkAlive.ServerTime);
                    AddListItem(builder, 16, "execution time (database call): ", checkAlive.ExecutionTime, " ms");
                    AddListItem(builder, 21, "execution time (roundtrip): ", checkAlive.RoundTripTime, " ms");
                    builder.CloseElement();
                }
                else
                {
                    builder.AddMarkupContent(26, "<br>");
                    AddDatabaseHeader(builder, 27, checkAlive.Division.FullName);
                    builder.AddMarkupContent(31, "<ul><li>status: Could not connect to the database</li></ul>");
                }
            }
        }

        /// <summary>
        /// Uses sequence, sequence+1 and sequence+2; callers must leave three numbers free.
        /// </summary>
        private static void AddDatabaseHeader(RenderTreeBuilder builder, int sequence, string divisionName)
        {
            builder.OpenElement(sequence, "h4");
            builder.AddContent(sequence + 1, "Database: ");
            builder.AddContent(sequence + 2, divisionName);
            builder.CloseElement();
        }

        /// <summary>
        /// Uses up to four sequence numbers, from sequence to sequence+3, even when there is no
        /// suffix.
        /// </summary>
        private static void AddListItem(RenderTreeBuilder builder, int sequence, string label, object value, string suffix = null)
        {
            builder.OpenElement(sequence, "li");
            builder.AddContent(sequence + 1, label);
            builder.AddContent(sequence + 2, value);
            if (suffix != null)
            {
                builder.AddContent(sequence + 3, suffix);
            }
            builder.CloseElement();
        }

        /// <summary>
        /// Haalt bij het initialiseren van de pagina de gegevens op voor het ophalen van de check alive gegevens.
        /// En roept de methode GetCheckAlive aan om de check alive gegevens op te halen
        /// </summary>
        /// <returns></returns>
        protected override async Task OnInitializedAsync()
        {
            // Als de huidige gebruiker niet aangemeld is als admin, dan doorsturen naar de inlogpagina
            if (AppState.CurrentAdminUser == null)
            {
                _navigationManager.NavigateTo("/login?role=admin", true);
                return;
            }
            // Starts a fresh list on every initialisation, so results from an earlier run are not
            // kept.
            CheckAlives = new List<CheckAlive>();
            // Check alive gegevens ophalen voor alle beschikbare divisies
            foreach (var division in AppState.Divisions)
            {
                // Awaited one at a time; the shared stopwatch would give wrong round-trip times if
                // these calls overlapped.
                await GetCheckAlive(division);
            }

            // The driver database is checked in addition to the divisions and is always listed
            // last.
            var driverDivision = new FullDivisionName("driver", "Driver");
            await GetCheckAlive(driverDivision);
        }

        /// <summary>
        /// Haalt de checkalive-gegevens op voor de opgegeven divisie en voegt ze toe aan de check alive lijst.
        /// </summary>
        /// <param name="division">De te controleren divisie.</param>
        /// <returns>Een Task die de asynchrone bewerking vertegenwoordigt.</returns>
        private async Task GetCheckAlive(FullDivisionName division)
        {
            // Reset before Start clears the time from the previous division.
            stopWatch.Reset();
            stopWatch.Start();
            try
            {
                // Haal check-alive gegevens voor de huidige divisie op
                var checkAlive = await CheckAliveService.FetchCheckAlive(division.Name);
                // A null result adds no row, so that division is left off the page with no failure
                // shown.
                if (checkAlive != null)
                {
                    checkAlive.Division = division;
                    // Read before the stopwatch stops, so the time covers the service call only,
                    // in milliseconds.
                    checkAlive.RoundTripTime = stopWatch.ElapsedMilliseconds;
                    checkAlive.Status = true;
                    CheckAlives.Add(checkAlive);
                }
            }
            catch (Exception)
            {
                // Any exception is shown as a failed connection for this division; details of the
                // error are dropped.
                var checkAlive = new CheckAlive();
                checkAlive.Division = division;
                checkAlive.Status = false;
                CheckAlives.Add(checkAlive);
            }
            finally
            {
                stopWatch.Stop();
            }
        }
    }
}
