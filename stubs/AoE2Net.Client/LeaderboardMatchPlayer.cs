// Stand-in for AoE2Net.Client.Classes (see LeaderboardMatch.cs): one player of a finished match.
namespace AoE2Net.Client.Classes;

public class LeaderboardMatchPlayer
{
    public int? Team { get; set; }
    public int? ProfileId { get; set; }
    public string? Name { get; set; }
    public int? Rating { get; set; }
    public int Civ { get; set; }
}
