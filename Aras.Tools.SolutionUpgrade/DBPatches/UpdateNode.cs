/*
 * Plain data holder for one database-patch update entry: its up number, name, integer sort order,
 * generation and software version, each a settable property with no logic.
 */
using System.Collections.Concurrent;
using System.Net.Http;
using System.Net.Http.Headers;
using Aras.Tools.SolutionUpgrade;
using Aras.Tools.SolutionUpgrade.DBPatches;
using Aras.Tools.SolutionUpgrade.Wrappers;

namespace Aras.Tools.SolutionUpgrade.DBPatches
{
    class UpdateNode
    {
        public string UpNumber { get; set; }
        public string Name { get; set; }
        public int Order { get; set; }
        public string Generation { get; set; }
        public string SoftwareVersion { get; set; }
    }
}
