/*
 * Holds one slot's player name, team text, profile id, civ name and integer rating.
 */
namespace Landelin.Dashboard.Models
{
    public class AoE2LobbySlot
    {
        public string Name { get; set; }

        public string Team { get; set; }

        public int ProfileId { get; set; }

        public string Civ { get; set; }

        public int Rating { get; set; }
    }
}
