using Aras.Tools.TallaRia.Models;

namespace Aras.Tools.DorviLio.Models
{
    /// <summary>
    /// The parsed command line: the main command in upper case and the run options for it.
    /// </summary>
    internal class InputModel
    {
        public InputModel()
        {
            InputParameters = new InputParameters { LogLevel = LogLevel.Some };
        }

        public bool IsValidModel { get; set; }

        public string CommandMain { get; set; }

        public InputParameters InputParameters { get; }

        public bool OverwritePackage { get; set; }
    }
}
