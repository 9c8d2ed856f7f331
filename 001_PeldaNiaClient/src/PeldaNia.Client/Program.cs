/*
 * Starts the Blazor WebAssembly app: it mounts App at #app and HeadOutlet after head, registers
 * the client services and OIDC sign-in, then runs. AddClientServices registers the API, storage,
 * registration, transaction and context services as scoped, along with an HttpClient aimed at the
 * app's own base address, AutoMapper with the app's profile, and the two options sections.
 */
using PeldaNia.Client;
using PeldaNia.Client.Models;
using PeldaNia.Client.Models.Configuration;
using PeldaNia.Client.Models.Gtm;
using PeldaNia.Client.Services;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.WebAssembly.Hosting;

var builder = WebAssemblyHostBuilder.CreateDefault(args);
builder.RootComponents.Add<App>("#app");
builder.RootComponents.Add<HeadOutlet>("head::after");

builder.Services.AddClientServices(builder.Configuration, builder.HostEnvironment.BaseAddress);
builder.Services.AddOidcAuthentication(options =>
{
    builder.Configuration.Bind("Oidc", options.ProviderOptions);
    // An Authority missing from the Oidc section falls back to the app's own base address.
    options.ProviderOptions.Authority ??= builder.HostEnvironment.BaseAddress;
});

await builder.Build().RunAsync();

namespace PeldaNia.Client
{
    public static class ClientServices
    {
        /// <summary>
        /// Registers every service that the pages inject, with the settings from appsettings.json.
        /// </summary>
        public static IServiceCollection AddClientServices(this IServiceCollection services, IConfiguration configuration, string baseAddress)
        {
            // ApiClient's relative routes resolve against this base address.
            services.AddScoped(sp => new HttpClient { BaseAddress = new Uri(baseAddress) });
            services.AddScoped<ApiClient>();
            services.AddScoped<PersistService>();
            services.AddScoped<ParticipantRegistrationService>();
            services.AddScoped<TransactionService>();
            // In WebAssembly a scope lasts as long as the app, so contexts such as EventContext
            // and TransactionContext keep their state across pages.
            services.AddScoped<TransactionContext>();
            services.AddScoped<EventContext>();
            services.AddScoped<DemographicsContext>();
            services.AddScoped<ErrorContext>();
            services.AddScoped<GtmContext>();
            services.AddScoped<PageLockerService>();
            services.AddAutoMapper(cfg => cfg.AddProfile<_AutoMapperProfile>());

            // The sections are found by class name, so the configuration keys must be AppSettings
            // and ContextSettings.
            services.Configure<AppSettings>(configuration.GetSection(nameof(AppSettings)));
            services.Configure<ContextSettings>(configuration.GetSection(nameof(ContextSettings)));
            return services;
        }
    }
}
