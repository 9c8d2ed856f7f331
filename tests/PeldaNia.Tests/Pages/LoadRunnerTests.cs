/*
 * Opens step one with a loadrunner value in the query. A known value prefills the names, email,
 * initials, race and Me choice. Once the finish time is answered and the form submitted, fields
 * that step one never shows reach the stored participant. An unknown value only shows the failure
 * message.
 */
using Bunit;

namespace PeldaNia.Tests.Pages;

public class LoadRunnerTests(StandInServer server) : RegistrationPageTest(server)
{
    [Fact]
    public async Task A_runner_loaded_by_hash_fills_step_one_and_goes_on_with_the_servers_details()
    {
        var app = StepOne("day=101&loadrunner=r7Kx29QbLm", shows: "Runner information successfully loaded.");

        Eventually(() => Assert.Equal(new[] { "Jamie", "Rivera", "jamie.rivera@example.com", "JR" },
            new[] { "#firstName", "#lastName", "#userEmail", "#initials" }.Select(s => app.Find(s).GetAttribute("value"))));
        Assert.True(app.Find("input[id='12']").HasAttribute("checked"));
        Assert.True(app.Find("input[id='Me']").HasAttribute("checked"));

        await AnswerFinishTimeAsync(app);
        await Fire(app, "form", e => e.SubmitAsync());

        WaitFor(app, "Participant Details for Jamie Rivera");
        var runner = (await Registration.ReadAll()).Participants.Single();
        // Birth month, street and emergency name were never typed, so they can only have come from
        // the loaded runner.
        Assert.Equal(("Jamie", "4", "12 Quay Street", "Sam"), (runner.FirstName, runner.DobMonth, runner.Street1, runner.EmergencyFirstName));
    }

    [Fact]
    public void An_unknown_hash_says_the_runner_could_not_be_loaded()
    {
        StepOne("day=101&loadrunner=nosuchhash", shows: "Runner information could not be loaded.");
    }
}
