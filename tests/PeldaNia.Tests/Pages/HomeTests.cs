/*
 * Checks that the home page lists the upcoming events and that choosing one opens its registration
 * for the event's first day.
 */
using Bunit;
using Index = PeldaNia.Client.Pages.Index;

namespace PeldaNia.Tests.Pages;

public class HomeTests(StandInServer server) : PageTest(server)
{
    [Fact]
    public void Lists_the_upcoming_events_and_opens_one()
    {
        var page = Render<Index>();
        page.WaitForAssertion(() => Assert.Contains("Harbor Run 2031", page.Markup));

        // Each event is drawn as a div with the button role, so the click goes there.
        page.Find("div[role=button]").Click();

        page.WaitForAssertion(() => Assert.EndsWith("/register/1?day=101", Navigation.Uri));
    }
}
