/*
 * Turns configuration function calls into C# expression text. Each method passes its input through
 * WrapInSingleQuotes, hands it to the matching ExtraConfigFunction check or conversion, and
 * formats the outcome. Numbers come back as invariant-culture digits, texts as double-quoted
 * literals, and booleans and dates as small System.* expressions. Null means the conversion
 * failed. The three string functions first split their input with ParametersHelper, check the
 * parameter count, and normalize each parameter through HandleParameters.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Aras.Tools.TallaRia.Exceptions;
using Aras.Tools.TallaRia.Extensions;
using Aras.Tools.TallaRia.Helpers;
using Aras.Tools.TallaRia.Resources;

namespace Aras.Tools.TallaRia.Implementations
{
    internal static class ImplementerConfigFunctions
    {
        /// <summary>
        /// Template for boolean results; GetStringByFormat places the boolean in {0}, so callers
        /// get an expression that rebuilds the value rather than the bare value.
        /// </summary>
        private const string PatternForReturnBoleanValue = "System.Boolean.Parse(\"{0}\")";

        private const string PatternForReturnDateTimeNow = "System.DateTime.Now";

        private const string PatternForReturnParseDateTime = "System.DateTime.Parse(\"{0}\")";

        /// <summary>
        /// Gives the parsed integer as text, or null when ExtraConfigFunction.IntParse rejects the
        /// input. When the wrapped input is null or empty the parse is skipped and the initial 0
        /// comes back as "0".
        /// </summary>
        internal static string FnIntParse(string inputData)
        {
            var output = 0;
            inputData = inputData.WrapInSingleQuotes();
            if (string.IsNullOrEmpty(inputData) || ExtraConfigFunction.IntParse(inputData, out output))
            {
                // Invariant culture keeps the digits independent of the thread culture, so the
                // text reads the same on every machine.
                return output.ToString(System.Globalization.CultureInfo.InvariantCulture);
            }

            return null;
        }
        
        /// <summary>
        /// Same scheme as FnIntParse for 64-bit values, with "0" for empty input and null for
        /// rejected input.
        /// </summary>
        internal static string FnLongParse(string inputData)
        {
            var output = 0L;
            inputData = inputData.WrapInSingleQuotes();
            if (string.IsNullOrEmpty(inputData) || ExtraConfigFunction.LongParse(inputData, out output))
            {
                return output.ToString(System.Globalization.CultureInfo.InvariantCulture);
            }

            return null;
        }
        
        internal static string FnDoubleParse(string inputData)
        {
            var output = 0.0;
            inputData = inputData.WrapInSingleQuotes();
            if (string.IsNullOrEmpty(inputData) || ExtraConfigFunction.DoubleParse(inputData, out output))
            {
                // Invariant culture matters most here: 1.5 stays "1.5" rather than "1,5" under a
                // culture that uses a decimal comma.
                return output.ToString(System.Globalization.CultureInfo.InvariantCulture);
            }

            return null;
        }

        /// <summary>
        /// The parse only validates. The returned expression carries the wrapped input text, not
        /// the parsed DateTime, and a rejected input gives null.
        /// </summary>
        internal static string FnDateTimeParse(string inputData)
        {
            inputData = inputData.WrapInSingleQuotes();
            if(ExtraConfigFunction.DateTimeParse(inputData, out DateTime outputData))
            {
                return PatternForReturnParseDateTime.GetStringByFormat(inputData);
            }

            return null;
        }

        /// <summary>
        /// Returns a fixed expression rather than a timestamp, so the time is read wherever the
        /// expression is used, not when this method runs.
        /// </summary>
        internal static string FnDateTimeNow()
        {
            return PatternForReturnDateTimeNow;
        }

        /// <summary>
        /// The version text is wrapped in double quotes so it can be used as a string literal; a
        /// failed lookup gives null.
        /// </summary>
        internal static string FnAssemblyGetVersion(string inputData)
        {
            inputData = inputData.WrapInSingleQuotes();
            if (ExtraConfigFunction.AssemblyGetVersion(inputData, out string output))
            {
                return output.WrapInDoubleQuotes();
            }

            return null;
        }

        internal static string FnEnvironmentGetVariable(string inputData)
        {
            inputData = inputData.WrapInSingleQuotes();
            if (ExtraConfigFunction.EnvironmentGetVariable(inputData, out string output))
            {
                return output.WrapInDoubleQuotes();
            }

            return null;
        }

        /// <summary>
        /// Unlike the parse functions, this never returns null. A missing property still gives a
        /// boolean expression.
        /// </summary>
        internal static string FnPropertyExists(string propName, IList<string> list)
        {
            propName = propName.WrapInSingleQuotes();
            var result = ExtraConfigFunction.PropertyExists(propName, list);
            return PatternForReturnBoleanValue.GetStringByFormat(result);
        }

        /// <summary>
        /// Same numeric scheme as FnLongParse, with "0" for empty input and null when the length
        /// cannot be obtained.
        /// </summary>
        internal static string FnFileGetLength(string inputData)
        {
            var output = 0L;
            inputData = inputData.WrapInSingleQuotes();
            if (string.IsNullOrEmpty(inputData) || ExtraConfigFunction.FileGetLength(inputData, out output))
            {
                return output.ToString(System.Globalization.CultureInfo.InvariantCulture);
            }

            return null;
        }
        
        internal static string FnStringGetLength(string inputData)
        {
            var output = 0;
            inputData = inputData.WrapInSingleQuotes();
            if (string.IsNullOrEmpty(inputData) || ExtraConfigFunction.StringGetLength(inputData, out output))
            {
                return output.ToString(System.Globalization.CultureInfo.InvariantCulture);
            }

            return null;
        }

        internal static string FnDirectoryExists(string inputData)
        {
            inputData = inputData.WrapInSingleQuotes();
            var result = ExtraConfigFunction.DirectoryExists(inputData);
            return PatternForReturnBoleanValue.GetStringByFormat(result);
        }

        internal static string FnFileExists(string inputData)
        {
            inputData = inputData.WrapInSingleQuotes();
            var result = ExtraConfigFunction.FileExists(inputData);
            return PatternForReturnBoleanValue.GetStringByFormat(result);
        }

        /// <summary>
        /// Empty input gives a false boolean expression. Any other input must split into exactly
        /// two parameters or an QuameVanException is thrown.
        /// </summary>
        internal static string FnStringContains(string inputData)
        {
            if (string.IsNullOrEmpty(inputData))
            {
                return PatternForReturnBoleanValue.GetStringByFormat(false);
            }

            // The parameter count is checked on the raw split, before HandleParameters alters the
            // individual values.
            var parameters = ParametersHelper.GetParameters(inputData);
            if (parameters.Count() != 2)
            {
                throw new QuameVanException(CommonResources.ErrorNumberOfParametersIsNotEqualTo2.GetStringByFormat(inputData));
            }

            parameters = HandleParameters(parameters);
            var source = parameters[0];
            var value = parameters[1];

            var result = ExtraConfigFunction.StringContains(source, value);
            return PatternForReturnBoleanValue.GetStringByFormat(result);
        }

        /// <summary>
        /// Expects source, old value and new value in that order. A successful replacement comes
        /// back as a double-quoted literal, and a failed one gives null.
        /// </summary>
        internal static string FnStringReplace(string inputData)
        {
            if (string.IsNullOrEmpty(inputData))
            {
                return PatternForReturnBoleanValue.GetStringByFormat(false);
            }

            var parameters = ParametersHelper.GetParameters(inputData);
            if (parameters.Count() != 3)
            {
                throw new QuameVanException(CommonResources.ErrorNumberOfParametersIsNotEqualTo3.GetStringByFormat(inputData));
            }

            parameters = HandleParameters(parameters);
            var source = parameters[0];
            var oldValue = parameters[1];
            var newValue = parameters[2];

            if (ExtraConfigFunction.StringReplace(source, oldValue, newValue, out string value))
            {
                return value.WrapInDoubleQuotes();
            }

            return null;
        }
        
        /// <summary>
        /// Expects source, start index and length. The two numbers arrive as text and are parsed
        /// after the parameters are normalized.
        /// </summary>
        internal static string FnStringSubstring(string inputData)
        {
            if (string.IsNullOrEmpty(inputData))
            {
                return PatternForReturnBoleanValue.GetStringByFormat(false);
            }

            var parameters = ParametersHelper.GetParameters(inputData);
            if (parameters.Count() != 3)
            {
                throw new QuameVanException(CommonResources.ErrorNumberOfParametersIsNotEqualTo3.GetStringByFormat(inputData));
            }

            parameters = HandleParameters(parameters);
            var source = parameters[0];
            var startIndexText = parameters[1];
            var lengthText = parameters[2];

            // The && chain stops at the first failure, so a bad start index skips the length parse
            // and the substring call, and null is returned.
            if (ExtraConfigFunction.IntParse(startIndexText, out var startIndex) && ExtraConfigFunction.IntParse(lengthText, out var length) && ExtraConfigFunction.StringSubstring(source, startIndex, length, out var value))
            {
                return value.WrapInDoubleQuotes();
            }

            return null;
        }

        /// <summary>
        /// Rewrites each entry of the given list in place and returns that same list. Per entry,
        /// XML entity codes are decoded first, then the text is wrapped in single quotes, and last
        /// the backslash escaping of single quotes is removed.
        /// </summary>
        private static List<string> HandleParameters(List<string> inputParams)
        {
            for (int i = 0; i < inputParams.Count; i++)
            {
                inputParams[i] = inputParams[i].UnescapeXmlCodes();
                inputParams[i] = inputParams[i].WrapInSingleQuotes();
                inputParams[i] = ParametersHelper.RemoveEscapingByBackSlashes(inputParams[i], '\'');
            }

            return inputParams;
        }
    }
}
