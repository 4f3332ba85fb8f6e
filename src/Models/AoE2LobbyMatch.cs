/*
 * Holds a started match's lobby id, description, map, integer start time and player slots.
 */
namespace Landelin.Dashboard.Models
{
    public class AoE2LobbyMatch
    {
        public int LobbyId { get; set; }

        public string Description { get; set; }

        public string Map { get; set; }

        public int StartGameTime { get; set; }

        public List<AoE2LobbySlot> Slots { get; set; }
    }
}
