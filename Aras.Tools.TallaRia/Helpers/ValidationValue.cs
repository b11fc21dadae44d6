using Aras.Tools.TallaRia.Extensions;
using Aras.Tools.TallaRia.Models;
using Aras.Tools.TallaRia.Resources;
using System.Collections.Generic;
using System.Text;

namespace Aras.Tools.TallaRia.Helpers;

/// <summary>
/// Static checks for required values. The private constructor prevents instances.
/// </summary>
internal class ValidationValue
{
    private ValidationValue() { }

    /// <summary>
    /// Return the message if values are null or empty
    /// </summary>
    /// <param name="values">Key - parameter name, Value - parameter value</param>
    /// <returns>Message if values are null or empty</returns>
    public static string CheckValueOnNullOrEmpty(Dictionary<string, object> values)
    {
        StringBuilder returnMessage = new();
        foreach (KeyValuePair<string, object> value in values)
        {
            // A null string does not match the "is string" pattern, so it falls to the null branch
            // and gets the "cannot be null" message. Non-string values such as 0 or an empty list
            // are never flagged.
            if (value.Value is string str && string.IsNullOrEmpty(str))
            {
                returnMessage.AppendLine(CommonResources.MsgValueCannotNullOrEmpty.GetStringByFormat(value.Key));
            }
            else if (value.Value == null)
            {
                returnMessage.AppendLine(CommonResources.MsgValueCannotNull.GetStringByFormat(value.Key));
            }
        }

        // Empty when every value passes. Otherwise there is one line per failing key, in
        // dictionary enumeration order.
        return returnMessage.ToString();
    }

    /// <summary>
    /// Return the message if values are null or empty
    /// </summary>
    /// <param name="values">Key - parameter name, Value - parameter value</param>
    /// <returns>Message if values are null or empty</returns>
    public static OperationResult GetOperationResultAndCheckValueOnNullOrEmpty(Dictionary<string, object> values)
    {
        string message = CheckValueOnNullOrEmpty(values);

        OperationResult operationResult = new();

        // A non-empty message is the only failure signal. An all-valid dictionary yields a default
        // result.
        if (message.Length > 0)
        {
            operationResult.GetErrorFromString(message);
        }

        return operationResult;
    }
}
