/*
 * Fills in the participant info page, reached through the full App once step one is done, by
 * setting fields and firing events through the RegistrationPageTest helpers. The tests cover a
 * full entry with a GoFundraise charity that goes on to teams, checkbox answers kept and shown
 * again, race age limits, an impossible birth date, and messages for missing or badly sized phone
 * numbers. Further cases cover a participant stored under another day and a page with no
 * participants at all.
 */
using Bunit;
using Microsoft.AspNetCore.Components;
using PeldaNia.Client;

namespace PeldaNia.Tests.Pages;

public class InfoTests(StandInServer server) : RegistrationPageTest(server)
{
    /// <summary>
    /// Sets the birth date to 5 March of the given year, field by field.
    /// </summary>
    private static async Task BirthDateAsync(IRenderedComponent<App> app, string year)
    {
        await Set(app, "#month", "3");
        await Set(app, "#day", "5");
        await Set(app, "#year", year);
    }

    /// <summary>
    /// The pick fires an input event with the id first, then sets the value.
    /// </summary>
    private static async Task PickAsync(IRenderedComponent<App> app, string selector, string id)
    {
        await Fire(app, selector, e => e.InputAsync(new ChangeEventArgs { Value = id }));
        await Set(app, selector, id);
    }

    [Fact]
    public async Task Participant_info_with_a_GoFundraise_charity_goes_on_to_teams()
    {
        var app = await CompleteStepOneAsync();

        await BirthDateAsync(app, "1990");
        await Set(app, "#mobilePhoneNumber", "5550109876");
        await Set(app, "#gender", "1");
        await Set(app, "#address1", "1 Pier Road");
        await Set(app, "#city", "Port Avalon");
        await PickAsync(app, "#state", "1");
        await Set(app, "#zip", "94000");
        await PickAsync(app, "#countryCode", "2");
        // The emergency contact field ids use the spelling "Relationshiop", which the loop has to
        // match.
        foreach (var (field, value) in new[] { ("FirstName", "Lee"), ("LastName", "Runner"), ("Relationshiop", "Spouse"), ("Number", "5550102222") })
            await Set(app, $"#emergencyContact{field}", value);
        await Set(app, "textarea", "Asthma");
        // The textarea is blurred after its text is set, as a user leaving the field would.
        await Fire(app, "textarea", e => e.BlurAsync(new()));
        // The charity is chosen through the autocomplete: a click, typing "ocean", then a
        // mouse-down on the first option shown.
        await Fire(app, ".autocomplete input", e => e.ClickAsync(new()));
        await Fire(app, ".autocomplete input", e => e.InputAsync(new ChangeEventArgs { Value = "ocean" }));
        await Fire(app, "li.option", e => e.MouseDownAsync(new()));
        await Fire(app, "form", e => e.SubmitAsync());

        Eventually(() => Assert.EndsWith("/teams/1?day=101&index=0", Navigation.Uri));
        var p = (await Registration.ReadAll()).Participants.Single();
        // Born 5 March 1990, the runner is 41 on race day; state id 1 and country id 2 are both
        // stored as "CA".
        Assert.Equal(("41", "CA", "CA", 7001m, "Ocean Rescue", true), (p.DobRaceDay, p.State, p.CountryCode, p.GoFundraiseCharityId, p.GoFundraiseCharityName, p.IsValidatedStep2));
        // The medical note from the textarea is kept as the answer to question 905.
        Assert.Contains(p.DemographicResponses, r => r.QuestionId == 905 && r.ResponseText == "Asthma");
    }

    [Fact]
    public async Task Ticked_boxes_are_kept_as_answers_and_shown_again()
    {
        var app = await CompleteStepOneAsync();
        // Reads storage synchronously and keeps only the non-null answers to question 906, in
        // stored order.
        string[] Answers() => Registration.ReadAll().Result.Participants.Single().DemographicResponses
            .Where(r => r.QuestionId == 906 && r.ResponseText != null).Select(r => r.ResponseText).ToArray();

        await Fire(app, "#updates-906-9601", e => e.ChangeAsync(new ChangeEventArgs { Value = true }));
        await Fire(app, "#updates-906-9602", e => e.ChangeAsync(new ChangeEventArgs { Value = true }));
        Assert.Equal(new[] { "Training tips", "Volunteer news" }, Answers());

        // Reopening the page shows both boxes ticked, and unticking one removes just that answer.
        app = Open("/info/1?day=101&index=0", "Which updates would you like?");
        Assert.True(app.Find("#updates-906-9601").HasAttribute("checked") && app.Find("#updates-906-9602").HasAttribute("checked"));
        await Fire(app, "#updates-906-9601", e => e.ChangeAsync(new ChangeEventArgs { Value = false }));
        Assert.Equal(new[] { "Volunteer news" }, Answers());
    }

    [Theory]
    [InlineData("12", "2025", "6", "You must be at least 12 years old to participate.")]
    [InlineData("14", "1990", "41", "You must be less than 12 years old to participate.")]
    [InlineData("14", "2020", "11", null)]
    public async Task The_age_on_race_day_is_held_to_the_races_limits(string raceId, string year, string age, string message)
    {
        var app = await CompleteStepOneAsync(raceId: raceId);

        await BirthDateAsync(app, year);

        Assert.Equal(age, app.Find("#participantAge").GetAttribute("value"));
        Assert.Equal(message, app.FindAll(".validation-message").Select(m => m.TextContent).Distinct().SingleOrDefault());

        // Submitting fails anyway on other required fields such as gender, and the age message, if
        // any, is still there.
        await Fire(app, "form", e => e.SubmitAsync());   // the limits hold on submit as well
        Eventually(() => Assert.Contains("Gender is required.", app.Markup));
        Assert.Equal(message, app.FindAll(".validation-message").Select(m => m.TextContent).Distinct().SingleOrDefault(m => m.Contains("years old")));
    }

    [Fact]
    public async Task A_birth_day_the_month_lacks_is_named()
    {
        var app = await CompleteStepOneAsync();

        // April has 30 days, so day 31 does not exist.
        await Set(app, "#month", "4");
        await Set(app, "#day", "31");
        await Set(app, "#year", "1990");

        Assert.Contains("Birth date is not valid.", app.Markup);
    }

    [Theory]
    [InlineData(null, "Mobile phone number is required.")]
    [InlineData("555", "Mobile phone number is too short.")]
    [InlineData("555010987654321", "Mobile phone number is too long.")]
    public async Task Missing_details_are_named_and_the_page_stays(string phone, string message)
    {
        var app = await CompleteStepOneAsync();
        if (phone != null) await Set(app, "#mobilePhoneNumber", phone);

        await Fire(app, "form", e => e.SubmitAsync());

        Eventually(() => Assert.Contains(message, app.Markup));
        // With the phone message, the other required fields are named as well.
        foreach (var required in new[] { "Gender", "Street address", "State", "Emergency contact first name" })
            Assert.Contains($"{required} is required.", app.Markup);
        Assert.EndsWith("/info/1?day=101&index=0", Navigation.Uri);
    }

    [Fact]
    public async Task A_participant_of_another_day_is_shown_under_its_own_day()
    {
        await CompleteStepOneAsync();

        // The participant was saved for day 101, so opening it under day 102 sends the app to day
        // 101.
        Browser.Start("/info/1?day=102&index=0");
        Render<App>();

        Eventually(() => Assert.Contains(("http://localhost/info/1?day=101&index=0", true), Browser.History));   // loaded afresh there
    }

    [Fact]
    public void Without_participants_the_page_goes_to_clear_and_home()
    {
        // With nothing stored, the page sends the browser to "/clear", and from there home to the
        // upcoming events.
        Open("/info/1?day=101", "Upcoming events");

        Assert.Contains("http://localhost/clear", Browser.History.Select(h => h.Uri));
    }
}
