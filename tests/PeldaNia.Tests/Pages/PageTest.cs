extern alias server;
using System.Net.Http.Json;
using System.Text.Json;
using Bunit;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.DependencyInjection;
using PeldaNia.Tests.Client;

namespace PeldaNia.Tests.Pages;

// The stand-in server in-process, one for each test class.
public class StandInServer : WebApplicationFactory<server::Program>
{
    public Task ApproveCardsAsync() => CreateClient().PostAsync("/stubs/stripe/approve", null);

    // What Stripe.js does for a typed card once cards are approved: the stand-in issues a token that processing accepts.
    public async Task<string> IssueCardTokenAsync()
    {
        await ApproveCardsAsync();
        var answer = await CreateClient().PostAsJsonAsync("/stubs/stripe/tokens", new { key = "pk_test_peldania", last4 = "4242" });
        return (await answer.Content.ReadFromJsonAsync<JsonElement>()).GetProperty("token").GetProperty("id").GetString();
    }
}

// A page or component rendered with the client's services as the program joins them, calling the in-process server.
public abstract class PageTest : BunitContext, IClassFixture<StandInServer>
{
    protected StandInServer Server { get; }
    protected LocalStorageJsRuntime Js { get; } = new();
    protected NavigationManager Navigation => Services.GetRequiredService<NavigationManager>();

    protected PageTest(StandInServer server)
    {
        Server = server;
        DefaultWaitTimeout = TimeSpan.FromSeconds(10);   // the first call of each class starts its server
        // Services are joined as the client program joins them, with every HTTP call going to the
        // in-process server's handler.
        ClientServices.Add(Services, Js, server.Server.CreateHandler());
        // Gives the pages an authorization state; a test can call AddAuthorization again to get
        // the object that sets the user.
        AddAuthorization();
    }
}
