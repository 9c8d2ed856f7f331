/*
 * Saves four participants through ParticipantRegistrationService and processes the order through
 * TransactionService. It then reads back the body posted to the process route to check which
 * registrations were sent and how.
 */
using Xunit;
using System.Text.Json;
using Microsoft.Extensions.DependencyInjection;
using PeldaNia.Client.Services;
using PeldaNia.Domain.Models.Event;
using PeldaNia.Domain.Models.EventDay;
using PeldaNia.Domain.Models.Registration;
using PeldaNia.Domain.Models.Transaction;

namespace PeldaNia.Tests.Client;

public class OrderTests
{
    [Fact]
    public async Task Only_participants_through_both_steps_are_ordered_with_RegisterFor_from_who_registers()
    {
        var js = new LocalStorageJsRuntime();
        // The event lookup for event 5, day 9 gets a real event; every other route, including the
        // process call, gets an empty object.
        var http = new RecordingHandler(request => request.RequestUri.AbsolutePath switch
        {
            "/api/events/5/days/9" => JsonSerializer.Serialize(new EventModel { Id = 5, Name = "River Run", EventDate = new EventDayModel { Id = 9 } }),
            _ => "{}"
        });
        var services = ClientServices.Build(js, http);
        var registration = services.GetRequiredService<ParticipantRegistrationService>();

        (string Who, bool Step2)[] participants = { ("Me", true), ("A minor", true), ("Another adult", true), ("Another adult", false) };
        // Only the fourth participant fails step 2, so the order should hold p0 to p2 and leave
        // out p3.
        for (int i = 0; i < participants.Length; i++)
        {
            await registration.Save(i, new RacerRegistrationUiModel
            {
                Key = $"p{i}", EventId = 5, DayId = 9, UserEmail = "buyer@x.org", WhoRadio = participants[i].Who,
                IsValidatedStep1 = true, IsValidatedStep2 = participants[i].Step2
            });
        }

        var result = await services.GetRequiredService<TransactionService>().ProcessAsync("tok_1");

        Assert.False(result.HasError, result.Error?.ToString());
        // Single also proves that the process route was posted exactly once.
        var sent = http.Requests.Single(r => r.Route == "POST /api/transactions/process").Body;
        var order = JsonSerializer.Deserialize<TransactionOrderModel>(sent, new JsonSerializerOptions(JsonSerializerDefaults.Web));
        Assert.Equal("tok_1", order.Token);
        Assert.Equal("buyer@x.org", order.Email);
        Assert.Equal(new[] { "p0", "p1", "p2" }, order.RacerRagistrations.Select(r => r.Key));
        // The WhoRadio text of each saved participant becomes its RegisterFor value, in the same
        // order.
        Assert.Equal(new[] { RegistrationFor.Self, RegistrationFor.Minor, RegistrationFor.OtherAdult }, order.RacerRagistrations.Select(r => r.RegisterFor));
        Assert.All(order.RacerRagistrations, r => Assert.True(r.IsValidated));
    }
}
