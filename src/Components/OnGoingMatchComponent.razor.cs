/*
 * Shows the in-progress matches that include at least one of the given participants, with three
 * switches that filter rows and hide columns while the page is drawn. On initialization it loads
 * the matches once and then starts a refresh loop that runs every 30 seconds until Dispose cancels
 * its token. Each refresh asks the proxy client for the matches and drops any match with no
 * participant slot. It then looks up each remaining match's players through the other client to
 * fill in ratings and missing names, and finally swaps in the new list and records the refresh
 * time. The loading flag shows a spinner in both the empty view and the table view.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using System.Net.Http.Json;
using Landelin.Dashboard.Interfaces;
using Landelin.Dashboard.Models;

namespace Landelin.Dashboard.Components;

public class OnGoingMatchComponent : ComponentBase, IDisposable
{
    /// <summary>
    /// The participant Ids are matched against slot ProfileIds in two places: to filter matches in
    /// GetOngoingMatches and to bold names in the player column.
    /// </summary>
    [Parameter]
    public required List<Participant> Participants { get; set; }
    [Inject] private ILandeLinClient? landeLinClient { get; set; }
    [Inject] private IAoE2NetProxyClient? aoe2NetProxyClient { get; set; }
    [Inject] private IStringHelperService? StringHelperService { get; set; }

    /// <summary>
    /// A successful refresh replaces this list as a whole, and it is drawn in descending LobbyId
    /// order.
    /// </summary>
    private List<AoE2LobbyMatch> matches = new();
    private bool loadingOngoingMatches;
    /// <summary>
    /// Dispose cancels this token to end the refresh loop in OnGoingMatchTimer.
    /// </summary>
    private readonly CancellationTokenSource timerCancellation = new();
    /// <summary>
    /// Starts at construction time, so the empty view shows a time before the first refresh
    /// finishes.
    /// </summary>
    private DateTime lastOngoingRefresh = DateTime.Now;
    /// <summary>
    /// The three switches below are read only in BuildRenderTree, so flipping one redraws the
    /// current list without fetching again: ranked false hides AUTOMATCH rows, maps true keeps only
    /// maps starting with "P9", and spoiler false hides the Civs and Map columns.
    /// </summary>
    private bool ranked = true;
    private bool maps = false;
    private bool spoiler = true;

    /// <summary>
    /// Each sequence number is a fixed literal tied to its place in the code, and Blazor's diffing
    /// relies on them, so keep them unique and stable when editing.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.AddMarkupContent(0, "<h4 class=\"text-center\">Laufende Spiele</h4>\r\n\r\n");
        builder.OpenElement(1, "div");
        builder.AddAttribute(2, "class", "d-flex flex-row-reverse");

        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "p-2");
        builder.OpenElement(5, "div");
        builder.AddAttribute(6, "class", "form-check form-check-reverse form-switch");
        builder.OpenElement(7, "input");
        builder.AddAttribute(8, "class", "form-check-input");
        builder.AddAttribute(9, "type", "checkbox");
        builder.AddAttribute(10, "role", "switch");
        builder.AddAttribute(11, "id", "mapSwitch");
        builder.AddAttribute(12, "checked", BindConverter.FormatValue(maps));
        // The binder writes the checkbox's new bool into the field on change, and the event causes
        // a redraw that applies the filter.
        builder.AddAttribute(13, "onchange", EventCallback.Factory.CreateBinder(this, value => maps = value, maps));
        builder.SetUpdatesAttributeName("checked");
        builder.CloseElement();
        builder.AddMarkupContent(14, "\r\n            ");
        builder.AddMarkupContent(15, "<label class=\"form-check-label\" for=\"mapSwitch\">&nbsp;Nur Mappack</label>");
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(16, "\r\n    ");

        builder.OpenElement(17, "div");
        builder.AddAttribute(18, "class", "p-2");
        builder.OpenElement(19, "div");
        builder.AddAttribute(20, "class", "form-check form-check-reverse form-switch");
        builder.OpenElement(21, "input");
        builder.AddAttribute(22, "class", "form-check-input");
        builder.AddAttribute(23, "type", "checkbox");
        builder.AddAttribute(24, "role", "switch");
        builder.AddAttribute(25, "id", "rankedSwitch");
        builder.AddAttribute(26, "checked", BindConverter.FormatValue(ranked));
        builder.AddAttribute(27, "onchange", EventCallback.Factory.CreateBinder(this, value => ranked = value, ranked));
        builder.SetUpdatesAttributeName("checked");
        builder.CloseElement();
        builder.AddMarkupContent(28, "\r\n            ");
        builder.AddMarkupContent(29, "<label class=\"form-check-label\" for=\"rankedSwitch\">&nbsp;Ranked</label>");
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(30, "\r\n    ");

        builder.OpenElement(31, "div");
        builder.AddAttribute(32, "class", "p-2");
        builder.OpenElement(33, "div");
        builder.AddAttribute(34, "class", "form-check form-check-reverse form-switch");
        builder.OpenElement(35, "input");
        builder.AddAttribute(36, "class", "form-check-input");
        builder.AddAttribute(37, "type", "checkbox");
        builder.AddAttribute(38, "role", "switch");
        builder.AddAttribute(39, "id", "spoilerSwitch");
        builder.AddAttribute(40, "checked", BindConverter.FormatValue(spoiler));
        builder.AddAttribute(41, "onchange", EventCallback.Factory.CreateBinder(this, value => spoiler = value, spoiler));
        builder.SetUpdatesAttributeName("checked");
        builder.CloseElement();
        builder.AddMarkupContent(42, "\r\n            ");
        builder.AddMarkupContent(43, "<label class=\"form-check-label\" for=\"spoilerSwitch\">&nbsp;Spoiler</label>");
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        // This early return covers only an empty list: if every match is hidden by the switches,
        // the table still appears with its header and an empty body.
        if (matches.Count == 0)
        {
            builder.OpenElement(44, "p");
            builder.AddAttribute(45, "class", "text-center");
            if (loadingOngoingMatches)
            {
                builder.AddMarkupContent(46, "<div class=\"spinner-border spinner-border-sm\" role=\"status\"><span class=\"visually-hidden\">Lade laufende Spiele...</span></div>");
            }
            builder.AddContent(47, "        Keine Spiele gefunden - ");
            builder.AddContent(48, lastOngoingRefresh.ToString("HH:mm:ss"));
            builder.CloseElement();
            return;
        }

        builder.OpenElement(49, "table");
        builder.AddAttribute(50, "class", "table table-dark table-striped table-sm table-hover caption-top");
        builder.OpenElement(51, "caption");
        if (loadingOngoingMatches)
        {
            builder.AddMarkupContent(52, "<div class=\"spinner-border spinner-border-sm\" role=\"status\"><span class=\"visually-hidden\">Lade laufende Spiele...</span></div>");
        }
        builder.AddContent(53, lastOngoingRefresh.ToString("HH:mm:ss"));
        builder.CloseElement();
        builder.AddMarkupContent(54, "\r\n        ");

        builder.OpenElement(55, "thead");
        builder.OpenElement(56, "tr");
        builder.AddMarkupContent(57, "<th scope=\"col\">Info</th>\r\n                ");
        builder.AddMarkupContent(58, "<th scope=\"col\">Spieler</th>\r\n                ");
        builder.AddMarkupContent(59, "<th scope=\"col\">Elo</th>");
        // The header cells added under spoiler must match the body cells added under the same flag
        // further down, or the columns will shift.
        if (spoiler)
        {
            builder.AddMarkupContent(60, "<th scope=\"col\">Civs</th>\r\n                    ");
            builder.AddMarkupContent(61, "<th scope=\"col\">Map</th>");
        }
        builder.AddMarkupContent(62, "<th scope=\"col\">Liga</th>\r\n                ");
        builder.AddMarkupContent(63, "<th scope=\"col\">Aktion</th>");
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(64, "\r\n        ");

        builder.OpenElement(65, "tbody");
        builder.AddAttribute(66, "class", "table-group-divider");
        foreach (var match in matches.OrderByDescending(l => l.LobbyId))
        {
            // The comparison with "AUTOMATCH" is exact and case-sensitive.
            if (!ranked && match.Description.Equals("AUTOMATCH"))
            {
                continue;
            }

            if (maps && !match.Map.StartsWith("P9"))
            {
                continue;
            }

            builder.OpenElement(67, "tr");

            builder.OpenElement(68, "td");
            builder.AddContent(69, match.Description);
            builder.AddMarkupContent(70, " <br>\r\n                        ");
            builder.AddContent(71, match.LobbyId);
            builder.AddMarkupContent(72, "<br>\r\n                        ");
            builder.AddContent(73, StringHelperService.GetStartedTime(match.StartGameTime));
            builder.AddMarkupContent(74, "<br>\r\n                        ");
            builder.AddContent(75, StringHelperService.GetAverageMatchElo(match.Slots));
            builder.CloseElement();
            builder.AddMarkupContent(76, "\r\n                    ");

            builder.OpenElement(77, "td");
            // Slots are sorted by their Team string, so "10" comes before "2". The Elo and Civs
            // columns use the same order, so line n of each column belongs to the same player.
            foreach (var player in match.Slots.OrderBy(p => p.Team))
            {
                // The "-" check comes first so that int.Parse never sees it. For example, team "2"
                // in a four-slot match shows "[2] Name", while a one-on-one shows no team tag.
                if (match.Slots.Count > 2 && player.Team != "-" && int.Parse(player.Team) > 0)
                {
                    builder.AddContent(78, "[");
                    builder.AddContent(79, player.Team);
                    builder.AddContent(80, "] ");
                }

                if (Participants.Any(p => p.Id == player.ProfileId))
                {
                    builder.OpenElement(81, "b");
                    builder.AddContent(82, player.Name);
                    builder.CloseElement();
                    builder.AddMarkupContent(83, "\r\n                                    <br>");
                }
                else
                {
                    builder.AddContent(84, player.Name);
                    builder.AddMarkupContent(85, "<br>");
                }
            }
            builder.CloseElement();
            builder.AddMarkupContent(86, "\r\n                    ");

            builder.OpenElement(87, "td");
            foreach (var slot in match.Slots.OrderBy(p => p.Team))
            {
                // A rating of zero or less still writes a bare line break, which keeps this column
                // in line with the player names.
                if (slot.Rating > 0)
                {
                    builder.OpenElement(88, "span");
                    builder.AddContent(89, slot.Rating);
                    builder.CloseElement();
                    builder.AddMarkupContent(90, "\r\n                                <br>");
                }
                else
                {
                    builder.AddMarkupContent(91, "<br>");
                }
            }
            builder.CloseElement();

            if (spoiler)
            {
                builder.OpenElement(92, "td");
                foreach (var slot in match.Slots.OrderBy(p => p.Team))
                {
                    builder.AddContent(93, slot.Civ);
                    builder.AddMarkupContent(94, " <br>");
                }
                builder.CloseElement();
                builder.AddMarkupContent(95, "\r\n                        ");
                builder.OpenElement(96, "td");
                builder.AddContent(97, match.Map);
                builder.CloseElement();
            }

            builder.OpenElement(98, "td");
            builder.AddContent(99, StringHelperService.GetLeague(match.Slots, Participants));
            builder.CloseElement();
            builder.AddMarkupContent(100, "\r\n                    ");

            builder.OpenElement(101, "td");
            builder.OpenElement(102, "a");
            builder.AddAttribute(103, "href", StringHelperService.GetSpectatorUrl(match.LobbyId));
            builder.AddAttribute(104, "target", "_blank");
            builder.AddAttribute(105, "title", "Zuschauen");
            builder.AddAttribute(106, "class", "btn btn-primary");
            builder.AddMarkupContent(107, "<span class=\"oi oi-eye align\" aria-hidden=\"true\"></span>");
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
        }
        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// The loop task is discarded rather than awaited, so initialization ends after the first load
    /// while refreshes go on in the background. The first tick comes 30 seconds later.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        await GetOngoingMatches();
        _ = OnGoingMatchTimer();
    }

    /// <summary>
    /// A failed request only clears the spinner. The previous matches and the
    /// refresh time stay as they were.
    /// </summary>
    private async Task GetOngoingMatches()
    {
        // The flag is set and a redraw is requested before the request starts, so the spinner is
        // visible while the request is pending.
        loadingOngoingMatches = true;
        StateHasChanged();

        var matchRequest = await this.aoe2NetProxyClient.GetOngoingMatches();
        if (!matchRequest.IsSuccessStatusCode)
        {
            loadingOngoingMatches = false;
            StateHasChanged();
            return;
        }

        var ongoingMatches = await matchRequest.Content.ReadFromJsonAsync<List<AoE2LobbyMatch>>();
        if (ongoingMatches == null)
        {
            loadingOngoingMatches = false;
            StateHasChanged();
            return;
        }

        var participantIds = Participants.Select(p => p.Id).ToArray();
        // The Ids are collected first and removed afterwards, because removing from ongoingMatches
        // while a foreach runs over it would throw. RemoveAll removes every entry that shares a
        // LobbyId.
        var matchesToRemove = new List<int>();
        foreach (var match in ongoingMatches)
        {
            var participantsInMatch = match.Slots.Where(p => participantIds.Contains(p.ProfileId)).ToList();
            if (participantsInMatch.Count == 0)
            {
                matchesToRemove.Add(match.LobbyId);
            }
        }

        foreach (var lobbyId in matchesToRemove)
        {
            ongoingMatches.RemoveAll(l => l.LobbyId == lobbyId);
        }

        // Each remaining match gets one sequential GetPlayers call with its ProfileIds joined by
        // commas, for example "111,222".
        foreach (var match in ongoingMatches)
        {
            var playerIds = string.Join(",", match.Slots.Select(p => p.ProfileId));
            var ratedPlayers = await this.landeLinClient.GetPlayers(playerIds);
            foreach (var player in match.Slots)
            {
                var playerRank = ratedPlayers.FirstOrDefault(p => p.Id == player.ProfileId);
                // If the player isn't found, or has null Ratings, the Rating keeps the value from
                // the JSON. Otherwise it becomes the Type 3 rating, or 0 when there is none.
                if (playerRank != null && playerRank.Ratings != null)
                {
                    var rankValue = playerRank.Ratings.FirstOrDefault(r => r.Type == 3);
                    if (rankValue != null)
                    {
                        player.Rating = rankValue.Rating;
                    }
                    else
                    {
                        player.Rating = 0;
                    }
                }

                // A name from the lookup is used only when the slot's own name is empty.
                if (string.IsNullOrEmpty(player.Name) && playerRank != null)
                {
                    player.Name = playerRank.Name;
                }
            }
        }

        // The list is assigned only after all ratings and names are filled in, so a redraw during
        // the lookups still shows the previous complete list.
        this.matches = ongoingMatches;
        lastOngoingRefresh = DateTime.Now;
        loadingOngoingMatches = false;
        StateHasChanged();
    }

    private async Task OnGoingMatchTimer()
    {
        using var timer = new PeriodicTimer(TimeSpan.FromSeconds(30));
        // After Dispose cancels the token, WaitForNextTickAsync throws OperationCanceledException
        // outside the try, which ends the loop, and the using disposes the timer.
        while (await timer.WaitForNextTickAsync(timerCancellation.Token))
        {
            try
            {
                await this.GetOngoingMatches();
            }
            catch (Exception)
            {
                // A refresh that throws counts as a failed request, and the next tick tries again.
                loadingOngoingMatches = false;
                StateHasChanged();
            }
        }
    }

    /// <summary>
    /// Cancelling here stops the loop at its next wait. A refresh that is already running still
    /// completes.
    /// </summary>
    public void Dispose() => timerCancellation.Cancel();
}
