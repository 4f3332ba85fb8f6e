/*
 * Holds one lobby's id, description, map, integer creation time and list of player slots.
 */
namespace Landelin.Dashboard.Models
{
    public class AoE2LobbyLobby
    {
        public int LobbyId { get; set; }

        public string Description { get; set; }

        public string Map { get; set; }

        public int CreatedTime { get; set; }

        public List<AoE2LobbySlot> Slots { get; set; }
    }
}
