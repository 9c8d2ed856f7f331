// Stand-in for the PeldaNia backend API (and, through Oidc.cs and wwwroot/stubs/stripe.js, the sign-in service and Stripe.js).
// Serves the routes the client calls from an in-memory store loaded from data.json, and hosts the client.
using System.Text.Json;
using PeldaNia.Domain.Models.Referrals;
using PeldaNia.Domain.Models.Transaction;
using PeldaNia.Server;

var builder = WebApplication.CreateBuilder(args);
builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);
builder.WebHost.UseStaticWebAssets();
var dataFile = builder.Configuration["DataFile"] ?? Path.Combine(AppContext.BaseDirectory, "data.json");
var store = Store.Load(dataFile);
builder.Services.AddSingleton(store);

var app = builder.Build();
app.UseBlazorFrameworkFiles();
app.UseStaticFiles();
app.UseRouting();

app.MapOidc(store.Data.Oidc);

// Stripe.js stand-in (wwwroot/stubs/stripe.js): the approve/decline switch, flipped only by a test's own call, and token issue.
var stripeApproves = false;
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

// The backend API: the routes ApiClient lists at its top.
var api = app.MapGroup("/api");
IResult Found(object value) => value == null ? Results.NotFound() : Results.Json(value);
api.MapGet("/events/days", () => store.UpcomingDays());
api.MapGet("/events/{eventId:int}/days", (int eventId) => store.EventDays(eventId));
api.MapGet("/events/{eventId:int}/days/{dayId:int}", (int eventId, int dayId) => Found(store.Event(eventId, dayId)));
api.MapGet("/events/{eventId:int}/days/{dayId:int}/config", (int eventId, int dayId) => Found(store.Day(eventId, dayId) == null ? null : store.Config(eventId, dayId)));
api.MapGet("/events/{eventId:int}/days/{dayId:int}/races", (int eventId, int dayId) => store.Races(eventId, dayId));
api.MapGet("/events/{eventId:int}/days/{dayId:int}/categories", (int eventId, int dayId) => store.Categories(eventId, dayId));
api.MapGet("/days/{dayId:int}/races/{raceId:int}/questions", (int dayId, int raceId) => Found(store.Questions(dayId, raceId)));
api.MapGet("/events/{eventId:int}/user-options", (int eventId) => Found(store.Data.Events.Any(e => e.Id == eventId) ? store.Data.UserOptions : null));
api.MapGet("/events/{eventId:int}/genders", (int eventId) => Found(store.Data.Events.Any(e => e.Id == eventId) ? store.Data.UserOptions.Genders : null));
api.MapGet("/events/{eventId:int}/days/{dayId:int}/racers/{hash}", (int eventId, int dayId, string hash) => Found(store.Racer(eventId, dayId, hash)));
api.MapGet("/events/{eventId:int}/days/{dayId:int}/teams", (int eventId, int dayId) => store.Teams(eventId, dayId));
api.MapGet("/events/{eventId:int}/days/{dayId:int}/teams/find", (int eventId, int dayId, string name) => Found(store.FindTeam(eventId, dayId, name)));
api.MapGet("/events/{eventId:int}/days/{dayId:int}/team-categories", (int eventId, int dayId) =>
    store.Data.TeamCategories.Where(c => c.Event?.Id == eventId).ToList());
api.MapGet("/events/{eventId:int}/days/{dayId:int}/addons", (int eventId, int dayId) =>
    store.Data.Addons.Where(a => a.Event?.Id == eventId && a.EventDayId == dayId).OrderBy(a => a.DisplayOrder).ToList());
api.MapGet("/events/{eventId:int}/days/{dayId:int}/charities", (int eventId, int dayId) =>
    store.Data.Charities.Where(c => c.EventId == eventId && (c.EventDayId == 0 || c.EventDayId == dayId) && !c.IsDisabled).OrderBy(c => c.DisplayOrder).ToList());
api.MapGet("/product-categories", () => store.Data.ProductCategories);
api.MapGet("/gofundraise/campaigns/{campaignId}/charities", (string campaignId) => Found(store.Data.GoFundraiseCampaigns.GetValueOrDefault(campaignId)));
api.MapPost("/referrals/validate", (ReferralValidationModel model) => store.ReferralExists(model));
api.MapPost("/mailchimp/users", (JsonElement body) => { lock (store.MailChimpUpdates) store.MailChimpUpdates.Add(body.Clone()); return Results.NoContent(); });
api.MapPost("/errors", (JsonElement body) => { lock (store.ExportedErrors) store.ExportedErrors.Add(body.Clone()); return Results.NoContent(); });
api.MapPost("/transactions/price", (TransactionOrderModel order) => Attempt(() => store.Price(order)));
api.MapPost("/transactions/process", (TransactionOrderModel order) => Attempt(() => store.Process(order)));
api.MapGet("/charges/{chargeId:int}", (int chargeId) => Found(store.Charge(chargeId)));
api.MapPost("/charges/{chargeId:int}/pay", (int chargeId, ChargePayment pay) => Attempt(() => Found(store.PayCharge(chargeId, pay.Token))));

// An order that cannot be priced or paid answers 400 with the reason as text (ApiClient throws it as the message).
static IResult Attempt(Func<object> action)
{
    try { var value = action(); return value as IResult ?? Results.Json(value); }
    catch (OrderException ex) { return Results.Text(ex.Message, statusCode: 400); }
}

app.MapFallbackToFile("index.html");

app.Run();

record StripeTokenRequest(string Key, string Last4);
record ChargePayment(string Token, bool SendEmail);

public partial class Program { }
