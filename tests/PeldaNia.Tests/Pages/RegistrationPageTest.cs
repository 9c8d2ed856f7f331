using System.Reflection;
using Bunit;
using AngleSharp.Dom;
using Bunit.Rendering;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using PeldaNia.Client;
using PeldaNia.Client.Services;

namespace PeldaNia.Tests.Pages;

// Steps 1 and 2 opened at their uri, as the browser reaches them: the pages read day, index and the rest from the query.
public abstract class RegistrationPageTest : PageTest
{
    protected RegistrationPageTest(StandInServer server) : base(server)
    {
        // Replaces the test navigation manager with one that notifies later, as a browser does.
        // The dispatcher is fetched only when a navigation happens.
        Services.AddSingleton<NavigationManager>(Browser = new BrowserNavigation(() => Renderer.Dispatcher));
        // Every call to the server goes through this counter, so HoldStill can tell when none is
        // open.
        _requests = new Requests(server.Server.CreateHandler());
        // false: the shared counting handler must outlive each scoped HttpClient.
        Services.AddScoped(_ => new HttpClient(_requests, false) { BaseAddress = new Uri("http://localhost/") });
        // The renderer's dispatcher has no setter, so its backing field is set by reflection. If
        // the field is not found, the SetValue call throws NullReferenceException.
        typeof(BunitRenderer).GetField("<Dispatcher>k__BackingField", BindingFlags.Instance | BindingFlags.NonPublic)!
            .SetValue(Renderer, new BrowserDispatcher());
    }

    private readonly Requests _requests;
    protected BrowserNavigation Browser { get; }
    protected ParticipantRegistrationService Registration => Services.GetRequiredService<ParticipantRegistrationService>();

    // The program started at the uri: its own router shows the page there, and the next one wherever the page goes.
    protected IRenderedComponent<App> Open(string uri, string shows)
    {
        // Sets the uri without notifying anyone, since nothing is rendered yet.
        Browser.Start(uri);
        var app = Render<App>();
        WaitFor(app, shows);
        return app;
    }

    // The text, then the page's loading done, as a person waits.
    protected void WaitFor(IRenderedComponent<App> app, string shows)
    {
        Eventually(() => Assert.Contains(shows, app.Markup));
        HoldStill(app);
    }

    // Checked again until it holds: the pages also render from background threads, whose renders a waiter may miss.
    protected static void Eventually(Action assertion)
    {
        // Retries every 50 ms; once DefaultWaitTimeout passes, the filter is false and the last
        // failure propagates.
        for (var until = DateTime.UtcNow + DefaultWaitTimeout; ; Thread.Sleep(50))
        {
            try { assertion(); return; }
            catch (Exception) when (DateTime.UtcNow < until) { }
        }
    }

    // No call to the server open and the markup holding still: the page's background work has rendered.
    protected void HoldStill(IRenderedComponent<App> app)
    {
        // Needs three checks in a row, 100 ms apart, with the same markup and no open request; any
        // change resets the count. There is no time limit, so a page that never settles keeps this
        // looping.
        for (var (markup, still) = ("", 0); still < 3; Thread.Sleep(100))
        {
            still = markup == app.Markup && _requests.Open == 0 ? still + 1 : 0;
            markup = app.Markup;
        }
    }

    protected IRenderedComponent<App> StepOne(string query, int eventId = 1, string shows = "Harbor Run 2031") =>
        Open($"/register/{eventId}?{query}", shows);

    // Fires an event at the nth match; the pages' background work may render in between, so a stale handler is looked up again.
    protected static async Task Fire<T>(IRenderedComponent<T> page, string selector, Func<IElement, Task> fire, int nth = 0) where T : IComponent
    {
        for (var attempt = 0; ; attempt++)
        {
            // A re-render gives the element a new handler id. Up to 20 retries, 50 ms apart (about
            // 1 s); the next failure propagates.
            try { await fire(page.FindAll(selector)[nth]); return; }
            catch (UnknownEventHandlerIdException) when (attempt < 20) { await Task.Delay(50); }
        }
    }

    protected static Task Set<T>(IRenderedComponent<T> page, string selector, string value, int nth = 0) where T : IComponent =>
        Fire(page, selector, e => e.ChangeAsync(new ChangeEventArgs { Value = value }), nth);

    // Who and race, then the race's questions loaded.
    protected async Task ChooseAsync(IRenderedComponent<App> page, string who, string raceId)
    {
        await Fire(page, $"input[id='{who}']", e => e.InputAsync(new ChangeEventArgs { Value = who }));
        // Choosing who re-renders the race list, so it must settle before a race is picked.
        HoldStill(page);
        await Set(page, $"input[id='{raceId}']", raceId);
        // This question shows only once the race's questions have loaded.
        WaitFor(page, "Race shirt size");
    }

    protected static async Task AnswerFinishTimeAsync(IRenderedComponent<App> page)
    {
        // Option values of the two finish-time selects, set in this order.
        await Set(page, "fieldset select", "9102");
        await Set(page, "fieldset select", "9003", nth: 1);
    }

    // Who, race, the required finish time where asked, email and names where open, initials.
    protected async Task FillStepOneAsync(IRenderedComponent<App> page, string who, string raceId)
    {
        await ChooseAsync(page, who, raceId);
        // Only races that ask for a finish time show the two selects.
        if (page.FindAll("fieldset select").Count == 2) await AnswerFinishTimeAsync(page);
        // Fields filled and locked from a stored Me are left as they are.
        if (!page.Find("#userEmail").HasAttribute("disabled")) await Set(page, "#userEmail", "pat@example.com");
        if (!page.Find("#firstName").HasAttribute("disabled"))
        {
            await Set(page, "#firstName", "Pat");
            await Set(page, "#lastName", "Runner");
        }
        await Set(page, "#initials", "PR");
    }

    protected async Task<IRenderedComponent<App>> CompleteStepOneAsync(string who = "Me", string raceId = "12", int index = 0)
    {
        var app = StepOne($"day=101&index={index}");
        await FillStepOneAsync(app, who, raceId);
        await Fire(app, "form", e => e.SubmitAsync());
        WaitFor(app, "Participant Details for");
        return app;
    }

    private class Requests(HttpMessageHandler server) : DelegatingHandler(server)
    {
        /// <summary>
        /// A field, not a property, so Interlocked can take it by ref.
        /// </summary>
        public int Open;

        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            Interlocked.Increment(ref Open);
            try { return await base.SendAsync(request, cancellationToken); }
            finally { Interlocked.Decrement(ref Open); }
        }
    }

    // Navigation as in the browser: the uri changes at once, and listeners (router, query parameters) hear of it afterwards.
    protected class BrowserNavigation : NavigationManager
    {
        private readonly Func<Dispatcher> _dispatcher;
        public List<(string Uri, bool ForceLoad)> History { get; } = new();

        public BrowserNavigation(Func<Dispatcher> dispatcher)
        {
            _dispatcher = dispatcher;
            Initialize("http://localhost/", "http://localhost/");
        }

        public void Start(string uri) => Uri = ToAbsoluteUri(uri).ToString();

        protected override void NavigateToCore(string uri, NavigationOptions options)
        {
            Uri = ToAbsoluteUri(uri).ToString();
            History.Add((Uri, options.ForceLoad));
            // Returns before listeners hear of the move: the notification is posted from the
            // thread pool onto the dispatcher, and false marks it as not intercepted.
            _ = Task.Run(() => _dispatcher().InvokeAsync(() => NotifyLocationChanged(false)));
        }
    }

    // The browser runs the client on one thread, where the pages' Task.Run work may render; here that work runs
    // on the thread pool, so the renderer accepts it from any thread while events still queue on its own context.
    private class BrowserDispatcher : Dispatcher
    {
        private readonly Dispatcher _inner = CreateDefault();
        /// <summary>
        /// Accepts renders from any thread, so thread-pool work need not marshal.
        /// </summary>
        public override bool CheckAccess() => true;
        public override Task InvokeAsync(Action workItem) => _inner.InvokeAsync(workItem);
        public override Task InvokeAsync(Func<Task> workItem) => _inner.InvokeAsync(workItem);
        public override Task<TResult> InvokeAsync<TResult>(Func<TResult> workItem) => _inner.InvokeAsync(workItem);
        public override Task<TResult> InvokeAsync<TResult>(Func<Task<TResult>> workItem) => _inner.InvokeAsync(workItem);
    }
}
