// Stand-in for AoE2Net.Client.Classes (see LeaderboardMatch.cs): a leaderboard entry; the dashboard
// reads none of its members.
namespace AoE2Net.Client.Classes;

public class LeaderboardPlayer
{
}
