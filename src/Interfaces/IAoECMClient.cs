/*
 * Refit client that fetches a list of recent drafts from one GET endpoint.
 */
using Landelin.Dashboard.Models;
using Refit;

namespace Landelin.Dashboard.Interfaces
{
    public interface IAoECMClient
    {
        [Get("/api/recentdrafts")]
        Task<List<Draft>> GetRecentDrafts();
    }
}
