using System;

namespace Aras.Tools.TallaRia.Exceptions
{
    /// <summary>
    /// Error of the package manager whose message is shown to the user; SuggestionForUser may add a
    /// hint on how to fix it.
    /// </summary>
    public class QuameVanException : Exception
    {
        public QuameVanException(string message)
            : base(message)
        {
        }

        public string SuggestionForUser { get; set; }
    }
}
