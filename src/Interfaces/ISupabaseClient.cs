/*
 * Refit interface whose only GET returns every column of the pp_publicdata rows as a list.
 */
using Landelin.Dashboard.Models;
using Refit;

namespace Landelin.Dashboard.Interfaces;

public interface ISupabaseClient
{
    [Get("/rest/v1/pp_publicdata?select=*")]
    Task<List<LandelinPlayer>> GetVeltelinDataAsync();
}
