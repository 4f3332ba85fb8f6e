/*
 * Loads the ten most recent matches for the player id in selectedPlayer through
 * aoe2NetProxyClient, setting loadingMatchHistory while the request runs, and empties matchHistory
 * on reset.
 */
using AoE2Net.Client.Classes;
using Microsoft.AspNetCore.Components;
using Landelin.Dashboard.Models;
using Landelin.Dashboard.Services;
using System.Threading.Tasks;

namespace Landelin.Dashboard.Components
{
    public partial class PlayerHistoryComponent : ComponentBase
    {
        private int? selectedPlayer;
        private bool loadingMatchHistory;
        private bool spoiler;

        [Parameter]
        public required List<Participant> Participants { get; set; }

        private async Task GetPlayerHistory()
        {
            // Clears the old list before the null check, so deselecting a player also removes the
            // previous player's matches.
            matchHistory = [];

            if (!selectedPlayer.HasValue) return;

            loadingMatchHistory = true;
            matchHistory = await aoe2NetProxyClient.GetPlayerMatchHistory(selectedPlayer.Value, 10);
            loadingMatchHistory = false;

            StateHasChanged();
        }

        private void ResetPlayerHistory()
        {
            matchHistory = [];
        }
    }
}
