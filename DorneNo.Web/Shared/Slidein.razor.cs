/*
 * Renders a slide-in panel: a clickable overlay, a header with title, optional text and a close
 * link, and the caller's ChildContent. The wrapper's id is TargetedLink, so links aimed at that
 * fragment can address the panel. Closing works one of two ways. Without an OnCloseClicked
 * callback, the overlay and the X are AnchorLink components pointing at "#main". With a callback,
 * they are plain anchors to the current page path plus "#main" that also invoke it.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using DorneNo.Web.wwwroot.Resources;
using System.Threading.Tasks;
#pragma warning disable CS8618

namespace DorneNo.Web.Shared
{
    public class Slidein : ComponentBase
    {
        [Parameter]
        public string TargetedLink { get; set; }
        /// <summary>
        /// The default comes from the resource class when the component is created, and a parent
        /// parameter replaces it.
        /// </summary>
        [Parameter]
        public string HeaderTitle { get; set; } = AppResources.FeedbackTitelLabel;
        [Parameter]
        public string HeaderText { get; set; } = "";
        [Parameter]
        public string ExtraClasses { get; set; } = "";
        [Parameter]
        public RenderFragment ChildContent { get; set; }

        [Parameter]
        public EventCallback OnCloseClicked { get; set; }

        /// <summary>
        /// Wrapped so it can be passed to EventCallback.Factory.Create as a Task-returning handler.
        /// </summary>
        private Task InvokeOnCloseClicked()
        {
            return OnCloseClicked.InvokeAsync();
        }

        [Inject]
        private NavigationManager _navigationManager { get; set; }
        [Inject]
        private IStringLocalizer<AppResources> _translator { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "slide-in-wrapper");
            builder.AddAttribute(2, "id", TargetedLink);

            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "slide-in-overlay");
            // HasDelegate is false when the parent bound no OnCloseClicked, which decides the
            // close style for both the overlay here and the X link below.
            if (!OnCloseClicked.HasDelegate)
            {
                builder.OpenComponent<AnchorLink>(5);
                builder.AddAttribute(6, "class", "full-area");
                builder.AddAttribute(7, "href", "#main");
                builder.CloseComponent();
            }
            else
            {
                builder.OpenElement(8, "a");
                builder.AddAttribute(9, "class", "full-area");
                // Built from GetRelativeUri so the link stays on the current page, because
                // relative hrefs resolve against the app's base URI.
                builder.AddAttribute(10, "href", GetRelativeUri() + "#main");
                builder.AddAttribute(11, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, InvokeOnCloseClicked));
                builder.CloseElement();
            }
            builder.CloseElement();

            builder.OpenElement(12, "section");
            // ExtraClasses defaults to an empty string, leaving "slide-in full-height " with a
            // trailing space.
            builder.AddAttribute(13, "class", "slide-in full-height " + ExtraClasses);

            builder.OpenElement(14, "header");
            builder.OpenElement(15, "h2");
            builder.AddContent(16, HeaderTitle);
            builder.CloseElement();
            if (!string.IsNullOrEmpty(HeaderText))
            {
                builder.OpenElement(17, "p");
                // Wrapped in MarkupString, so HeaderText is inserted as raw markup and any tags in
                // it render as HTML instead of being encoded.
                builder.AddContent(18, new MarkupString(HeaderText));
                builder.CloseElement();
            }

            var closeLabel = _translator["SluitenLabel"].Value;
            if (!OnCloseClicked.HasDelegate)
            {
                builder.OpenComponent<AnchorLink>(19);
                builder.AddAttribute(20, "href", "#main");
                builder.AddAttribute(21, "aria-label", closeLabel);
                builder.AddAttribute(22, "ChildContent", (RenderFragment)(content => content.AddContent(0, "X")));
                builder.CloseComponent();
            }
            else
            {
                builder.OpenElement(23, "a");
                builder.AddAttribute(24, "href", GetRelativeUri() + "#main");
                builder.AddAttribute(25, "aria-label", closeLabel);
                builder.AddAttribute(26, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, InvokeOnCloseClicked));
                builder.AddContent(27, "X");
                builder.CloseElement();
            }
            builder.CloseElement();

            // The caller's content goes inside the section, after the header.
            builder.AddContent(28, ChildContent);
            builder.CloseElement();

            builder.CloseElement();
        }

        private string GetRelativeUri()
        {
            var result = _navigationManager.Uri.Substring(_navigationManager.BaseUri.Length);
            if (result.Contains('#'))
            {
                result = result.Substring(0, result.IndexOf('#'));
            }
            return result;
        }
    }
}
