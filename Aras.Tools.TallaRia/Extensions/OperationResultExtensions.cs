using System;
using Aras.Tools.TallaRia.Models;

namespace Aras.Tools.TallaRia.Extensions
{
    /// <summary>
    /// Each method changes the given result and returns it, so calls can be chained or assigned.
    /// </summary>
    internal static class OperationResultExtensions
    {
        internal static T GetErrorFromString<T>(this T operationResult, string message) where T : OperationResult
        {
            operationResult.Status = StatusResult.Fail;
            operationResult.ErrorMessage = message;
            return operationResult;
        }

        internal static T GetErrorFromException<T>(this T operationResult, Exception exception) where T : OperationResult
        {
            return operationResult.GetErrorFromString(exception.Message);
        }

        /// <summary>
        /// A failed result stays failed; otherwise the status becomes Warning.
        /// </summary>
        internal static T GetWarningFromString<T>(this T operationResult, string message) where T : OperationResult
        {
            if (!operationResult.IsFail)
            {
                operationResult.Status = StatusResult.Warning;
            }

            operationResult.AddWarningMessage(message);
            return operationResult;
        }

        /// <summary>
        /// Merges another result in: Fail wins over Warning, which wins over Success; error
        /// messages are joined line by line and warnings appended. A null result changes nothing.
        /// </summary>
        internal static T CombineResult<T>(this T operationResult, OperationResult otherResult) where T : OperationResult
        {
            if (otherResult == null || ReferenceEquals(operationResult, otherResult))
            {
                return operationResult;
            }

            if (otherResult.IsFail)
            {
                operationResult.Status = StatusResult.Fail;
            }
            else if (otherResult.Status == StatusResult.Warning && !operationResult.IsFail)
            {
                operationResult.Status = StatusResult.Warning;
            }

            if (!string.IsNullOrEmpty(otherResult.ErrorMessage))
            {
                operationResult.ErrorMessage = string.IsNullOrEmpty(operationResult.ErrorMessage)
                    ? otherResult.ErrorMessage
                    : operationResult.ErrorMessage + Environment.NewLine + otherResult.ErrorMessage;
            }

            operationResult.AddWarningMessage(otherResult.WarningMessages);
            return operationResult;
        }

        /// <summary>
        /// As CombineResult; in addition a failed result, or a boolean result that is false, makes
        /// Result false.
        /// </summary>
        internal static OperationResult<bool> CombineGenericResult(this OperationResult<bool> operationResult, OperationResult otherResult)
        {
            if (otherResult == null)
            {
                return operationResult;
            }

            operationResult.CombineResult(otherResult);
            if (otherResult.IsFail || (otherResult is OperationResult<bool> boolResult && !boolResult.Result))
            {
                operationResult.Result = false;
            }

            return operationResult;
        }
    }
}
