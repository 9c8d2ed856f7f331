using Bunit;
using Bunit.TestDoubles;
using Microsoft.Extensions.DependencyInjection;
using PeldaNia.Client.Pages;
using PeldaNia.Client.Services;

namespace PeldaNia.Tests.Pages;

public class ChargeTests(StandInServer server) : PageTest(server)
{
    /// <summary>
    /// Navigating first gives the page the charge address it would have under the router; the wait
    /// ensures the charge amount has loaded before any test acts.
    /// </summary>
    private IRenderedComponent<CheckoutCharge> Open()
    {
        Navigation.NavigateTo("/charge/5001");
        var page = Render<CheckoutCharge>(p => p.Add(x => x.ChargeId, 5001));
        page.WaitForAssertion(() => Assert.Contains("42.50", page.Markup));
        return page;
    }

    [Fact]
    public async Task Pays_a_charge_with_an_approved_card_and_shows_the_receipt_and_upcoming_events()
    {
        var page = Open();
        await page.InvokeAsync(() => page.Instance.CardState(true));             // Stripe.js: the card is complete
        page.WaitForAssertion(() => Assert.False(page.Find("button").HasAttribute("disabled")));
        await page.Find("button").ClickAsync(new());
        // Clicking pay only asks Stripe.js for a token; the charge is paid once the token comes
        // back.
        Assert.Contains("PaymentGateway.createToken", Js.Calls);

        var token = await Server.IssueCardTokenAsync();                            // Stripe.js then issues a token
        await page.InvokeAsync(() => page.Instance.TokenReceived(token));
        Assert.EndsWith("/chargecomplete/5001", Navigation.Uri);

        var receipt = Render<ChargeCompleted>(p => p.Add(x => x.ChargeId, 5001));
        // The receipt shows the charge id padded to eight digits, e.g. 5001 as "00005001".
        receipt.WaitForAssertion(() => Assert.Contains("00005001", receipt.Markup));
        Assert.Contains("Thank you for your payment!", receipt.Markup);
        receipt.WaitForAssertion(() => Assert.Contains("Harbor Run 2031", receipt.Markup));   // upcoming events
    }

    [Fact]
    public void A_charge_with_nothing_to_pay_goes_through_once_and_then_straight_to_its_receipt()
    {
        // Counts the navigations to this charge's receipt recorded so far in the navigation
        // history.
        int Receipts() => ((BunitNavigationManager)Navigation).History.Count(h => h.Uri.EndsWith("/chargecomplete/5002"));
        for (var visit = 1; visit <= 2; visit++)
        {
            var page = Render<CheckoutCharge>(p => p.Add(x => x.ChargeId, 5002));

            // Each visit must add exactly one navigation to the receipt, so the second visit goes
            // there again without paying a second time.
            page.WaitForAssertion(() => Assert.Equal(visit, Receipts()));
            Thread.Sleep(500);   // whatever the page still does after going on
            // After the pause the count must still equal the visit number, so no late step
            // navigates again or opens a modal.
            Assert.Equal(visit, Receipts());
            Assert.Empty(page.FindAll(".modal-title"));
        }
    }

    [Fact]
    public async Task A_declined_card_leaves_the_charge_unpaid()
    {
        var page = Open();
        await page.InvokeAsync(() => page.Instance.TokenReceived("tok_not_issued"));   // a card the stand-in never approved

        page.WaitForAssertion(() => Assert.Contains("Processing Error", page.Find(".modal-title").TextContent));
        Assert.EndsWith("/charge/5001", Navigation.Uri);
        var charge = await Services.GetRequiredService<ApiClient>().GetTransactionCharge(5001);
        // A charge without a transaction counts as unpaid.
        Assert.False(charge.Transaction?.IsCompleted ?? false);
    }
}
