/*
 * Shows the open lobbies that include at least one of the given participants, each with a join
 * link and a spectate link. On initialization it loads once and then refreshes every 30 seconds
 * until Dispose cancels the loop's token. Each refresh asks the proxy client for the lobbies,
 * removes those without a participant slot, records the time and replaces the list. Unlike the
 * match view, there is no player lookup: names and elo are built while drawing, through the helper
 * service and the Participants list.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using System.Net.Http.Json;
using Landelin.Dashboard.Interfaces;
using Landelin.Dashboard.Models;

namespace Landelin.Dashboard.Components;

public class OpenLobbiesComponent : ComponentBase, IDisposable
{
    [Parameter]
    public required List<Participant> Participants { get; set; }
    [Inject] private IAoE2NetProxyClient? aoe2NetProxyClient { get; set; }
    [Inject] private IStringHelperService? StringHelperService { get; set; }

    /// <summary>
    /// A successful refresh replaces this list as a whole, and it is drawn newest LobbyId first.
    /// </summary>
    private List<AoE2LobbyLobby> lobbies = new();
    private bool loadingOpenLobbies;
    private readonly CancellationTokenSource timerCancellation = new();
    private DateTime lastLobbyRefresh = DateTime.Now;

    /// <summary>
    /// Sequence numbers are fixed literals tied to their place in the code; keep them unique and
    /// stable when editing.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.AddMarkupContent(0, "<h4 class=\"text-center\">Lobbies</h4>");
        // An empty list shows a centered line with the last refresh time, and a spinner while a
        // load is running.
        if (lobbies.Count == 0)
        {
            builder.OpenElement(1, "p");
            builder.AddAttribute(2, "class", "text-center");
            if (loadingOpenLobbies)
            {
                builder.AddMarkupContent(3, "<div class=\"spinner-border spinner-border-sm\" role=\"status\"><span class=\"visually-hidden\">Lade offene Lobbies...</span></div>");
            }
            builder.AddContent(4, "        Keine Lobbies gefunden - ");
            builder.AddContent(5, lastLobbyRefresh.ToString("HH:mm:ss"));
            builder.CloseElement();
            return;
        }

        builder.OpenElement(6, "table");
        builder.AddAttribute(7, "class", "table table-dark table-striped table-sm table-hover caption-top");
        builder.OpenElement(8, "caption");
        if (loadingOpenLobbies)
        {
            builder.AddMarkupContent(9, "<div class=\"spinner-border spinner-border-sm\" role=\"status\"><span class=\"visually-hidden\">Lade offene Spiele...</span></div>");
        }
        builder.AddContent(10, lastLobbyRefresh.ToString("HH:mm:ss"));
        builder.CloseElement();
        builder.AddMarkupContent(11, "\r\n        ");
        // The header is one static markup block because this table has no optional columns.
        builder.AddMarkupContent(12, "<thead><tr><th scope=\"col\">Info</th>\r\n                <th scope=\"col\">Spieler</th>\r\n                <th scope=\"col\">Liga</th>\r\n                <th scope=\"col\">Map</th>\r\n                <th scope=\"col\">Aktion</th></tr></thead>\r\n        ");

        builder.OpenElement(13, "tbody");
        builder.AddAttribute(14, "class", "table-group-divider");
        foreach (var lobby in lobbies.OrderByDescending(l => l.LobbyId))
        {
            builder.OpenElement(15, "tr");

            builder.OpenElement(16, "td");
            builder.AddContent(17, lobby.Description);
            builder.AddMarkupContent(18, " <br>\r\n                        ");
            builder.AddContent(19, lobby.LobbyId);
            builder.CloseElement();
            builder.AddMarkupContent(20, "\r\n                    ");

            builder.OpenElement(21, "td");
            foreach (var slot in lobby.Slots)
            {
                // When a slot has no name, it is looked up by ProfileId from Participants. The
                // non-breaking space keeps the name and elo together on one line.
                if (slot.Name == null)
                {
                    builder.AddContent(22, StringHelperService.GetPlayerName(slot.ProfileId, Participants));
                    builder.AddContent(23, "\u00A0");
                    builder.AddContent(24, StringHelperService.GetPlayerElo(slot.ProfileId, true, Participants));
                    builder.AddMarkupContent(25, " <br>");
                }
                else
                {
                    builder.AddContent(26, slot.Name);
                    builder.AddContent(27, "\u00A0");
                    builder.AddContent(28, StringHelperService.GetPlayerElo(slot.ProfileId, true, Participants));
                    builder.AddMarkupContent(29, " <br>");
                }
            }
            builder.CloseElement();
            builder.AddMarkupContent(30, "\r\n                    ");

            builder.OpenElement(31, "td");
            // The league cell is computed from all slots in the lobby together with the
            // Participants list.
            builder.AddContent(32, StringHelperService.GetLeague(lobby.Slots, Participants));
            builder.CloseElement();
            builder.AddMarkupContent(33, "\r\n                    ");

            builder.OpenElement(34, "td");
            builder.AddContent(35, lobby.Map);
            builder.CloseElement();
            builder.AddMarkupContent(36, "\r\n                    ");

            builder.OpenElement(37, "td");
            builder.OpenElement(38, "a");
            builder.AddAttribute(39, "href", StringHelperService.GetJoinUrl(lobby.LobbyId));
            builder.AddAttribute(40, "title", "Beitreten");
            builder.AddAttribute(41, "target", "_blank");
            builder.AddAttribute(42, "class", "btn btn-primary");
            builder.AddMarkupContent(43, "<span class=\"oi oi-account-login align\" aria-hidden=\"true\"></span>");
            builder.CloseElement();
            builder.AddMarkupContent(44, "\r\n                        ");
            builder.OpenElement(45, "a");
            builder.AddAttribute(46, "href", StringHelperService.GetSpectatorUrl(lobby.LobbyId));
            builder.AddAttribute(47, "title", "Zuschauen");
            builder.AddAttribute(48, "target", "_blank");
            builder.AddAttribute(49, "class", "btn btn-primary");
            builder.AddMarkupContent(50, "<span class=\"oi oi-eye align\" aria-hidden=\"true\"></span>");
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
        }
        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// The loop task is discarded, so refreshes continue in the background, with the first tick 30
    /// seconds after the initial load.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        await this.GetOpenLobbies();
        _ = OpenLobbiesTimer();
    }

    /// <summary>
    /// A failed request only clears the spinner. The previous lobbies and the
    /// refresh time stay as they were.
    /// </summary>
    private async Task GetOpenLobbies()
    {
        // The flag is raised and a redraw is requested first, so the spinner is visible while the
        // request is pending.
        loadingOpenLobbies = true;
        StateHasChanged();

        var lobbyRequest = await this.aoe2NetProxyClient.GetOpenLobbies();
        if (!lobbyRequest.IsSuccessStatusCode)
        {
            loadingOpenLobbies = false;
            StateHasChanged();
            return;
        }
        // This local lobbies hides the field of the same name; the field is assigned through
        // this.lobbies further down.
        var lobbies = await lobbyRequest.Content.ReadFromJsonAsync<List<AoE2LobbyLobby>>();
        if (lobbies == null)
        {
            loadingOpenLobbies = false;
            StateHasChanged();
            return;
        }

        var participantIds = Participants.Select(p => p.Id).ToArray();
        // Ids are collected first and removed afterwards, because changing the list while a
        // foreach runs over it would throw.
        var lobbiesToDelete = new List<int>();
        foreach (var lobby in lobbies)
        {
            var participantsInLobby = lobby.Slots.Where(p => participantIds.Contains(p.ProfileId)).ToList();
            if (participantsInLobby.Count == 0)
            {
                lobbiesToDelete.Add(lobby.LobbyId);
            }
        }

        foreach (var lobbyId in lobbiesToDelete)
        {
            lobbies.RemoveAll(l => l.LobbyId == lobbyId);
        }

        // The time is recorded only on success, so after a failure the caption keeps showing the
        // last good refresh.
        lastLobbyRefresh = DateTime.Now;
        this.lobbies = lobbies;
        loadingOpenLobbies = false;
        StateHasChanged();
    }

    private async Task OpenLobbiesTimer()
    {
        using var timer = new PeriodicTimer(TimeSpan.FromSeconds(30));
        // When Dispose cancels the token, WaitForNextTickAsync throws outside the try, which ends
        // the loop and disposes the timer.
        while (await timer.WaitForNextTickAsync(timerCancellation.Token))
        {
            try
            {
                await this.GetOpenLobbies();
            }
            catch (Exception)
            {
                // A refresh that throws counts as a failed request, and the next tick tries again.
                loadingOpenLobbies = false;
                StateHasChanged();
            }
        }
    }

    /// <summary>
    /// Cancelling stops the loop at its next wait. A fetch that is already running still completes.
    /// </summary>
    public void Dispose() => timerCancellation.Cancel();
}
