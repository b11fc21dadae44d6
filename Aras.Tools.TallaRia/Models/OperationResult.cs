/*
 * Carries the outcome of an operation: a status, an error code and message, and a list of
 * warnings. Status starts as Success, and IsFail is true only when it is Fail.
 */
using System.Collections.Generic;
using System.Text;

namespace Aras.Tools.TallaRia.Models
{
    public class OperationResult
    {
        public OperationResult()
        {
            WarningMessages = new List<string>();
            Status = StatusResult.Success;
        }

        public StatusResult Status { get; set; }

        public bool IsFail => Status == StatusResult.Fail;

        public int ErrorCode { get; set; }

        public string ErrorMessage { get; set; }

        public IList<string> WarningMessages { get; private set; }

        /// <summary>
        /// Joins the warnings with a line break after each, so [a, b] gives a, break, b, break;
        /// with no warnings the result is empty.
        /// </summary>
        public string Warnings
        {
            get
            {
                var stringBuilder = new StringBuilder();
                foreach (var warningMessage in WarningMessages)
                {
                    stringBuilder.AppendLine(warningMessage);
                }

                return stringBuilder.ToString();
            }
        }

        public void AddWarningMessage(string message)
        {
            WarningMessages.Add(message);
        }

        /// <summary>
        /// The cast holds because the constructor creates a List and the setter is private; a null
        /// list throws from AddRange.
        /// </summary>
        public void AddWarningMessage(IList<string> messages)
        {
            ((List<string>)WarningMessages).AddRange(messages);
        }

    }
}
