// Stand-in for AoE2Net.Client.Classes (see LeaderboardMatch.cs): one player of a running match.
namespace AoE2Net.Client.Classes;

public class OngoingMatchPlayer
{
    public int ProfileId { get; set; }
    public int Rating { get; set; }
}
