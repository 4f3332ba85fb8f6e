// Stand-in for AoE2Net.Client.Classes, the client library of the match-data proxy service, which no
// package registry serves. It holds only the members the dashboard reads; the JSON fields are the
// camelCase forms of the property names.
namespace AoE2Net.Client.Classes;

public class LeaderboardMatch
{
    public string? Name { get; set; }
    public string MatchId { get; set; } = "";
    public int GameType { get; set; }
    public int Started { get; set; }
    public int NumPlayers { get; set; }
    public int MapType { get; set; }
    public string Rms { get; set; } = "";
    public List<LeaderboardMatchPlayer> Players { get; set; } = [];
}
