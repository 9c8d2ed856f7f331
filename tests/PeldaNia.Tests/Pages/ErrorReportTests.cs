extern alias server;
using Bunit;
using Microsoft.Extensions.DependencyInjection;
using PeldaNia.Client.Pages;
using PeldaNia.Client.Shared;
using Store = server::PeldaNia.Server.Store;

namespace PeldaNia.Tests.Pages;

public class ErrorReportTests(StandInServer server) : PageTest(server)
{
    private List<System.Text.Json.JsonElement> Received => Server.Services.GetRequiredService<Store>().ExportedErrors;

    [Fact]
    public void The_error_modal_sends_the_last_error_and_the_registration_to_the_server()
    {
        Navigation.NavigateTo("/charge/9999");
        var page = Render<CheckoutCharge>(p => p.Add(x => x.ChargeId, 9999));
        page.WaitForAssertion(() => Assert.Contains("There was an error loading transaction.", page.Markup));

        page.FindAll("button").Single(b => b.TextContent == "Send an error report").Click();

        page.WaitForAssertion(() => Assert.Contains("The error report was sent.", page.Markup));
        // Reports without a path are skipped, leaving the single one this page sent.
        var report = Received.Single(r => r.GetProperty("path").GetString() != null);
        // The report's path is "/charge", without the charge id.
        Assert.Equal("/charge", report.GetProperty("path").GetString());
        Assert.Contains("404", report.GetProperty("error").GetProperty("errorMessage").GetString());
        Assert.True(report.TryGetProperty("registration", out _));
    }

    [Fact]
    public void A_report_of_an_error_never_stored_still_reaches_the_server()
    {
        var modal = Render<ModalDialog>(p => p.Add(x => x.IsErrorReportingEnabled, true));
        // The modal is opened with a message and a title alone, so nothing was stored as the last
        // error.
        modal.InvokeAsync(() => modal.Instance.Open("Your card was declined.", "Processing Error"));    // Stripe.js declines: nothing stored

        modal.Find("button.btn-link").Click();

        modal.WaitForAssertion(() => Assert.Contains("The error report was sent.", modal.Markup));
        Assert.Contains(Received, r => r.GetProperty("error").ValueKind == System.Text.Json.JsonValueKind.Null);
    }
}
