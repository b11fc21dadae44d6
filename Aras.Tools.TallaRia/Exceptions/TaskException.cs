using System;

namespace Aras.Tools.TallaRia.Exceptions
{
    /// <summary>
    /// Failure of a task with failonerror set; it stops the installation of the package.
    /// </summary>
    public class TaskException : Exception
    {
        public TaskException(string message)
            : base(message)
        {
        }
    }
}
