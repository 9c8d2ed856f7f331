/*
 * Extension helpers for page tests that skip App's router. They save one validated participant
 * with teams, team passwords, donations and add-ons enabled, then navigate to the page's uri for
 * index 0. Next they render the page directly with EventId 1 and wait until its loading settles.
 * StoredParticipant reads that participant back after the test has acted.
 */
using Bunit;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using PeldaNia.Client.Services;
using PeldaNia.Domain.Models.Registration;

namespace PeldaNia.Tests.Pages;

// A registration page of event 1, day 101 opened for one participant stored as steps 1 and 2 store one.
public static class RegistrationSteps
{
    public static IRenderedComponent<TPage> OpenForParticipant<TPage>(this BunitContext context, string path, string loaded) where TPage : IComponent
    {
        // Wait keeps this synchronous, so the save completes before the navigation and the page's
        // first render.
        Registration(context).Save(0, new RacerRegistrationUiModel
        {
            Key = "p0", EventId = 1, DayId = 101, RaceId = 12, EventProductId = 712, UserEmail = "sam@example.com", WhoRadio = "Me",
            FirstName = "Sam", LastName = "Lee", IsValidatedStep1 = true, IsValidatedStep2 = true,
            EnableTeams = true, EnableTeamsPassword = true, EnableDonations = true, EnableAddons = true
        }).Wait();
        context.Services.GetRequiredService<NavigationManager>().NavigateTo($"/{path}/1?day=101&index=0");
        var page = context.Render<TPage>(b => { b.OpenComponent<TPage>(0); b.AddAttribute(1, "EventId", 1); b.CloseComponent(); });
        page.WaitForAssertion(() => Assert.Contains(loaded, page.Markup));
        // The page goes on loading after it first shows: let the renderer finish what is queued.
        int renders;
        // Each empty InvokeAsync waits behind the renderer work already queued, and the loop stops
        // once a pass adds no render.
        do { renders = page.RenderCount; page.InvokeAsync(() => { }).Wait(); } while (renders != page.RenderCount);
        return page;
    }

    public static RacerRegistrationUiModel StoredParticipant(this BunitContext context) => Registration(context).ReadAll().Result.Participants[0];

    private static ParticipantRegistrationService Registration(BunitContext context) => context.Services.GetRequiredService<ParticipantRegistrationService>();
}
