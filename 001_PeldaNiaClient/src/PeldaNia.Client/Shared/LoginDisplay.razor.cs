/*
 * Shows the sign-in state in the navigation bar through AuthorizeView: a greeting and a Sign Out
 * button for an authenticated user, otherwise a Sign In link. Signing out first records a sign-out
 * state and then sends the browser to the authentication logout route, with the app's base address
 * as the return URL.
 */
using PeldaNia.Client.Extensions;
using PeldaNia.Client.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.WebAssembly.Authentication;
using Microsoft.AspNetCore.Components.WebAssembly.Hosting;

namespace PeldaNia.Client.Shared
{
    public partial class LoginDisplay : ComponentBase
    {
        [Inject] private IWebAssemblyHostEnvironment HostEnvironment { get; set; }
        [Inject] private SignOutSessionStateManager SignOutManager { get; set; }
        [Inject] private NavigationManager Navigation { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<AuthorizeView>(0);
            // AuthorizeView calls this fragment with the current authentication state, and the
            // greeting shows whatever GetFirstName returns for the user's identity.
            builder.AddAttribute(1, "Authorized", (RenderFragment<AuthenticationState>)(context => authorizedBuilder =>
            {
                authorizedBuilder.OpenElement(2, "div");
                authorizedBuilder.AddAttribute(3, "class", "navbar-text");
                authorizedBuilder.AddAttribute(4, "style", "padding-right:10px");
                authorizedBuilder.AddContent(5, "Hello, ");
                authorizedBuilder.AddContent(6, context.User.Identity.GetFirstName());
                authorizedBuilder.AddContent(7, "!");
                authorizedBuilder.CloseElement();
                authorizedBuilder.AddMarkupContent(8, "\r\n        ");
                authorizedBuilder.OpenElement(9, "a");
                authorizedBuilder.AddAttribute(10, "class", "sign-in btn btn-outline-light py-1 px-4 my-sm-0");
                authorizedBuilder.AddAttribute(11, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, BeginLogout));
                authorizedBuilder.AddContent(12, "Sign Out");
                authorizedBuilder.CloseElement();
            }));
            builder.AddAttribute(13, "NotAuthorized", (RenderFragment<AuthenticationState>)(context => notAuthorizedBuilder =>
            {
                // A plain link to the authentication login route, so signing in needs no event
                // handler in this component.
                notAuthorizedBuilder.AddMarkupContent(14, "<a href=\"authentication/login\" class=\"sign-in btn btn-outline-light py-1 px-4 my-sm-0\">Sign In</a>");
            }));
            builder.CloseComponent();
        }

        private async Task BeginLogout(MouseEventArgs args)
        {
            // The sign-out state has to be stored before navigating, because the logout route
            // checks it to confirm that the app started the sign-out, and without it the logout
            // request is not accepted as valid.
            await SignOutManager.SetSignOutState();
            // EscapeDataString percent-encodes the colon and slashes of the base address, so the
            // whole address travels as one query value.
            Navigation.NavigateTo($"authentication/logout?returnUrl={Uri.EscapeDataString(HostEnvironment.BaseAddress)}");
        }
    }
}
