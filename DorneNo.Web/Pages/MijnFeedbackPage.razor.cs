/*
 * Shows the current patient's feedback messages as a list of cards and loads them in pages. On
 * initialization it sets the page title, sends visitors with no user to the login page, and
 * otherwise has LoadData fetch the first page into Berichten while IsBusy drives the Loading
 * wrapper. BuildRenderTree wraps BuildSection, which shows an empty-state card or an
 * InfiniteScroll around BuildMessageList. When the observer paragraph after the list is reached,
 * LoadMoreItems appends the next page until _hasMoreItems, taken from each PagedResult, turns
 * false.
 */
using Blazored.Toast.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;
using DorneNo.Model.Common;
using DorneNo.Services;
using DorneNo.Web.Common;
using DorneNo.Web.Shared.LoadingIndicator;
using DorneNo.Web.wwwroot.Resources;
using Sve.Blazor.InfiniteScroll.Components;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace DorneNo.Web.Pages
{
    [Route("/FEEDBACK")]
    public class MijnFeedbackPage : ComponentBase
    {
        /// <summary>
        /// Scope attribute added to every element so the isolated CSS rules match. The same literal
        /// also appears inside FeedbackIcon and the observer target markup, so changing it here
        /// means changing those strings too.
        /// </summary>
        private const string ScopeAttribute = "b-t1emwk4vwx";

        private const string FeedbackIcon =
            "<svg xmlns=\"http://www.w3.org/2000/svg\" viewBox=\"64 64 384 384\" width=\"32\" height=\"32\" aria-hidden=\"true\" b-t1emwk4vwx>" +
            "<path d=\"M408 64H96c-22.002 0-32 17.998-32 40v344l64-64h280c22.002 0 40-17.998 40-40V104c0-22.002-17.998-40-40-40zM198.4 242H160v-40h38.4v40zm76.8 0h-38.4v-40h38.4v40zm76.8 0h-38.4v-40H352v40z\" fill=\"currentColor\" b-t1emwk4vwx></path></svg>\r\n                                ";

        /// <summary>
        /// Set from HasMore on each fetch and false by default, so LoadMoreItems does nothing
        /// before LoadData has succeeded.
        /// </summary>
        private bool _hasMoreItems;

        /// <summary>
        /// Stays null until the first fetch succeeds, for example after a redirect or a failed
        /// first load, and BuildSection then renders an empty section.
        /// </summary>
        private List<Model.Message> Berichten;

        [Inject]
        IToastService toastService { get; set; }

        [Inject]
        IStringLocalizer<AppResources> translator { get; set; }

        [Inject]
        AppState AppState { get; set; }

        [Inject]
        NavigationManager NavigationManager { get; set; }

        [Inject]
        IFeedbackService FeedbackService { get; set; }

        /// <summary>
        /// Starts true so the Loading component shows its indicator before OnInitializedAsync
        /// completes.
        /// </summary>
        public bool IsBusy { get; set; } = true;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<Loading>(0);
            builder.AddAttribute(1, "IsLoading", IsBusy);
            // Sequence numbers are fixed per call site, so the renderer can match frames between
            // renders; they must not be computed at runtime.
            builder.AddAttribute(2, "ChildContent", (RenderFragment)BuildSection);
            builder.CloseComponent();
        }

        private void BuildSection(RenderTreeBuilder builder)
        {
            builder.OpenElement(3, "section");
            builder.AddAttribute(4, ScopeAttribute);

            if (Berichten != null)
            {
                if (Berichten.Count == 0)
                {
                    builder.OpenElement(5, "div");
                    builder.AddAttribute(6, "class", "wgkcard");
                    builder.AddAttribute(7, ScopeAttribute);
                    builder.OpenElement(8, "p");
                    builder.AddAttribute(9, ScopeAttribute);
                    builder.AddContent(10, translator["GeenFeedbackLabel"]);
                    builder.CloseElement();
                    builder.CloseElement();
                }
                else
                {
                    builder.OpenComponent<InfiniteScroll>(11);
                    builder.AddAttribute(12, "ObserverTargetId", "observerTarget");
                    // The bool argument is ignored. Every reached event calls LoadMoreItems, which
                    // guards itself with _hasMoreItems.
                    builder.AddAttribute(13, "ObservableTargetReached", EventCallback.Factory.Create<bool>(this, _ => LoadMoreItems()));
                    builder.AddAttribute(14, "ChildContent", (RenderFragment)BuildMessageList);
                    builder.CloseComponent();
                }
            }

            builder.CloseElement();
        }

        private void BuildMessageList(RenderTreeBuilder builder)
        {
            builder.OpenElement(15, "ul");
            builder.AddAttribute(16, "class", "p-0");
            builder.AddAttribute(17, ScopeAttribute);

            foreach (Model.Message message in Berichten)
            {
                builder.OpenElement(18, "li");
                builder.AddAttribute(19, "class", "wgkcard feedback");
                builder.AddAttribute(20, ScopeAttribute);
                builder.AddMarkupContent(21, FeedbackIcon);

                builder.OpenElement(22, "div");
                builder.AddAttribute(23, ScopeAttribute);

                builder.OpenElement(24, "header");
                builder.AddAttribute(25, ScopeAttribute);
                builder.OpenElement(26, "h4");
                builder.AddAttribute(27, "class", "text-info font-weight-bold m-0");
                builder.AddAttribute(28, ScopeAttribute);
                builder.AddContent(29, string.Format(AppResources.FeedbackMessageTitle, message.CreationDateLongString));
                builder.CloseElement();
                builder.CloseElement();

                builder.AddMarkupContent(30, "\r\n                                    ");

                builder.OpenElement(31, "p");
                builder.AddAttribute(32, ScopeAttribute);
                // The cast to MarkupString renders ParsedMessage as HTML instead of encoded text.
                builder.AddContent(33, (MarkupString)message.ParsedMessage);
                builder.CloseElement();

                builder.CloseElement();
                builder.CloseElement();
            }

            builder.CloseElement();
            // The target sits after the closing ul, so it is reached only when the user scrolls
            // past the last loaded message. Its id must match ObserverTargetId.
            builder.AddMarkupContent(34, "\r\n                    <p id=\"observerTarget\" b-t1emwk4vwx></p>");
        }

        protected override async Task OnInitializedAsync()
        {
            AppState.SetPageTitle(translator["FeedbackMenu"]);
            // Returning here skips LoadData, so Berichten stays null. The true argument forces a
            // full page load.
            if (AppState.CurrentUser == null)
            {
                NavigationManager.NavigateTo("/login", true);
                return;
            }

            await LoadData();
        }

        private async Task LoadData()
        {
            try
            {
                IsBusy = true;
                PagedResult<Model.Message> messages = await FeedbackService.FetchMessages(AppState.CurrentPatient.Insz);
                _hasMoreItems = messages.HasMore;
                Berichten = messages.Payload;
            }
            catch (ServiceException)
            {
                // On a ServiceException, Berichten keeps its previous value and a toast is shown.
                // Other exceptions propagate, but the finally block still clears IsBusy.
                toastService.ShowError(translator["ErGingIetsMisOphalenDataError"]);
            }
            finally
            {
                IsBusy = false;
            }
        }

        private async Task LoadMoreItems()
        {
            //if we still have more items to request let's do that
            if (_hasMoreItems == false)
                return;

            try
            {
                // Each id is followed by a semicolon, starting from an empty string. For example,
                // ids 5 and 9 give "5;9;".
                string previouslyFetchedIds = Berichten.Select(c => c.Id).Aggregate(string.Empty, (current, id) => current + id + ";");

                // Berichten.Count serves as the offset of the next page. For example, with 20
                // messages loaded, the request starts at 20.
                PagedResult<Model.Message> messages = await FeedbackService.LoadMore(AppState.CurrentPatient.Insz, Berichten.Count, previouslyFetchedIds);
                _hasMoreItems = messages.HasMore;
                Berichten.AddRange(messages.Payload);
            }
            catch (ServiceException)
            {
                // A failure leaves _hasMoreItems unchanged, so the next reached event tries the
                // same request again.
                toastService.ShowError(translator["ErGingIetsMisOphalenDataError"]);
            }
        }
    }
}
