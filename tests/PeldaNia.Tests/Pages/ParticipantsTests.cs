/*
 * Seeds a validated Me participant at index 0 and opens step one for index 1. Choosing Me again
 * fills and locks the name fields from the first participant, and on submit it copies the address
 * and marks the copy as self-applied. The test then uses the participant list to switch back to
 * index 0 and remove the second entry.
 */
using Bunit;
using PeldaNia.Domain.Models.Registration;

namespace PeldaNia.Tests.Pages;

public class ParticipantsTests(StandInServer server) : RegistrationPageTest(server)
{
    [Fact]
    public async Task A_second_Me_reuses_the_first_Me_and_participants_are_switched_and_removed_from_the_list()
    {
        await Registration.Save(0, new RacerRegistrationUiModel
        {
            Key = "first", EventId = 1, DayId = 101, RaceId = 12, WhoRadio = "Me", UserEmail = "pat@example.com", FirstName = "Pat", LastName = "Runner",
            DobYear = "1990", Street1 = "1 Pier Road", IsValidatedStep1 = true, IsValidatedStep2 = true
        });
        var app = StepOne("day=101&index=1");

        await FillStepOneAsync(app, "Me", "11");
        Assert.Equal("Pat", app.Find("#firstName").GetAttribute("value"));
        Assert.True(app.Find("#firstName").HasAttribute("disabled"));
        await Fire(app, "form", e => e.SubmitAsync());

        WaitFor(app, "Participant Details for Pat Runner");
        Assert.EndsWith("/info/1?day=101&index=1", Navigation.Uri);
        var second = (await Registration.ReadAll()).Participants[1];
        Assert.Equal(("Pat", "1 Pier Road", 11, true), (second.FirstName, second.Street1, second.RaceId, second.IsSelfApplied));

        // Switching participants is a forced load, recorded in BrowserNavigation's History.
        await Fire(app, ".participant-list a", e => e.ClickAsync(new()), 0);
        Assert.EndsWith("/info/1?day=101&index=0", Navigation.Uri);
        Assert.True(Browser.History.Last().ForceLoad);
        // Both entries read Pat Runner, so the list is checked by position, and the removal below
        // targets the second button.
        Assert.Equal(new[] { "Pat Runner", "Pat Runner" }, app.FindAll(".participant-list a").Select(a => a.TextContent));

        await Fire(app, ".participant-list button", e => e.ClickAsync(new()), 1);
        Assert.Single((await Registration.ReadAll()).Participants);
        Eventually(() => Assert.EndsWith("/info/1?day=101&index=0", Navigation.Uri));
    }
}
