/*
 * Renders the player history component with the participants loaded as the page does at start. It
 * then picks one participant and loads that participant's matches, and checks the rendered table,
 * the spoiler switch and the clearing that happens when another participant is picked.
 */
using Bunit;
using Landelin.Dashboard.Components;

namespace Landelin.Dashboard.Tests;

public class PlayerHistoryTests : IClassFixture<StandInServer>
{
    private readonly StandInServer server;

    public PlayerHistoryTests(StandInServer server) => this.server = server;

    [Fact]
    public async Task Picking_and_loading_a_participant_shows_the_match_history()
    {
        using var context = server.CreateContext();
        var participants = await StandInServer.LoadParticipantsAsync(context);
        var cut = context.Render<PlayerHistoryComponent>(p => p.Add(c => c.Participants, participants));

        // The select takes the participant id as a string. The rows loaded after the click are
        // awaited by polling the table for up to ten seconds.
        await cut.InvokeAsync(() => cut.Find("select").Change("1101"));
        await cut.InvokeAsync(() => cut.Find("button").Click());

        cut.WaitForAssertion(() => Assert.Equal(2, cut.FindAll("tbody tr").Count), TimeSpan.FromSeconds(10));
        var team = cut.FindAll("tbody tr")[0];
        Assert.Contains("500002", team.TextContent);
        Assert.Contains("Ø 1600 Elo", team.TextContent);
        Assert.Contains("[1] Ansgar", team.QuerySelector("td:nth-child(2)")!.TextContent);
        Assert.Equal("Ansgar", team.QuerySelector("b")!.TextContent);
        Assert.Contains("Clementine", team.TextContent);
        Assert.Equal("https://aoe.ms/replay/?gameId=500002&profileId=1101", team.QuerySelector("a[title=Download]")!.GetAttribute("href"));
        Assert.Contains("1850 (1901)", cut.Markup);
        // Civilisation names stay hidden until the spoiler switch is turned on.
        Assert.DoesNotContain("Teutonen", cut.Markup);

        await cut.InvokeAsync(() => cut.Find("#historySpoilerSwitch").Change(true));
        Assert.Contains("Teutonen", cut.Markup);
        Assert.Contains("P9_Schwarzwald", cut.Markup);

        // Picking another participant is expected to clear the loaded rows without pressing the
        // button again.
        await cut.InvokeAsync(() => cut.Find("select").Change("1102"));
        Assert.Empty(cut.FindAll("tbody tr"));
    }
}
