// Stand-in for the servers the dashboard talks to, which can't be had here: the match-data proxy,
// the draft service, the Elo service, the league's player table, the league calendar, and OBS's
// websocket server (see ObsStandIn.cs). It serves exactly the routes the dashboard's Refit clients
// call, worked out from the JSON files of a data folder (--data, default: data/ beside the
// program), so a user can feed in their own.
using System.Collections.Concurrent;
using System.Text.Json.Nodes;

public static class StandIn
{
    public static void Main(string[] args) => Build(args).Run();

    public static WebApplication Build(string[] args)
    {
        var builder = WebApplication.CreateBuilder(args);
        builder.Services.AddCors();
        builder.Services.AddSingleton(new ConcurrentDictionary<string, string>());
        var app = builder.Build();
        string data = app.Configuration["data"] ?? Path.Combine(AppContext.BaseDirectory, "data");
        JsonNode Read(string file) => JsonNode.Parse(File.ReadAllText(Path.Combine(data, file)))!;
        List<JsonNode> Where(string file, Func<JsonNode, bool> keep) => Read(file).AsArray().Where(n => keep(n!)).ToList()!;

        app.UseCors(policy => policy.AllowAnyOrigin().AllowAnyHeader().AllowAnyMethod());
        app.UseWebSockets();

        app.MapGet("/GetOpenLobbies", () => Read("lobbies.json"));
        app.MapGet("/GetOngoingMatches", () => Read("matches.json"));
        app.MapGet("/GetPlayerMatchHistory/{id:int}/{count:int}", (int id, int count) =>
            Where("history.json", m => m["players"]!.AsArray().Any(p => (int?)p!["profileId"] == id))
                .OrderByDescending(m => (int)m["started"]!).Take(count));
        app.MapGet("/api/recentdrafts", () => Read("drafts.json"));
        app.MapGet("/api/bravilix/elo/{playerId:int}", (int playerId) =>
            Where("players.json", p => (int)p["id"]! == playerId).FirstOrDefault() is { } player ? Results.Json(player) : Results.NotFound());
        app.MapGet("/api/bravilix/multiple/{playerIds}", (string playerIds) =>
        {
            var ids = playerIds.Split(',');
            return Where("players.json", p => ids.Contains(p["id"]!.ToString()));
        });
        app.MapGet("/rest/v1/pp_publicdata", () => Read("publicdata.json"));
        app.MapGet("/calendar/v3/calendars/{calendarId}/events", (string calendarId, DateTimeOffset timeMin) =>
            new JsonObject
            {
                ["kind"] = "calendar#events",
                ["summary"] = calendarId,
                ["items"] = new JsonArray(Where("calendar.json", e => (string?)e["calendarId"] == calendarId
                    && DateTimeOffset.Parse((string)e["start"]!["dateTime"]!) >= timeMin).Select(e => e.DeepClone()).ToArray()),
            });
        app.Map("/", context => ObsStandIn.Serve(context, app.Configuration["obs-password"], Read("obs.json").AsArray(),
            app.Services.GetRequiredService<ConcurrentDictionary<string, string>>()));
        return app;
    }
}
