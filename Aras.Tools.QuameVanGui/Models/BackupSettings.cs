/*
 * Plain mutable holder for a database user name and password.
 */
namespace Aras.Tools.QuameVanGui.Models
{
    public class BackupSettings
    {
        public string DbUserName { get; set; }

        public string DbPassword { get; set; }
    }
}
