/*
 * Renders a fixed "page not found" view, written by hand as a render tree, with a "Return Home"
 * button whose click handler GoHome uses the injected NavigationManager to route to "/".
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace PeldaNia.Client.Shared
{
    /// <summary>
    /// Represents the Oops page.
    /// This page is displayed when the requested page cannot be found.
    /// </summary>
    public class Oops : ComponentBase
    {
        #region Dependency Injection

        /// <summary>
        /// Set by the framework's dependency injection before the component renders; the null!
        /// initializer only silences the nullable warning.
        /// </summary>
        [Inject]
        private NavigationManager NavigationManager { get; set; } = null!;

        #endregion

        #region Rendering

        /// <summary>
        /// Builds the markup of the page.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Sequence numbers 0–12 must stay constant and unique per call site so Blazor's
            // diffing can match frames between renders; this div is closed last, after the
            // paragraph.
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "container text-center mt-5");
            builder.AddMarkupContent(2, "<h1 class=\"display-4 text-danger\">Oops!</h1>\r\n    ");
            builder.AddMarkupContent(3,
                "<p class=\"lead\">We couldn't find the page you're looking for.</p>\r\n    " +
                "<img src=\"/assets/img/404-landing-page.jpg\" alt=\"404 Error\" class=\"img-fluid mb-4\">\r\n    ");
            builder.AddMarkupContent(4,
                "<p class=\"text-muted\">It looks like you've stumbled upon a broken link or a page that no longer exists.</p>\r\n    ");

            builder.OpenElement(5, "p");
            builder.AddAttribute(6, "class", "text-muted");
            builder.AddContent(7, "You can go back to the ");

            builder.OpenElement(8, "button");
            builder.AddAttribute(9, "class", "btn btn-link");
            // Using this as the receiver makes the component re-render after GoHome runs.
            builder.AddAttribute(10, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, GoHome));
            builder.AddContent(11, "Return Home");
            builder.CloseElement();

            builder.AddContent(12, " or contact our support for assistance.");
            builder.CloseElement();

            builder.CloseElement();
        }

        #endregion

        #region Navigation

        /// <summary>
        /// Navigates to the home page.
        /// </summary>
        private void GoHome()
        {
            // forceLoad false keeps navigation client-side without a full reload; replace false
            // adds a browser history entry.
            NavigationManager.NavigateTo("/", false, false);
        }

        #endregion
    }
}
