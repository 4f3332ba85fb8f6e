/*
 * Calls the string helper directly on hand-built values, without a server, to check league
 * merging, map names, average ratings, player lookups, calendar parsing and display formats.
 */
using AoE2Net.Client.Classes;
using Landelin.Dashboard.Models;
using Landelin.Dashboard.Services;

namespace Landelin.Dashboard.Tests;

public class StringHelperServiceTests
{
    private readonly StringHelperService service = new();

    /// <summary>
    /// Each participant's name is P followed by its id, so name lookups can be checked against a
    /// predictable string.
    /// </summary>
    private static Participant P(int id, string league) => new() { Id = id, Name = $"P{id}", League = league };

    private static readonly List<Participant> Participants = [P(1, "A1"), P(2, "A2"), P(3, "B1")];

    /// <summary>
    /// A1 and A2 share only their letter, so they merge to A, while A1 with B1 gives A1. An unknown
    /// id is skipped, so 3 with 9 gives B1. With no known player the result is empty.
    /// </summary>
    [Theory]
    [InlineData(new[] { 1, 2 }, "A")]
    [InlineData(new[] { 1, 3 }, "A1")]
    [InlineData(new[] { 3, 9 }, "B1")]
    [InlineData(new[] { 8, 9 }, "")]
    public void League_of_known_players_is_merged_to_the_common_letter(int[] ids, string expected)
    {
        Assert.Equal(expected, service.GetLeague(ids.Select(id => new AoE2LobbySlot { ProfileId = id }).ToList(), Participants));
        Assert.Equal(expected, service.GetLeague(ids.Select(id => new OngoingMatchPlayer { ProfileId = id }).ToList(), Participants));
        Assert.Equal(expected, service.GetLeague(ids.Select(id => new LobbyPlayer { ProfileId = id }).ToList(), Participants));
    }

    [Fact]
    public void Map_names_come_from_the_type_or_from_the_rms_name_for_custom_maps()
    {
        // Most map types give a fixed name and ignore the file, but type 59 takes the rms file
        // name without its extension. An unlisted type gives Unbekannt.
        Assert.Equal("Arabien", service.GetMapName(9, "ignored.rms"));
        Assert.Equal("P9_Schwarzwald", service.GetMapName(59, "P9_Schwarzwald.rms"));
        Assert.Equal("Unbekannt", service.GetMapName(1, "x.rms"));
    }

    [Fact]
    public void Average_elo_counts_only_rated_players_and_truncates()
    {
        // Ratings of 1000 and 1001 average to 1000.5, which is shown as 1000. Null, 0 and -1
        // ratings are left out, and when none remain the text is empty.
        Assert.Equal("Ø 1000 Elo", service.GetAverageMatchElo(new List<LeaderboardMatchPlayer>
            { new() { Rating = 1000 }, new() { Rating = 1001 }, new() { Rating = null } }));
        Assert.Equal("Ø 1500 Elo", service.GetAverageMatchElo(new List<AoE2LobbySlot> { new() { Rating = 1500 }, new() { Rating = 0 } }));
        Assert.Equal("Ø 1200 Elo", service.GetAverageMatchElo(new List<OngoingMatchPlayer> { new() { Rating = 1200 }, new() { Rating = -1 } }));
        Assert.Equal("", service.GetAverageMatchElo(new List<AoE2LobbySlot> { new() { Rating = 0 } }));
    }

    [Fact]
    public void Player_name_and_elo_have_placeholders_for_missing_players()
    {
        var rated = P(5, "A1");
        rated.AoE = new AoEData { Rating = 1777 };
        List<Participant> participants = [rated, P(6, "B1")];

        // A null id gives Unbekannt, while an id that is not among the participants gives Unknown.
        Assert.Equal("Unbekannt", service.GetPlayerName(null, participants));
        Assert.Equal("Unknown", service.GetPlayerName(7, participants));
        Assert.Equal("P5", service.GetPlayerName(5, participants));
        // The flag chooses whether the rating is put in parentheses. A participant without rating
        // data, or an unknown id, gives an empty string.
        Assert.Equal("(1777)", service.GetPlayerElo(5, true, participants));
        Assert.Equal("1777", service.GetPlayerElo(5, false, participants));
        Assert.Equal("", service.GetPlayerElo(6, true, participants));
        Assert.Equal("", service.GetPlayerElo(7, true, participants));
    }

    [Fact]
    public void Calendar_items_are_split_into_league_players_and_casts()
    {
        const string summary = "Liga Gold - Ansgar vs Bertholt";
        Assert.Equal("Gold", service.GetLeagueFromCalendarItem(summary));
        Assert.Equal("Ansgar", service.GetPlayer1FromCalendarItem(summary));
        Assert.Equal("Bertholt", service.GetPlayer2FromCalendarItem(summary));
        Assert.Equal("Twitch", service.GetCastTypeFromCalendarItem("Twitch: https://twitch.example/pp"));
        Assert.Equal("https://twitch.example/pp", service.GetCastUrlFromCalendarItem("Twitch: https://twitch.example/pp"));
        Assert.Equal("", service.GetCastTypeFromCalendarItem("kein Doppelpunkt"));
        Assert.Equal("", service.GetLeagueFromCalendarItem(null!));
        // The time of day is dropped, so 17:30 becomes midnight with a zero offset.
        Assert.Equal("2022-05-04T00:00:00-00:00", service.GetGoogleDateTimeString(new DateTime(2022, 5, 4, 17, 30, 0)));
    }

    [Fact]
    public void Dates_urls_game_types_and_civs_are_formatted_for_display()
    {
        // The Unix timestamp 1700000000 is shown as day.month - hour:minute, without the year.
        Assert.Equal("14.11 - 22:13", service.GetStartedDate(1700000000));
        Assert.Equal("aoe2de://0/42", service.GetJoinUrl(42));
        Assert.Equal("aoe2de://1/42", service.GetSpectatorUrl(42));
        Assert.Equal("https://aoe.ms/replay/?gameId=m1&profileId=", service.GetDownloadUrl(null, "m1"));
        Assert.Equal("WW", service.GetGameType(8));
        Assert.Equal("", service.GetGameType(4));
        Assert.Equal(("Malier", "Malaien"), (service.GetCivName(26), service.GetCivName(29)));
    }
}
