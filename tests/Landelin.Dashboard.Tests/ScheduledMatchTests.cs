/*
 * Renders the scheduled match component, which is expected to read calendar entries through the
 * configured calendar URL and show one row per upcoming match with its league, its players and its
 * cast links.
 */
using Bunit;
using Landelin.Dashboard.Components;

namespace Landelin.Dashboard.Tests;

public class ScheduledMatchTests : IClassFixture<StandInServer>
{
    private readonly StandInServer server;

    public ScheduledMatchTests(StandInServer server) => this.server = server;

    [Fact]
    public void Upcoming_calendar_matches_show_with_their_casts()
    {
        using var context = server.CreateContext();
        var cut = context.Render<ScheduledMatchComponent>();

        // Exactly one row is expected, and with the check at the end, no entry naming Clementine
        // may be shown.
        cut.WaitForAssertion(() => Assert.Single(cut.FindAll("tbody tr")), TimeSpan.FromSeconds(10));
        var cells = cut.FindAll("tbody tr td").Select(td => td.TextContent.Trim()).ToList();
        Assert.Equal(["1A", "Ansgar", "Bertholt"], cells.Skip(1).Take(3));
        Assert.StartsWith("10.01.2030", cells[0]);
        Assert.Equal([("Twitch", "https://twitch.example/pluenderparty"), ("YouTube", "https://youtube.example/pluenderparty")],
            cut.FindAll("tbody a").Select(a => (a.TextContent, a.GetAttribute("href"))));
        Assert.DoesNotContain("Clementine", cut.Markup);
    }
}
