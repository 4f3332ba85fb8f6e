using Bunit;
using Landelin.Dashboard.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;

namespace Landelin.Dashboard.Tests;

/// <summary>
/// IClassFixture gives every test of this class the same StandInServer, so tests here only read its
/// data and never change it.
/// </summary>
public class LiveSectionTests : IClassFixture<StandInServer>
{
    private readonly StandInServer server;

    public LiveSectionTests(StandInServer server) => this.server = server;

    [Fact]
    public void Start_loads_the_participants_with_their_elo_and_shows_the_sections()
    {
        using var context = server.CreateContext();
        var cut = context.Render<App>();

        cut.WaitForAssertion(() => Assert.Contains("Ansgar\u00A0(1850)", cut.Find("table").TextContent), TimeSpan.FromSeconds(10));
        Assert.Contains("Laufende Spiele", cut.Markup);
        Assert.Contains("Drafts", cut.Markup);
        Assert.Contains("Spiel Historie", cut.Markup);
    }

    [Fact]
    public void Info_and_obs_panels_are_modals_opened_by_their_buttons()
    {
        using var context = server.CreateContext();
        var cut = context.Render<App>();

        foreach (var modal in new[] { "faqModal", "obsModal" })
        {
            // Each info panel must have a button that toggles a Bootstrap modal aimed at its id,
            // and the target element must carry the modal class.
            Assert.NotNull(cut.Find($"button[data-bs-toggle=modal][data-bs-target='#{modal}']"));
            Assert.Contains("modal", cut.Find($"#{modal}").ClassList);
        }
        Assert.Contains("Plünderparty Webseite", cut.Find("#faqModal").TextContent);
    }

    [Fact]
    public async Task Open_lobbies_show_only_lobbies_with_a_participant_and_their_links()
    {
        using var context = server.CreateContext();
        var participants = await StandInServer.LoadParticipantsAsync(context);
        var cut = context.Render<OpenLobbiesComponent>(p => p.Add(c => c.Participants, participants));

        // Two rows means lobbies without a participant are dropped; 300002 is such a lobby.
        WaitForRows(cut, 2);
        Assert.DoesNotContain("300002", cut.Markup);
        var training = cut.FindAll("tbody tr").Single(r => r.TextContent.Contains("300001"));
        Assert.Contains("Ansgar\u00A0(1850)", training.TextContent);
        Assert.Contains("1A", training.TextContent);
        // Both links are expected, in this order, for the lobby id 300001.
        Assert.Equal(["aoe2de://0/300001", "aoe2de://1/300001"], training.QuerySelectorAll("a").Select(a => a.GetAttribute("href")));
        // A slot without a name is named from the participants.
        Assert.Contains("Bertholt\u00A0(1720)", cut.FindAll("tbody tr").Single(r => r.TextContent.Contains("300003")).TextContent);
    }

    [Fact]
    public async Task Running_matches_show_participants_with_ratings_and_the_switches_filter_them()
    {
        using var context = server.CreateContext();
        var participants = await StandInServer.LoadParticipantsAsync(context);
        var cut = context.Render<OnGoingMatchComponent>(p => p.Add(c => c.Participants, participants));

        // Only two of the running matches have a participant; 400003 has none.
        WaitForRows(cut, 2);
        Assert.DoesNotContain("400003", cut.Markup);
        var automatch = cut.FindAll("tbody tr").Single(r => r.TextContent.Contains("AUTOMATCH"));
        Assert.Contains("1850", automatch.TextContent);
        Assert.Contains("1450", automatch.TextContent);
        // The average is taken over the two ratings of the row: (1850 + 1450) / 2 = 1650.
        Assert.Contains("Ø 1650 Elo", automatch.TextContent);
        // A slot without a name gets it from the Elo service.
        Assert.Contains("Dagobert", cut.FindAll("tbody tr").Single(r => r.TextContent.Contains("400002")).TextContent);

        // Each switch change runs through InvokeAsync so it happens on the renderer's dispatcher.
        // Turning the ranked switch off hides the AUTOMATCH row. With ranked back on, the map
        // switch alone also hides it while P9 Arena stays. Turning the spoiler switch off hides
        // the civilisation name Koreaner.
        await cut.InvokeAsync(() => cut.Find("#rankedSwitch").Change(false));
        Assert.DoesNotContain("AUTOMATCH", cut.Markup);
        await cut.InvokeAsync(() => cut.Find("#rankedSwitch").Change(true));
        await cut.InvokeAsync(() => cut.Find("#mapSwitch").Change(true));
        Assert.DoesNotContain("AUTOMATCH", cut.Markup);
        Assert.Contains("P9 Arena", cut.Markup);
        await cut.InvokeAsync(() => cut.Find("#spoilerSwitch").Change(false));
        Assert.DoesNotContain("Koreaner", cut.Markup);
    }

    [Fact]
    public async Task Drafts_of_the_tournament_can_be_copied_and_watched()
    {
        using var context = server.CreateContext();
        var cut = context.Render<DraftComponent>();

        // Two rows are expected, and the draft of the player Fremder is not among them.
        WaitForRows(cut, 2);
        Assert.DoesNotContain("Fremder", cut.Markup);
        var first = cut.FindAll("tbody tr")[0];
        Assert.Contains("Civs", first.TextContent);
        Assert.Equal("https://aoe2cm.net/spectate/aBcDe", first.QuerySelector("a")!.GetAttribute("href"));

        // Clicking the row's button writes the spectate link to the clipboard through JS interop,
        // which bUnit records and which VerifyInvoke reads back.
        await cut.InvokeAsync(() => cut.Find("tbody tr button").Click());
        Assert.Equal("https://aoe2cm.net/spectate/aBcDe", context.JSInterop.VerifyInvoke("navigator.clipboard.writeText").Arguments[0]);
    }

    /// <summary>
    /// Waits until a section's fetch is done and its table holds the given number of rows.
    /// </summary>
    internal static void WaitForRows<T>(IRenderedComponent<T> cut, int rows) where T : Microsoft.AspNetCore.Components.IComponent =>
        cut.WaitForAssertion(() =>
        {
            // Both conditions are retried together until they hold or ten seconds pass; checking
            // the spinner too means a table that is still loading can't pass the row count.
            Assert.Empty(cut.FindAll(".spinner-border"));
            Assert.Equal(rows, cut.FindAll("tbody tr").Count);
        }, TimeSpan.FromSeconds(10));
}

/// <summary>
/// With a failing server, each section must drop its spinner and show its empty-state text rather
/// than stay in the loading state.
/// </summary>
public class FailedRequestTests : IClassFixture<FailingStandInServer>
{
    private readonly FailingStandInServer server;

    public FailedRequestTests(FailingStandInServer server) => this.server = server;

    [Fact]
    public void A_failed_request_only_clears_the_spinner()
    {
        using var context = server.CreateContext();
        // Empty participant lists are enough here, since no lobby or match data is expected to
        // arrive.
        var lobbies = context.Render<OpenLobbiesComponent>(p => p.Add(c => c.Participants, []));
        var matches = context.Render<OnGoingMatchComponent>(p => p.Add(c => c.Participants, []));
        var drafts = context.Render<DraftComponent>();

        lobbies.WaitForAssertion(() => Assert.Empty(lobbies.FindAll(".spinner-border")), TimeSpan.FromSeconds(10));
        matches.WaitForAssertion(() => Assert.Empty(matches.FindAll(".spinner-border")), TimeSpan.FromSeconds(10));
        drafts.WaitForAssertion(() => Assert.Empty(drafts.FindAll(".spinner-border")), TimeSpan.FromSeconds(10));
        Assert.Contains("Keine Lobbies gefunden", lobbies.Markup);
        Assert.Contains("Keine Spiele gefunden", matches.Markup);
        Assert.Contains("Keine Drafts gefunden", drafts.Markup);
    }
}

/// <summary>
/// Needs no fixture; it starts its own servers so it can change their files and stop one of them
/// mid-test.
/// </summary>
public class RefreshTests
{
    [Fact]
    public async Task A_tick_shows_an_empty_answer_outlives_a_lost_service_and_ends_with_the_section()
    {
        // StartOnCopyAsync returns a server together with the path of its private data folder,
        // which the test then rewrites.
        var (emptied, data) = await StandInServer.StartOnCopyAsync();
        var (lost, _) = await StandInServer.StartOnCopyAsync();
        using var emptiedContext = emptied.CreateContext();
        using var lostContext = lost.CreateContext();
        // A third context on the emptied server, whose sections are later disposed to show that
        // their refresh stops.
        using var removedContext = emptied.CreateContext();
        var requests = 0;
        // The handler is added to every HttpClient of this context only, so requests counts just
        // the calls of the sections that will be removed.
        removedContext.Services.ConfigureHttpClientDefaults(b => b.AddHttpMessageHandler(() => new CountingHandler(() => Interlocked.Increment(ref requests))));
        var participants = await StandInServer.LoadParticipantsAsync(emptiedContext);
        // Renders both sections and waits until each shows two rows, so every context starts from
        // a full first load.
        IRenderedComponent<IComponent>[] Sections(BunitContext context)
        {
            IRenderedComponent<IComponent>[] sections =
            [
                context.Render<OpenLobbiesComponent>(p => p.Add(c => c.Participants, participants)),
                context.Render<OnGoingMatchComponent>(p => p.Add(c => c.Participants, participants)),
            ];
            Array.ForEach(sections, section => LiveSectionTests.WaitForRows(section, 2));
            return sections;
        }
        var emptiedSections = Sections(emptiedContext);
        var lostSections = Sections(lostContext);
        Sections(removedContext);

        // The emptied server now answers with empty arrays, the lost server is gone, and the
        // removed sections are disposed before the request count is taken.
        File.WriteAllText(Path.Combine(data, "lobbies.json"), "[]");
        File.WriteAllText(Path.Combine(data, "matches.json"), "[]");
        await lost.DisposeAsync();
        await removedContext.DisposeComponentsAsync();
        var requestsBefore = requests;
        // Each section refreshes 30 seconds after its first load.
        await Task.Delay(TimeSpan.FromSeconds(35));

        // A refresh with an empty answer replaces the old rows with the empty-state text.
        Assert.Contains("Keine Lobbies gefunden", emptiedSections[0].Markup);
        Assert.Contains("Keine Spiele gefunden", emptiedSections[1].Markup);
        // A refresh that reaches no server keeps the last two rows and shows no spinner.
        Assert.All(lostSections, section =>
        {
            Assert.Empty(section.FindAll(".spinner-border"));
            Assert.Equal(2, section.FindAll("tbody tr").Count);
        });
        // No request after disposal means a disposed section's refresh never fires.
        Assert.Equal(requestsBefore, requests);
        await emptied.DisposeAsync();
    }

    /// <summary>
    /// Counts each outgoing request before passing it on unchanged to the next handler.
    /// </summary>
    private sealed class CountingHandler(Action count) : DelegatingHandler
    {
        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            count();
            return base.SendAsync(request, cancellationToken);
        }
    }
}
