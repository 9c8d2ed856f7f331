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

builder.Services.AddScoped(sp => new HttpClient { BaseAddress = new Uri(builder.HostEnvironment.BaseAddress) });
builder.Services.AddScoped<ApiClient>();
builder.Services.AddScoped<PersistService>();
builder.Services.AddScoped<ParticipantRegistrationService>();
builder.Services.AddScoped<TransactionService>();
builder.Services.AddScoped<TransactionContext>();
builder.Services.AddScoped<EventContext>();
builder.Services.AddScoped<DemographicsContext>();
builder.Services.AddScoped<ErrorContext>();
builder.Services.AddScoped<GtmContext>();
builder.Services.AddScoped<PageLockerService>();
builder.Services.AddAutoMapper(cfg => cfg.AddProfile<_AutoMapperProfile>());

builder.Services.Configure<AppSettings>(builder.Configuration.GetSection(nameof(AppSettings)));
builder.Services.Configure<ContextSettings>(builder.Configuration.GetSection(nameof(ContextSettings)));

builder.Services.AddOidcAuthentication(options =>
{
    builder.Configuration.Bind("Oidc", options.ProviderOptions);
    options.ProviderOptions.Authority ??= builder.HostEnvironment.BaseAddress;
});

await builder.Build().RunAsync();
