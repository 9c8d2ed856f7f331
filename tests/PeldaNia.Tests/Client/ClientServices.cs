/*
 * Builds a dependency-injection container for client tests: Add registers the client's services
 * and then puts test doubles in place of the browser-bound pieces, and Build turns that into a
 * provider. LocalStorageJsRuntime keeps localStorage in a dictionary and logs every JS call.
 * RecordingHandler logs each request as a method-and-path route with its body, and replies 200
 * with JSON from the test's function.
 */
using System.Net;
using System.Text;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.JSInterop;
using Microsoft.Extensions.Configuration;
using PeldaNia.Client.Models.Configuration;

namespace PeldaNia.Tests.Client;

// The client's services joined as the program joins them (PeldaNia.Client.ClientServices), over an in-memory
// localStorage and an HTTP handler that records each request and answers from a test's own function.
public static class ClientServices
{
    /// <summary>
    /// The test registrations come after AddClientServices, so a single resolve of IJSRuntime or
    /// HttpClient gets these. The Configure call also runs after any the client registered, so its
    /// cache expiration wins.
    /// </summary>
    public static void Add(IServiceCollection services, LocalStorageJsRuntime js, HttpMessageHandler http, int expirationDays = 30)
    {
        var configuration = new ConfigurationBuilder().AddJsonFile("client-appsettings.json").Build();
        PeldaNia.Client.ClientServices.AddClientServices(services, configuration, "http://localhost/");
        services.AddSingleton<IConfiguration>(configuration);   // the WebAssembly host registers its configuration
        services.AddSingleton<IJSRuntime>(js);
        // Each scope gets a new HttpClient, but all of them share the one handler, so its Requests
        // hold the calls from every scope.
        services.AddScoped(_ => new HttpClient(http) { BaseAddress = new Uri("http://localhost/") });
        services.Configure<ContextSettings>(s => s.RegistrationCacheExpirationInDays = expirationDays);
    }

    public static ServiceProvider Build(LocalStorageJsRuntime js, RecordingHandler http = null, int expirationDays = 30)
    {
        var services = new ServiceCollection();
        // Without a handler, every request is answered with the JSON text null.
        Add(services, js, http ?? new RecordingHandler(_ => "null"), expirationDays);
        return services.BuildServiceProvider();
    }
}

public class LocalStorageJsRuntime : IJSRuntime
{
    public Dictionary<string, string> Items { get; } = new();
    public System.Collections.Concurrent.ConcurrentQueue<string> Calls { get; } = new();

    public ValueTask<TValue> InvokeAsync<TValue>(string identifier, object[] args) => InvokeAsync<TValue>(identifier, CancellationToken.None, args);

    public ValueTask<TValue> InvokeAsync<TValue>(string identifier, CancellationToken cancellationToken, object[] args)
    {
        object result = null;
        Calls.Enqueue(identifier);
        switch (identifier)
        {
            case "localStorage.setItem": Items[(string)args[0]] = (string)args[1]; break;
            // A key that was never set reads back as null, as an absent localStorage key does.
            case "localStorage.getItem": result = Items.GetValueOrDefault((string)args[0]); break;
            case "localStorage.removeItem": Items.Remove((string)args[0]); break;
        }
        return ValueTask.FromResult((TValue)result);
    }
}

public class RecordingHandler(Func<HttpRequestMessage, string> answer) : HttpMessageHandler
{
    public List<(string Route, string Body)> Requests { get; } = new();

    protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
    {
        var body = request.Content == null ? null : await request.Content.ReadAsStringAsync(cancellationToken);
        Requests.Add(($"{request.Method} {request.RequestUri.PathAndQuery}", body));
        return new HttpResponseMessage(HttpStatusCode.OK) { Content = new StringContent(answer(request), Encoding.UTF8, "application/json") };
    }
}
