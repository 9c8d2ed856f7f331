// Stand-in for the PeldaNia backend API (and, through Oidc.cs and stripe.js, the sign-in service and Stripe.js).
// Serves the routes the client calls from an in-memory store loaded from data.json, and hosts the client.
using System.Collections.Concurrent;
using System.Text.Json;
using PeldaNia.Server;

var builder = WebApplication.CreateBuilder(args);
builder.WebHost.UseStaticWebAssets();
var dataFile = builder.Configuration["DataFile"] ?? Path.Combine(AppContext.BaseDirectory, "data.json");
var store = Store.Load(dataFile);
builder.Services.AddSingleton(store);
builder.Services.ConfigureHttpJsonOptions(o => o.SerializerOptions.PropertyNamingPolicy = JsonNamingPolicy.CamelCase);

var app = builder.Build();
app.UseBlazorFrameworkFiles();
app.UseStaticFiles();
app.UseRouting();

app.MapOidc(store.Data.Oidc);

// Stripe.js stand-in: the script, the approve/decline switch (flipped only by a test's own call) and token issue.
var stripeApproves = false;
app.MapGet("/stubs/stripe.js", () => Results.File(Path.Combine(AppContext.BaseDirectory, "stripe.js"), "text/javascript"));
app.MapPost("/stubs/stripe/approve", () => { stripeApproves = true; return Results.Ok(new { approve = true }); });
app.MapPost("/stubs/stripe/decline", () => { stripeApproves = false; return Results.Ok(new { approve = false }); });
app.MapPost("/stubs/stripe/tokens", (StripeTokenRequest req) =>
{
    if (!stripeApproves)
        return Results.Json(new { error = new { type = "card_error", code = "card_declined", message = "Your card was declined." } });
    var id = "tok_" + Guid.NewGuid().ToString("N");
    store.IssuedTokens[id] = req.Last4;
    return Results.Json(new { token = new { id, @object = "token", card = new { last4 = req.Last4 } } });
});

app.MapApi(store);

app.MapFallbackToFile("index.html");

app.Run();

record StripeTokenRequest(string Key, string Last4);

public partial class Program { }
