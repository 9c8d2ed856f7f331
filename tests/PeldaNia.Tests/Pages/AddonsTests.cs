using Bunit;
using Bunit.TestDoubles;
using Microsoft.Extensions.DependencyInjection;
using PeldaNia.Client.Pages;
using PeldaNia.Client.Services;

namespace PeldaNia.Tests.Pages;

public class AddonsTests(StandInServer server) : PageTest(server)
{
    [Fact]
    public async Task Adds_items_by_category_with_quantity_option_and_a_payment_plan_then_goes_to_summary()
    {
        // The router would leave the page for /summary; rendered alone it stays, so stop the navigation there.
        Navigation.RegisterLocationChangingHandler(c => { if (c.TargetLocation.EndsWith("/summary")) c.PreventNavigation(); return ValueTask.CompletedTask; });
        var page = this.OpenForParticipant<RegistrationAddons>("addons", "Training Plan");
        // Items are grouped under one heading per category, and a sold-out item is left out of the
        // page.
        Assert.Equal(new[] { "Apparel", "Extras" }, page.FindAll("h4").Select(h => h.TextContent));
        Assert.DoesNotContain("Race Cap", page.Markup);                                  // sold out
        Assert.Equal("button", page.Find("button:contains('Back')").GetAttribute("type"));  // going back does not submit the form
        page.Find("img[src='/graphics/addons/1/race-tshirt.png']").Click();
        Assert.Contains("Race T-Shirt", page.Find(".modal-title").TextContent);

        // The quantity entered is 5, but the stored line below holds 3.
        page.Find("input[type=number]").Change("5");                 // at most 3 T-shirts
        page.FindAll("select")[0].Change("3103");                     // size XXL
        page.FindAll("select")[2].Change("1");                        // Training Plan: Yes
        page.Find("form").Submit();

        page.WaitForAssertion(() => Assert.Equal("/summary", ((BunitNavigationManager)Navigation).History.First().Uri));
        // The T-shirt, id 31, is stored with quantity 3 and option 3103; item 33 is stored with
        // quantity 1 and no option.
        Assert.Equal(new[] { (31, 3, (int?)3103), (33, 1, null) }, this.StoredParticipant().Addons.Select(a => (a.Id, a.Quantity, a.SelectedOption)));
        var pricing = (await Services.GetRequiredService<TransactionService>().PriceAsync()).Value;
        // Choosing the plan makes pricing offer subscription 82 for product 603.
        Assert.Contains(pricing.AvailableSubscriptions, s => s.Id == 82 && s.ProductId == 603);
    }

    [Fact]
    public void An_item_with_options_needs_one_chosen()
    {
        var page = this.OpenForParticipant<RegistrationAddons>("addons", "Training Plan");
        page.Find("input[type=number]").Change("1");
        page.Find("form").Submit();

        page.WaitForAssertion(() => Assert.Contains("Please select an option for Race T-Shirt.", page.Find(".validation-errors").TextContent));
        // A failed validation keeps the page at its own addons address.
        Assert.EndsWith("/addons/1?day=101&index=0", Navigation.Uri);
    }
}
