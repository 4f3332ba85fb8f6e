/*
 * Connection settings with IP, port, password and filter, all held as nullable strings.
 */
namespace Landelin.Dashboard.Models
{
    public class OBSSettings
    {
        public string? IP { get; set; }
        public string? Port { get; set; }
        public string? Password { get; set; }
        public string? Filter { get; set; }
    }
}
