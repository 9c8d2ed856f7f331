extern alias server;
using Bunit;
using Microsoft.Extensions.DependencyInjection;
using PeldaNia.Client.Models;
using PeldaNia.Client.Pages;
using PeldaNia.Client.Services;
using PeldaNia.Domain.Models.Registration;
using Store = server::PeldaNia.Server.Store;

namespace PeldaNia.Tests.Pages;

// The checkout half over a registration stored as the registration pages store it (steps 1 and 2 done).
public abstract class CheckoutPageTest(StandInServer server) : PageTest(server)
{
    protected ParticipantRegistrationService Registration => Services.GetRequiredService<ParticipantRegistrationService>();
    protected Store Store => Server.Services.GetRequiredService<Store>();

    /// <summary>
    /// Participant i gets key "k{i}" and the given race; only the first is "Me", the others are
    /// "Another adult".
    /// </summary>
    protected async Task SeedAsync(params int[] raceIds)
    {
        for (int i = 0; i < raceIds.Length; i++)
            await Registration.Save(i, new RacerRegistrationUiModel
            {
                Key = $"k{i}", EventId = 1, DayId = 101, RaceId = raceIds[i], FirstName = $"Runner{i}", LastName = "Test",
                UserEmail = "buyer@example.com", WhoRadio = i == 0 ? "Me" : "Another adult", IsValidatedStep1 = true, IsValidatedStep2 = true,
                EnableTeams = true, EnableDonations = true, EnableAddons = true,
            });
    }
}

public class CheckoutTests(StandInServer server) : CheckoutPageTest(server)
{
    [Fact]
    public async Task Donations_saves_an_amount_for_the_chosen_charity_and_goes_on_to_addons()
    {
        await SeedAsync(11);
        // The page reads the day and participant index from the address, so navigation has to come
        // before rendering.
        Navigation.NavigateTo("/donations/1?day=101&index=0");
        var page = Render<RegistrationDonations>(p => p.Add(c => c.EventId, 1));
        page.WaitForAssertion(() => Assert.Contains("Kids Sports Fund", page.Markup));

        await page.InvokeAsync(() => page.FindAll(".charity input[type=checkbox]")[1].Change(true));
        // The amount field's id carries the charity id, 62 here, which is what gets stored next to
        // the amount.
        await page.InvokeAsync(() => page.Find("#amount62").Change("15"));
        await page.InvokeAsync(() => page.Find("form").Submit());

        page.WaitForAssertion(() => Assert.EndsWith("/addons/1?day=101&index=0", Navigation.Uri));
        var saved = (await Registration.ReadAll()).Participants[0];
        Assert.True(saved.IsValidatedDonations);
        Assert.Equal((62, 15m), saved.Charities.Select(c => (c.CharityId, c.DonationAmount)).Single());
    }

    [Fact]
    public async Task Summary_prices_each_participant_with_promo_code_and_plan_then_removes_one_and_goes_to_billing()
    {
        // The two races total $141.00; the race 11 order alone is $38.50 elsewhere, so race 13
        // accounts for $102.50, and SAVE10 brings the total down by $20 to $121.00.
        await SeedAsync(13, 11);
        var page = Render<CheckoutSummary>();
        page.WaitForAssertion(() => Assert.Contains("$141.00", page.Find("#orderTotal").TextContent));
        Assert.Equal(2, page.FindAll(".participant").Count);

        await page.InvokeAsync(() => page.Find("#promoCode").Change("SAVE10"));
        await page.InvokeAsync(() => page.Find(".promo-code button").Click());
        page.WaitForAssertion(() => Assert.Contains("$121.00", page.Find("#orderTotal").TextContent));

        // Picking plan 81 switches the total to an amount due today.
        await page.InvokeAsync(() => page.Find("#selectRaceSubscription").Input("81"));
        page.WaitForAssertion(() => Assert.Contains("Due Today", page.Find("#orderTotal").TextContent));

        // The second participant's icon opens a confirmation, and answering Yes removes that
        // participant from the page and from storage.
        await page.InvokeAsync(() => page.FindAll(".participant svg")[1].Click());
        await page.InvokeAsync(() => page.Find("button:contains('Yes')").Click());
        page.WaitForAssertion(() => Assert.Single(page.FindAll(".participant")));
        Assert.Single((await Registration.ReadAll()).Participants);

        await page.InvokeAsync(() => page.Find("button:contains('Checkout')").Click());
        Assert.EndsWith("/billing", Navigation.Uri);
    }

    [Fact]
    public async Task Billing_pays_the_priced_order_with_the_card_token_and_goes_to_completed()
    {
        await SeedAsync(11);
        // The token is issued before rendering so it is ready once billing has priced the order.
        var token = await Server.IssueCardTokenAsync();
        var page = Render<CheckoutBilling>();
        page.WaitForAssertion(() => Assert.Contains("$38.50", page.Find("#orderTotal").TextContent));
        Assert.Contains("PaymentGateway.init", Js.Calls);

        await page.InvokeAsync(() => page.Instance.TokenReceived(token));

        Assert.EndsWith("/completed", Navigation.Uri);
        Assert.Equal((38.50m, "4242"), (Store.Transactions.Last().AmountPaid, Store.Transactions.Last().CardLast4));
    }

    [Fact]
    public async Task Billing_sends_an_order_whose_total_is_0_straight_through()
    {
        await SeedAsync(11);
        // With FREEENTRY the order totals 0, so billing needs no card.
        await Registration.AddCouponCode("FREEENTRY");

        Navigation.NavigateTo("/billing");

        // The whole App is rendered so its router follows billing on to the completed page.
        var app = Render<PeldaNia.Client.App>();

        app.WaitForAssertion(() => Assert.Contains("Thank you for registering!", app.Markup));
        Assert.EndsWith("/completed", Navigation.Uri);
        // A zero order is sent with the token "NA" and nothing paid.
        Assert.Equal(("NA", 0m), (Store.Transactions.Last().Order.Token, Store.Transactions.Last().AmountPaid));
    }

    [Fact]
    public async Task Completed_confirms_the_processed_order_and_clears_the_stored_registration()
    {
        await SeedAsync(11);
        await Registration.AddCouponCode("FREEENTRY");
        var transactions = Services.GetRequiredService<TransactionService>();
        // The order is priced before it is processed with the "NA" token, as billing does for a
        // zero total.
        await transactions.PriceAsync();
        Assert.False((await transactions.ProcessAsync("NA")).HasError);

        var page = Render<CheckoutCompleted>();

        Assert.Contains(Services.GetRequiredService<TransactionContext>().Summary.OrderReference, page.Markup);
        Assert.Contains("Runner0 Test", page.Markup);
        // Once confirmed, the stored registration is gone from local storage.
        Assert.DoesNotContain("RegistrationModel", Js.Items.Keys);
    }
}

public class CheckoutErrorTests(StandInServer server) : CheckoutPageTest(server)
{
    [Fact]
    public async Task A_declined_card_is_shown_in_the_modal_and_nothing_is_paid()
    {
        await SeedAsync(11);
        var page = Render<CheckoutBilling>();
        page.WaitForAssertion(() => Assert.Contains("$38.50", page.Find("#orderTotal").TextContent));

        await page.InvokeAsync(() => page.Instance.TokenReceived("tok_not_issued"));

        page.WaitForAssertion(() => Assert.Contains("There was an error processing this order.", page.Find(".modal").TextContent));
        Assert.DoesNotContain("/completed", Navigation.Uri);
        Assert.Empty(Store.Transactions);
    }

    [Fact]
    public async Task An_unknown_promo_code_is_reported_and_not_kept()
    {
        await SeedAsync(11);
        var page = Render<CheckoutSummary>();
        // Waits only until the summary has drawn the promo code field.
        page.WaitForAssertion(() => page.Find("#promoCode"));

        await page.InvokeAsync(() => page.Find("#promoCode").Change("NOSUCHCODE"));
        await page.InvokeAsync(() => page.Find(".promo-code button").Click());

        page.WaitForAssertion(() => Assert.Contains("Promo code NOSUCHCODE does not apply to this order.", page.Markup));
        Assert.Contains("$38.50", page.Find("#orderTotal").TextContent);
        // A refused code leaves the total at $38.50 and is not stored in the registration.
        Assert.Empty((await Registration.ReadAll()).PromoCodes);
    }

    [Theory]
    [InlineData(typeof(RegistrationDonations))]
    [InlineData(typeof(CheckoutSummary))]
    public void An_empty_registration_goes_to_clear(Type pageType)
    {
        // The page type is known only at run time, so it is rendered through the render tree
        // builder instead of the generic Render.
        var page = Render(builder => { builder.OpenComponent(0, pageType); builder.CloseComponent(); });

        page.WaitForAssertion(() => Assert.EndsWith("/clear", Navigation.Uri));
    }
}
