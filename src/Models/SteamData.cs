/*
 * Steam id and profile image value, both nullable strings.
 */
namespace Landelin.Dashboard.Models
{
    public class SteamData
    {
        public string? Id { get; set; }

        public string? ProfileImage { get; set; }
    }
}
