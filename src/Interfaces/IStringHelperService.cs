/*
 * Contract for helpers that turn match, lobby, player and calendar data into display strings.
 * Name, rating and league lookups take the participant list, so they resolve ids against that
 * list. GetLeague and GetAverageMatchElo are overloaded so each accepts several player shapes.
 */
using AoE2Net.Client.Classes;
using Landelin.Dashboard.Models;
using Landelin.Dashboard.Services;

namespace Landelin.Dashboard.Interfaces;

public interface IStringHelperService
{
    string GetJoinUrl(int id);

    string GetSpectatorUrl(int id);

    string GetDraftUrl(string id);

    string GetStartedTime(int timeStamp);

    string GetStartedDate(int timeStamp);

    /// <summary>
    /// playerId is nullable here, while matchId is a string.
    /// </summary>
    string GetDownloadUrl(int? playerId, string matchId);

    string GetPlayerName(int? id, List<Participant> participants);

    string GetPlayerElo(int id, bool brackets, List<Participant> participants);

    string GetPlayerLeague(int id, List<Participant> participants);

    string GetLeague(List<LobbyPlayer> players, List<Participant> participants);

    string GetLeague(List<OngoingMatchPlayer> players, List<Participant> participants);

    string GetLeague(List<AoE2LobbySlot> players, List<Participant> participants);

    string GetAverageMatchElo(List<LeaderboardMatchPlayer> matchPlayers);

    string GetAverageMatchElo(List<OngoingMatchPlayer> matchPlayers);

    string GetAverageMatchElo(List<AoE2LobbySlot> matchPlayers);

    string GetCivName(int civId);

    string GetOngoingCivName(int civId);

    string GetMapName(int mapType, string rmsName);

    string GetGameType(int gameTypeId);

    /// <summary>
    /// Produces a string from a DateTime, for code that needs one.
    /// </summary>
    string GetGoogleDateTimeString(DateTime dateTime);

    /// <summary>
    /// The calendar parsers each pull one field: the league and both players from an event summary,
    /// and the cast type and URL from its description.
    /// </summary>
    string GetLeagueFromCalendarItem(string summary);

    string GetPlayer1FromCalendarItem(string summary);

    string GetPlayer2FromCalendarItem(string summary);

    string GetCastTypeFromCalendarItem(string description);

    string GetCastUrlFromCalendarItem(string description);
}
