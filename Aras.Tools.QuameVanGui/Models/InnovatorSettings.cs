/*
 * Plain mutable holder for the server URL, database name, login credentials and installation
 * directory, all kept as strings.
 */
namespace Aras.Tools.QuameVanGui.Models
{
    public class InnovatorSettings
    {
        public string InnovatorUrl { get; set; }
        public string InnovatorDb { get; set; }
        public string InnovatorUserName { get; set; }
        public string InnovatorUserPassword { get; set; }
        public string InnovatorDirectory { get; set; }
    }
}
