/*
 * Opens the teams page for the participant that RegistrationSteps stores, picks Join a Team or
 * Create a Team, and fills the form with bUnit's synchronous events. A successful join,
 * search-and-join or create ends on the donations uri with the choice stored on the participant.
 * The refusals stay on the teams uri and show their error in the validation summary.
 */
using Bunit;
using PeldaNia.Client.Pages;

namespace PeldaNia.Tests.Pages;

public class TeamsTests(StandInServer server) : PageTest(server)
{
    /// <summary>
    /// Continue marks the page as loaded. The action is picked by its exact trimmed text among the
    /// role=button divs, and Single fails unless exactly one div matches.
    /// </summary>
    private IRenderedComponent<RegistrationTeams> Open(string action)
    {
        var page = this.OpenForParticipant<RegistrationTeams>("teams", "Continue");
        page.FindAll("div[role=button]").Single(d => d.TextContent.Trim() == action).Click();
        return page;
    }

    [Fact]
    public void Joins_a_team_with_its_password_and_goes_on_to_donations()
    {
        var page = Open("Join a Team");
        page.Find("#teamsList").Change("42");
        page.Find("input[type=password]").Change("hoot2031");
        page.Find("form").Submit();

        page.WaitForAssertion(() => Assert.EndsWith("/donations/1?day=101&index=0", Navigation.Uri));
        var stored = this.StoredParticipant();
        Assert.Equal((42, "Night Owls", true), (stored.TeamId, stored.TeamName, stored.IsValidatedTeams));
    }

    [Fact]
    public void Joins_a_team_found_with_the_search_box_under_its_name()
    {
        var page = Open("Join a Team");
        // After typing, the team is picked by its name from the role=button divs, the same way the
        // actions are.
        page.Find("input[placeholder='Search by team name']").Input("owl");
        page.FindAll("div[role=button]").Single(d => d.TextContent.Trim() == "Night Owls").Click();
        page.Find("input[type=password]").Change("hoot2031");
        page.Find("form").Submit();

        page.WaitForAssertion(() => Assert.EndsWith("/donations/1?day=101&index=0", Navigation.Uri));
        var stored = this.StoredParticipant();
        Assert.Equal((42, "Night Owls"), (stored.TeamId, stored.TeamName));
    }

    [Fact]
    public void Creates_a_team_in_a_category()
    {
        var page = Open("Create a Team");
        page.Find("#categoryList").Change("52");
        page.Find("input[maxlength='32']").Change("Sea Gulls");
        page.Find("form").Submit();

        page.WaitForAssertion(() => Assert.EndsWith("/donations/1?day=101&index=0", Navigation.Uri));
        var stored = this.StoredParticipant();
        Assert.Equal(("Sea Gulls", 52, "Friends & Family"), (stored.CreatedTeamName, stored.CreatedTeamCategoryId, stored.CreatedTeamCategoryName));
    }

    [Theory]
    [InlineData("Join a Team", "#teamsList", "42", "input[type=password]", "hoot", "Your password is incorrect.")]
    [InlineData("Join a Team", "#teamsList", "0", "#teamsList", "0", "You must select a team.")]
    [InlineData("Create a Team", "#categoryList", "52", "input[maxlength='32']", "Night Owls", "Team name already in use.")]
    [InlineData("Create a Team", "#categoryList", "0", "input[maxlength='32']", "Sea Gulls", "You must select a category.")]
    public void Refuses_a_wrong_password_or_a_missing_or_taken_choice(string action, string select, string value, string input, string text, string error)
    {
        var page = Open(action);
        page.Find(select).Change(value);
        page.Find(input).Change(text);
        page.Find("form").Submit();

        // Polled, because the error shows only after the submit's work has rendered.
        page.WaitForAssertion(() => Assert.Contains(error, page.Find(".validation-errors").TextContent));
        Assert.EndsWith("/teams/1?day=101&index=0", Navigation.Uri);
    }
}
