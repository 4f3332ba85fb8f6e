/*
 * Refit interface that fetches player rating data, either for one numeric id or for several at
 * once.
 */
using Landelin.Dashboard.Models;
using Refit;

namespace Landelin.Dashboard.Interfaces;

public interface ILandeLinClient
{
    [Get("/api/bravilix/elo/{playerId}")]
    Task<LandelinAoEPlayer> GetPlayer(int playerId);

    /// <summary>
    /// playerIds is one string placed in the path, so the caller joins the ids beforehand.
    /// </summary>
    [Get("/api/bravilix/multiple/{playerIds}")]
    Task<List<LandelinAoEPlayer>> GetPlayers(string playerIds);
}
