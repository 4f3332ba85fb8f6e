/*
 * Starts the WebAssembly dashboard: it mounts App on the #app element, registers every service
 * through AddDashboardServices and then runs the host. The registrations sit in a public static
 * method that takes the collection, configuration and base address as plain arguments, not the
 * builder.
 */
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Components.WebAssembly.Hosting;
using Refit;
using Landelin.Dashboard;
using Landelin.Dashboard.Interfaces;
using Landelin.Dashboard.Services;

var builder = WebAssemblyHostBuilder.CreateDefault(args);
builder.RootComponents.Add<App>("#app");
Program.AddDashboardServices(builder.Services, builder.Configuration, builder.HostEnvironment.BaseAddress);
await builder.Build().RunAsync();

public partial class Program
{
    /// <summary>
    /// Registers the dashboard's services; each web service's base address comes from the
    /// ServiceUrls section of wwwroot/appsettings.json.
    /// </summary>
    public static void AddDashboardServices(IServiceCollection services, IConfiguration configuration, string baseAddress)
    {
        // This plain HttpClient points at the app's own base address; each Refit client below gets
        // a separate base address.
        services.AddScoped(sp => new HttpClient { BaseAddress = new Uri(baseAddress) });
        AddClient<IAoE2NetProxyClient>(services, configuration, "AoE2NetProxy");
        AddClient<IAoECMClient>(services, configuration, "AoECM");
        AddClient<ILandeLinClient>(services, configuration, "LandeLin");
        AddClient<ISupabaseClient>(services, configuration, "Supabase");
        AddClient<IGoogleCalendarClient>(services, configuration, "GoogleCalendar");
        services.AddScoped<IClipboardService, ClipboardService>();
        services.AddScoped<IStringHelperService, StringHelperService>();
        services.AddScoped<IParticipantService, ParticipantService>();
        services.AddBlazoredLocalStorage();
    }

    private static void AddClient<T>(IServiceCollection services, IConfiguration configuration, string name) where T : class
    {
        // The lambda runs when a client is first created, so a missing ServiceUrls entry, for
        // example ServiceUrls:Supabase, gives new Uri(null), which throws then and not at
        // registration.
        services.AddRefitClient<T>().ConfigureHttpClient(c => c.BaseAddress = new Uri(configuration[$"ServiceUrls:{name}"]!));
    }
}
