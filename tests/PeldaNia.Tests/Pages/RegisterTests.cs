/*
 * Drives step one of event 1 through App's router against the in-process server. It covers the
 * race listing by category with price, remaining quantity and sold-out labels, and a full
 * registration that stores race, referral code and finish-time answer. It also covers each
 * validation message that keeps the uri on step one, referral and coupon codes read from the
 * query, and days that are closed, disabled or opened as a kiosk.
 */
using Bunit;

namespace PeldaNia.Tests.Pages;

public class RegisterTests(StandInServer server) : RegistrationPageTest(server)
{
    [Fact]
    public async Task Lists_races_by_category_and_registers_one_on_to_participant_info()
    {
        var page = StepOne("day=101");
        Assert.Equal(new[] { "Running", "Family & Teams" }, page.FindAll("span.fw-bold").Select(c => c.TextContent));
        Assert.StartsWith("10K Run - $49.50 (Qty Remaining: 40)", page.Find("label[for='12']").TextContent.Trim());
        Assert.Contains("Team Relay - Sold Out", page.Find("label[for='15']").TextContent);

        await FillStepOneAsync(page, "Me", "12");
        await Set(page, "#referralCode", "RUNWITHPAT");
        await Fire(page, "form", e => e.SubmitAsync());

        WaitFor(page, "Participant Details for Pat Runner");
        var participant = (await Registration.ReadAll()).Participants.Single();
        Assert.Equal((12, "10K Run", "RUNWITHPAT", true), (participant.RaceId, participant.SelectedDistance, participant.ReferralCode, participant.IsValidatedStep1));
        // The two finish-time selects answered by FillStepOneAsync are stored together as one text
        // response to question 901.
        Assert.Contains(participant.DemographicResponses, r => r.QuestionId == 901 && r.ResponseText == "1:30");
    }

    [Theory]
    [InlineData(null, null, "Please select your race distance.")]
    [InlineData("Me", "12", "Please choose your estimated finish time.")]
    [InlineData("Another adult", "11", "Participant email is mandatory when not registering yourself.")]
    public async Task Missing_fields_are_named_and_the_page_stays(string who, string raceId, string message)
    {
        var page = StepOne("day=101");
        // When who is null nothing is chosen, so the race-distance message is the one expected.
        if (who != null) await ChooseAsync(page, who, raceId);

        await Fire(page, "form", e => e.SubmitAsync());

        Eventually(() => Assert.Contains(message, page.Markup));
        Assert.Contains("Participant first name is required.", page.Markup);
        Assert.Contains("Email address is required.", page.Markup);
        Assert.EndsWith("/register/1?day=101", Navigation.Uri);
    }

    [Fact]
    public async Task A_finish_time_set_back_to_its_placeholders_is_unanswered_again()
    {
        var page = StepOne("day=101");
        await ChooseAsync(page, "Me", "12");
        await AnswerFinishTimeAsync(page);

        // Setting both selects back to -1 must clear the answer given just before.
        await Set(page, "fieldset select", "-1");
        await Set(page, "fieldset select", "-1", nth: 1);
        await Fire(page, "form", e => e.SubmitAsync());

        Eventually(() => Assert.Contains("Please choose your estimated finish time.", page.Markup));
    }

    [Fact]
    public async Task A_referral_code_the_server_does_not_know_is_rejected()
    {
        var page = StepOne("day=101");
        await FillStepOneAsync(page, "Me", "11");
        await Set(page, "#referralCode", "NOSUCHCODE");

        await Fire(page, "form", e => e.SubmitAsync());

        Eventually(() => Assert.Contains("Please enter a valid code.", page.Markup));
        Assert.EndsWith("/register/1?day=101", Navigation.Uri);
    }

    [Fact]
    public async Task Coupon_and_referral_code_come_from_the_query()
    {
        var page = StepOne("day=101&refcode=HARBORFRIEND&coupon=SAVE10");

        Assert.Contains("Discount code SAVE10 added.", page.Markup);
        Assert.Equal("HARBORFRIEND", page.Find("#referralCode").GetAttribute("value"));
        // The coupon is already stored in the registration's promo codes when the page loads,
        // before any submit.
        Assert.Equal(new[] { "SAVE10" }, (await Registration.ReadAll()).PromoCodes);
    }

    [Fact]
    public void A_closed_day_shows_its_message_instead_of_the_form()
    {
        var page = StepOne("day=201", eventId: 2, shows: "Registration for the Ridge Trail Challenge has closed.");

        Assert.Empty(page.FindAll("form"));
    }

    [Fact]
    public void A_disabled_day_opens_with_bypass_only_and_a_kiosk_asks_no_referral()
    {
        // Without bypass, the disabled day 102 ends on the Upcoming events listing instead of its
        // form.
        Open("/register/1?day=102", "Upcoming events");

        Assert.Contains("Sunday 5K", StepOne("day=102&bypass=true").Markup);
        // Kiosk mode leaves the referral input out of the markup altogether.
        Assert.DoesNotContain("referralCode", StepOne("day=101&kiosk=true").Markup);
    }
}
