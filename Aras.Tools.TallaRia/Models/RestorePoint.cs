using System.Collections.Generic;

namespace Aras.Tools.TallaRia.Models
{
    /// <summary>
    /// What an installation needs to be undone: its parameters and, per module, the backed up
    /// files. Stored as JSON in the workspace.
    /// </summary>
    public class RestorePoint
    {
        public RestorePoint()
        {
            DataForRestoreModules = new List<DataForRestoreModule>();
        }

        public InputParameters InputParameters { get; set; }

        public IList<DataForRestoreModule> DataForRestoreModules { get; set; }
    }
}
