/*
 * Checks the participant list component against participants stored through the real registration
 * service over a fake local storage: links are built from BasePath, event id, day id and index,
 * and a remove button deletes that participant and reports its index.
 */
using Xunit;
using Bunit;
using Microsoft.Extensions.DependencyInjection;
using PeldaNia.Client.Services;
using PeldaNia.Client.Shared;
using PeldaNia.Domain.Models.Registration;

namespace PeldaNia.Tests.Client;

public class ParticipantListTests : BunitContext
{
    [Fact]
    public async Task Lists_stored_participants_under_the_base_path_and_removes_one()
    {
        // The recording handler's lambda answers "null" to every request it gets, so the list
        // draws only on what Save stored in local storage.
        ClientServices.Add(Services, new LocalStorageJsRuntime(), new RecordingHandler(_ => "null"));
        var registration = Services.GetRequiredService<ParticipantRegistrationService>();
        string[] names = { "Ann", "Bob", "Cy" };
        for (int i = 0; i < names.Length; i++)
        {
            await registration.Save(i, new RacerRegistrationUiModel { Key = names[i], FirstName = names[i], EventId = 5, DayId = 9 });
        }
        int? removed = null;

        var list = Render<ParticipantList>(ps => ps
            .Add(p => p.BasePath, "/info")
            .Add(p => p.IndexQuery, "0")
            .Add(p => p.OnRemovedHandler, index => removed = index));

        // Each href is BasePath, then the EventId, then the DayId and the position, e.g. "/info" +
        // "/5" + "?day=9&index=1" for Bob.
        Assert.Equal(new[] { "/info/5?day=9&index=0", "/info/5?day=9&index=1", "/info/5?day=9&index=2" },
            list.FindAll("a").Select(a => a.GetAttribute("href")));

        // The second button belongs to Bob at index 1, so the handler receives 1 and Ann and Cy
        // remain in order.
        await list.FindAll("button")[1].ClickAsync(new());

        Assert.Equal(1, removed);
        Assert.Equal(new[] { "Ann", "Cy" }, (await registration.ReadAll()).Participants.Select(p => p.FirstName));
        // The rerender after removal may finish after the click returns, so the link count is
        // polled rather than read once.
        list.WaitForAssertion(() => Assert.Equal(2, list.FindAll("a").Count));
    }
}
