/*
 * Registers the host environment and sign-out state service that LoginDisplay needs. It checks
 * that an authorized user is greeted by the given_name claim, and that the link navigates to the
 * logout page with the home page as returnUrl. NotFoundTests also calls AddSignIn.
 */
using System.Security.Claims;
using Bunit;
using Microsoft.AspNetCore.Components.WebAssembly.Authentication;
using Microsoft.AspNetCore.Components.WebAssembly.Hosting;
using Microsoft.Extensions.DependencyInjection;
using PeldaNia.Client.Shared;

namespace PeldaNia.Tests.Pages;

public class SignInTests(StandInServer server) : PageTest(server)
{
    // What Program.cs and its WebAssemblyHostBuilder add for LoginDisplay besides the client's services.
    public static void AddSignIn(IServiceCollection services)
    {
        services.AddSingleton<IWebAssemblyHostEnvironment>(new Host());
#pragma warning disable CS0618
        services.AddScoped<SignOutSessionStateManager>();
#pragma warning restore CS0618
    }

    private class Host : IWebAssemblyHostEnvironment
    {
        public string Environment => "Test";
        public string BaseAddress => "http://localhost/";
    }

    [Fact]
    public void Greets_the_user_by_first_name_and_signs_out_through_the_logout_page()
    {
        AddSignIn(Services);
        var user = AddAuthorization();
        user.SetAuthorized("Pat Runner");
        user.SetClaims(new Claim("given_name", "Pat"));

        var display = Render<LoginDisplay>();
        Assert.Contains("Hello, Pat!", display.Markup);
        display.Find("a").Click();

        Assert.Equal("http://localhost/authentication/logout?returnUrl=http%3A%2F%2Flocalhost%2F", Navigation.Uri);
    }
}
