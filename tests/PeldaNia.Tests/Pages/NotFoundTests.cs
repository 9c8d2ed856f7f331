/*
 * Renders the whole App at a path and checks its fallback screens: an unknown route whose Return
 * Home button leads to the home page, a receipt for a charge the server does not know, and the
 * Clear page emptying local storage and navigating home. The constructor adds the sign-in services
 * from SignInTests on top of those PageTest registers.
 */
using Bunit;
using PeldaNia.Client;
using PeldaNia.Client.Pages;

namespace PeldaNia.Tests.Pages;

public class NotFoundTests : PageTest
{
    public NotFoundTests(StandInServer server) : base(server) => SignInTests.AddSignIn(Services);

    private IRenderedComponent<App> Open(string path)
    {
        // Navigating before Render lets App's router see the target path on its first render.
        Navigation.NavigateTo(path);
        return Render<App>();
    }

    [Fact]
    public void An_unknown_route_shows_Oops_whose_link_goes_home()
    {
        var app = Open("/no/such/page");
        Assert.Contains("Oops!", app.Markup);

        app.FindAll("button").Single(b => b.TextContent == "Return Home").Click();

        app.WaitForAssertion(() => Assert.Contains("Harbor Run 2031", app.Markup));
        Assert.Equal("http://localhost/", Navigation.Uri);
    }

    [Fact]
    public void A_receipt_for_an_unknown_charge_shows_the_load_error()
    {
        var app = Open("/chargecomplete/9999");

        app.WaitForAssertion(() => Assert.Contains("There was an error loading transaction.", app.Markup));
    }

    [Fact]
    public void Clear_forgets_the_stored_registration_and_goes_home()
    {
        // Seeded so the empty check below shows that Clear removed both stored models.
        Js.Items["RegistrationModel"] = "{}";
        Js.Items["EventModel"] = "{}";

        Render<Clear>();

        Assert.Empty(Js.Items);
        Assert.Equal("http://localhost/", Navigation.Uri);
    }
}
