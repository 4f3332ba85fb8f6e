/*
 * Participant with required id, name and league; aliases, AoE and Steam data are optional and may
 * be null.
 */
namespace Landelin.Dashboard.Models
{
    public class Participant
    {
        public required int Id { get; set; }
        public required string Name { get; set; }
        public required string League { get; set; }
        public List<string>? Alias { get; set; }

        public AoEData? AoE { get; set; }

        public SteamData? Steam { get; set; }
    }
}
