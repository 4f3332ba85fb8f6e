using System.Net.Http.Json;
using Bunit;
using Landelin.Dashboard.Interfaces;
using Landelin.Dashboard.Models;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

namespace Landelin.Dashboard.Tests;

/// <summary>
/// Starts the stand-in of stubs/ on a free loopback port and joins the dashboard's services to it
/// as Program does.
/// </summary>
public class StandInServer : IAsyncLifetime
{
    public const string ObsPassword = "geheim";

    private readonly string? dataFolder;
    private WebApplication app = null!;

    public StandInServer() : this(null) { }

    protected StandInServer(string? dataFolder) => this.dataFolder = dataFolder;

    public string Url { get; private set; } = "";

    public T Service<T>() where T : notnull => (T)app.Services.GetService(typeof(T))!;

    public async Task InitializeAsync()
    {
        string[] args = ["--urls", "http://127.0.0.1:0", "--obs-password", ObsPassword];
        app = StandIn.Build(dataFolder is null ? args : [.. args, "--data", dataFolder]);
        await app.StartAsync();
        Url = app.Urls.First();
    }

    public async Task DisposeAsync() => await app.DisposeAsync();

    /// <summary>
    /// Starts a stand-in on a copy of the data folder, which the test may then change.
    /// </summary>
    public static async Task<(StandInServer Server, string Data)> StartOnCopyAsync()
    {
        var data = Directory.CreateTempSubdirectory().FullName;
        foreach (var file in Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "data")))
        {
            File.Copy(file, Path.Combine(data, Path.GetFileName(file)));
        }
        var server = new StandInServer(data);
        await server.InitializeAsync();
        return (server, data);
    }

    public BunitContext CreateContext()
    {
        var context = new BunitContext();
        context.JSInterop.Mode = JSRuntimeMode.Loose;
        var settings = new[] { "AoE2NetProxy", "AoECM", "LandeLin", "Supabase", "GoogleCalendar" }
            .ToDictionary(name => $"ServiceUrls:{name}", _ => (string?)Url);
        settings["GoogleCalendar:CalendarId"] = "liga@calendar.example";
        settings["GoogleCalendar:Key"] = "test-key";
        var configuration = new ConfigurationBuilder().AddInMemoryCollection(settings).Build();
        context.Services.AddSingleton<IConfiguration>(configuration);
        Program.AddDashboardServices(context.Services, configuration, Url);
        // The page's own files (participants.json) come from the app's wwwroot, as its host serves them.
        context.Services.AddScoped(_ => new HttpClient(new WwwrootHandler()) { BaseAddress = new Uri("http://dashboard.test/") });
        return context;
    }

    /// <summary>
    /// The participants as the dashboard page loads them at its start.
    /// </summary>
    public static async Task<List<Participant>> LoadParticipantsAsync(BunitContext context)
    {
        var service = context.Services.GetRequiredService<IParticipantService>();
        var json = await context.Services.GetRequiredService<HttpClient>().GetFromJsonAsync<List<JsonParticipant>>("participants.json");
        return await service.GetAoEDataAsync(service.InitializeParticpants(json!));
    }

    private sealed class WwwrootHandler : HttpMessageHandler
    {
        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken) =>
            Task.FromResult(new HttpResponseMessage
            {
                Content = new StringContent(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "wwwroot", request.RequestUri!.AbsolutePath.TrimStart('/'))))
            });
    }
}

/// <summary>
/// A stand-in whose data folder is empty, so every data request fails.
/// </summary>
public class FailingStandInServer : StandInServer
{
    public FailingStandInServer() : base(Directory.CreateTempSubdirectory().FullName) { }
}
