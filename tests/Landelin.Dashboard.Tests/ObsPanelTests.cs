using System.Collections.Concurrent;
using AngleSharp.Dom;
using Bunit;
using Landelin.Dashboard.Components;

namespace Landelin.Dashboard.Tests;

public class ObsPanelTests : IClassFixture<StandInServer>
{
    private readonly StandInServer server;

    public ObsPanelTests(StandInServer server) => this.server = server;

    /// <summary>
    /// obs defaults to the shared server; only the port of its URL is used, and the host is always
    /// 127.0.0.1.
    /// </summary>
    private IRenderedComponent<OBSComponent> RenderConnected(BunitContext context, string password, string filter, StandInServer? obs = null)
    {
        var cut = context.Render<OBSComponent>();
        // The league's players load first; the panel is ready once they are options.
        cut.WaitForAssertion(() => Assert.Equal(5, cut.FindAll("#player1Select option").Count), TimeSpan.FromSeconds(10));
        Change(cut, "#ObsIp", "127.0.0.1");
        Change(cut, "#ObsPort", new Uri((obs ?? server).Url).Port.ToString());
        Change(cut, "#ObsPassword", password);
        Change(cut, "#ObsFilter", filter);
        return cut;
    }

    /// <summary>
    /// Finds and changes the element in one step, so no render of a finished fetch falls between.
    /// </summary>
    private static void Change(IRenderedComponent<OBSComponent> cut, string selector, string value, int index = 0) =>
        cut.InvokeAsync(() => cut.FindAll(selector)[index].Change(value)).Wait();

    private static IElement Button(IRenderedComponent<OBSComponent> cut, string text) =>
        cut.FindAll("button").Single(b => b.TextContent.Contains(text));

    /// <summary>
    /// Takes the last value written for the key; when the key was never written, Arguments is null
    /// and the result is null.
    /// </summary>
    private static string? Stored(BunitContext context, string key) =>
        context.JSInterop.Invocations["localStorage.setItem"].LastOrDefault(i => (string?)i.Arguments[0] == key).Arguments?[1] as string;

    /// <summary>
    /// Skip(1) drops the first option of the first Source Select, so only the source names are
    /// compared.
    /// </summary>
    private static List<string> SourceOptions(IRenderedComponent<OBSComponent> cut) =>
        cut.FindAll("select[aria-label='Source Select']")[0].QuerySelectorAll("option").Skip(1).Select(o => o.TextContent).ToList();

    [Fact]
    public void Scan_keeps_the_settings_and_the_filtered_text_sources()
    {
        using var context = server.CreateContext();
        var cut = RenderConnected(context, StandInServer.ObsPassword, "pp");

        Button(cut, "Verbindung testen").Click();

        // The filter is given as pp while the kept names start with PP_, and the list is expected
        // in this order.
        cut.WaitForAssertion(() => Assert.Equal(["PP_Elo_1", "PP_Elo_2", "PP_Liga", "PP_Name_1", "PP_Name_2", "PP_Spiele_1"], SourceOptions(cut)), TimeSpan.FromSeconds(15));
        cut.WaitForAssertion(() => Assert.Contains("PP_Spiele_1", Stored(context, "obsSceneCache")));
        // A source the scan left out must not reach the cache.
        Assert.DoesNotContain("Laufschrift", Stored(context, "obsSceneCache"));
        Assert.Contains("\"Port\":\"" + new Uri(server.Url).Port, Stored(context, "obsSettings"));
        // Every Source Select then holds seven options: the first one plus the six kept sources.
        Assert.All(cut.FindAll("select[aria-label='Source Select']"), s => Assert.Equal(7, s.QuerySelectorAll("option").Length));
    }

    [Fact]
    public void A_wrong_password_keeps_no_sources()
    {
        using var context = server.CreateContext();
        var cut = RenderConnected(context, "falsch", "");

        Button(cut, "Verbindung testen").Click();

        cut.WaitForAssertion(() => Assert.NotNull(Stored(context, "obsSceneCache")), TimeSpan.FromSeconds(15));
        Assert.Equal("[]", Stored(context, "obsSceneCache"));
        Assert.Empty(SourceOptions(cut));
    }

    [Fact]
    public async Task A_scan_broken_by_a_malformed_reply_frees_the_buttons()
    {
        var (broken, data) = await StandInServer.StartOnCopyAsync();
        // sourceName is a number here, while OBSSceneItem.SourceName is a string, so deserializing
        // the item-list reply throws.
        File.WriteAllText(Path.Combine(data, "obs.json"), """[{ "sceneName": "PP Match", "sceneItems": [{ "sourceName": 5, "inputKind": "text_gdiplus_v2" }] }]""");
        using var context = broken.CreateContext();
        var cut = RenderConnected(context, StandInServer.ObsPassword, "", broken);

        Button(cut, "Verbindung testen").Click();

        // The test button is disabled while the scan runs.
        cut.WaitForAssertion(() => Assert.True(Button(cut, "Verbindung testen").HasAttribute("disabled")), TimeSpan.FromSeconds(5));
        // The scan fails a second later, at the item-list reply; waiting on the page would rethrow its error.
        await Task.Delay(TimeSpan.FromSeconds(3));
        // After the failure every button must be enabled again.
        Assert.All(cut.FindAll("button"), b => Assert.False(b.HasAttribute("disabled")));
        await broken.DisposeAsync();
    }

    [Fact]
    public void A_player_without_a_ranked_rating_shows_none_of_the_previous_numbers()
    {
        using var context = server.CreateContext();
        var cut = RenderConnected(context, StandInServer.ObsPassword, "");

        // Player 1101 shows 1901; after switching to 1103, who has no ranked rating, that number
        // must vanish rather than remain on the page.
        Change(cut, "#player1Select", "1101");
        cut.WaitForAssertion(() => Assert.Contains("1901", cut.Markup), TimeSpan.FromSeconds(10));
        Change(cut, "#player1Select", "1103");

        cut.WaitForAssertion(() => Assert.DoesNotContain("1901", cut.Markup), TimeSpan.FromSeconds(10));
    }

    [Fact]
    public void Send_sets_the_linked_texts_and_the_links_are_kept()
    {
        using var context = server.CreateContext();
        var texts = server.Service<ConcurrentDictionary<string, string>>();
        var cut = RenderConnected(context, StandInServer.ObsPassword, "");

        Change(cut, "#player1Select", "1101");
        Change(cut, "#player2Select", "1102");
        Change(cut, "#leagueSelect", "3");
        // 1777 is the ranked max Elo of player 1102, which is later sent as Send_MaxElo_2.
        cut.WaitForAssertion(() => Assert.Contains("1777", cut.Markup), TimeSpan.FromSeconds(10));
        // Rows: name, league games ... league (one source), ranked games ... ranked max Elo.
        Change(cut, "select[aria-label='Source Select']", "Send_Name_1", 0);
        // Indices 0, 1, 6, 12 and 24 pick the Source Selects of the rows named in the comment
        // above.
        Change(cut, "select[aria-label='Source Select']", "Send_Name_2", 1);
        Change(cut, "select[aria-label='Source Select']", "Send_Defeats_1", 6);
        Change(cut, "select[aria-label='Source Select']", "Send_Liga", 12);
        Change(cut, "select[aria-label='Source Select']", "Send_MaxElo_2", 24);
        Button(cut, "Zuweisung speichern").Click();
        // Saving stores each link as a field name paired with its OBS source name.
        Assert.Contains("{\"FieldName\":\"selectedScenePlayer2MaxElo\",\"OBSName\":\"Send_MaxElo_2\"}", Stored(context, "obsSceneMatch"));

        Button(cut, "Daten an OBS senden").Click();

        // Five Send_ keys are expected, one for each linked source, and each carries the value
        // shown for its field.
        cut.WaitForAssertion(() => Assert.Equal(5, texts.Keys.Count(k => k.StartsWith("Send_"))), TimeSpan.FromSeconds(10));
        Assert.Equal(("Ansgar", "Bertholt", "9", "3", "1777"), (texts["Send_Name_1"], texts["Send_Name_2"], texts["Send_Defeats_1"], texts["Send_Liga"], texts["Send_MaxElo_2"]));
    }
}
