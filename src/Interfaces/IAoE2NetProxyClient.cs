/*
 * Refit client interface for a proxy service: leaderboard and match history come back as
 * deserialised models, while ongoing matches and open lobbies return raw HTTP responses that the
 * caller must read and parse.
 */
using AoE2Net.Client.Classes;
using Refit;
using System.Net.Http;

namespace Landelin.Dashboard.Interfaces;
public interface IAoE2NetProxyClient
{
    [Get("/GetLeaderboard/{id}")]
    Task<LeaderboardPlayer> GetLeaderboard(int id);

    [Get("/GetPlayerMatchHistory/{id}/{count}")]
    Task<List<LeaderboardMatch>> GetPlayerMatchHistory(int id, int count);

    [Get("/GetOngoingMatches")]
    Task<HttpResponseMessage> GetOngoingMatches();

    [Get("/GetOpenLobbies")]
    Task<HttpResponseMessage> GetOpenLobbies();
}
