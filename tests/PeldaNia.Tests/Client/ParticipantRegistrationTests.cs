/*
 * Tests the participant registration service over a fake local storage. Each service is built
 * fresh with ClientServices.Build on the same storage, so what one call saves is read back by the
 * next. The tests cover padding and gap closing on save and delete, passing self details on to
 * later "Me" participants, and dropping a stored registration that is outdated or expired.
 */
using Xunit;
using System.Text.Json;
using Microsoft.Extensions.DependencyInjection;
using PeldaNia.Client.Models.Pages;
using PeldaNia.Client.Services;
using PeldaNia.Domain.Models.Registration;

namespace PeldaNia.Tests.Client;

public class ParticipantRegistrationTests
{
    /// <summary>
    /// xUnit makes a new instance for each test, so every test starts with empty storage.
    /// </summary>
    private readonly LocalStorageJsRuntime _js = new();

    /// <summary>
    /// The expiration passed here is the age in days past which a stored registration is dropped on
    /// read.
    /// </summary>
    private ParticipantRegistrationService Service(int expirationDays = 30) =>
        ClientServices.Build(_js, expirationDays: expirationDays).GetRequiredService<ParticipantRegistrationService>();

    [Fact]
    public async Task Saving_past_the_end_pads_with_keyed_participants_and_removal_closes_the_gap()
    {
        var service = Service();

        // Saving at index 2 into empty storage also creates participants 0 and 1, each with its
        // own non-empty key, and lifts UserEmail up to the registration.
        await service.Save(2, new RegistrationParticipantDetailsPageModel { UserEmail = "a@x.org", WhoRadio = "Me", FirstName = "Ann", DOBYear = "1990" });

        var all = await service.ReadAll();
        Assert.Equal(3, all.Participants.Count);
        Assert.Equal(3, all.Participants.Select(p => p.Key).Where(k => !string.IsNullOrEmpty(k)).Distinct().Count());
        Assert.Equal("a@x.org", all.UserEmail);
        Assert.Equal(("Ann", "1990"), (all.Participants[2].FirstName, all.Participants[2].DobYear));

        // Deleting index 1 shifts Ann from index 2 down to 1, leaving no empty slot.
        await service.DeleteAsync(1);

        all = await service.ReadAll();
        Assert.Equal(2, all.Participants.Count);
        Assert.Equal("Ann", all.Participants[1].FirstName);
    }

    [Fact]
    public async Task The_first_Me_participant_supplies_the_details_of_later_Me_participants()
    {
        var service = Service();
        string[] who = { "Another adult", "Me", "A minor", "Me" };
        for (int i = 0; i < who.Length; i++)
        {
            await service.Save(i, new RacerRegistrationUiModel { Key = $"{i}", WhoRadio = who[i], IsSelfApplied = i == 0 });
        }

        // Only the "Me" at index 1 is flagged IsFirstMe; the later "Me" at index 3 is the one
        // marked self-applied, and index 0, saved as self-applied, ends up unmarked.
        Assert.Equal(1, await service.ApplySelfInfoAsync());

        var participants = (await service.ReadAll()).Participants;
        Assert.Equal(new[] { false, true, false, false }, participants.Select(p => p.IsFirstMe));
        Assert.Equal(new[] { false, false, false, true }, participants.Select(p => p.IsSelfApplied));
    }

    [Theory]
    [InlineData(7, 0, true)]
    [InlineData(7, 31, false)]   // older than RegistrationCacheExpirationInDays
    [InlineData(6, 0, false)]    // stored by an older version
    public async Task A_stored_registration_is_kept_only_while_current_and_unexpired(int version, int ageDays, bool kept)
    {
        // The model is written straight under the key the service reads, so version and timestamp
        // can be set to any value.
        _js.Items[nameof(RegistrationModel)] = JsonSerializer.Serialize(new RegistrationModel
        {
            Vesion = version,
            TimestampUtc = DateTime.UtcNow.AddDays(-ageDays),
            UserEmail = "a@x.org",
            Participants = { new RacerRegistrationUiModel { Key = "k" } }
        });

        var registration = await Service(expirationDays: 30).ReadAll();

        Assert.Equal(kept ? 1 : 0, registration.Participants.Count);
        // The registration read back carries version 7 whether the stored one was kept or dropped.
        Assert.Equal(7, registration.Vesion);
    }
}
