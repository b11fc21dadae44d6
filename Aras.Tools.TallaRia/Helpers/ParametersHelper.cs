/*
 * Splits a comma-separated list of single-quoted parameters into its items and handles backslash
 * escaping inside them. GetParameters repeatedly takes the leading item via GetFirstParameter,
 * which finds the first comma outside quotes with GetFirstDelimeterIndex and checks the item with
 * IsCorrectParameter, throwing ArgumentException on a bad one. Every quote and escape test goes
 * through SymbolIsEscaped, which reads the run of backslashes before a character.
 * RemoveEscapingByBackSlashes works on its own, deleting the backslash in front of each escaped
 * occurrence of a given character.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Aras.Tools.TallaRia.Helpers
{
    internal static class ParametersHelper
    {
        /// <summary>
        /// Get parameters from sourceString with separator ','.
        /// </summary>
        /// <param name="sourceString">Original string.</param>
        /// <returns>List of parameters from sourceString</returns>
        internal static List<string> GetParameters(string sourceString)
        {
            var listOfParams = new List<string>();

            var tempString = sourceString;
            // Each pass takes one item: "'a', 'b'" yields "'a'", then "'b'" from the remainder "
            // 'b'". Both are trimmed but keep their quotes.
            while (true)
            {
                var currentParameter = GetFirstParameter(tempString);
                listOfParams.Add(currentParameter.Trim());

                // When no comma remains, GetFirstParameter returns the whole remainder unchanged,
                // so equality means this was the last item.
                if (currentParameter == tempString)
                {
                    break;
                }

                // Drops the item plus its comma. A trailing comma leaves an empty remainder, which
                // fails the check and throws.
                tempString = tempString.Remove(0, currentParameter.Length + 1);
            }

            return listOfParams;
        }

        /// <summary>
        /// Remove escaping by back slashes if special symbols aren't escaped by belonging symbol.
        /// </summary>
        /// <param name="str">String with possible incorrect removal escaping.</param>
        /// <param name="element">Special symbol (single comma, single quote).</param>
        /// <returns>String without incorrect removal escaping.</returns>
        internal static string RemoveEscapingByBackSlashes(string str, char element)
        {
            var result = str;

            int index;

            // Each removal deletes one backslash, which flips the parity of the run before that
            // character. The search then restarts on the new string until no escaped occurrence is
            // left.
            while ((index = GetUnescapedSymbolIndex(element, result)) != -1)
            {
                result = result.Remove(index - 1, 1);
            }

            return result;
        }

        /// <summary>
        /// Determinate that the symbol is escaped by back-slash(es).
        /// </summary>
        /// <param name="sourceString">Original string.</param>
        /// <param name="index">Symbol's index.</param>
        /// <returns>True if the symbol is escaped by back-slash(es), false otherwise.</returns>
        internal static bool SymbolIsEscaped(string sourceString, int index)
        {
            var symbolIsEscaped = false;

            // Walks left from the character, counting consecutive backslashes. An odd count
            // escapes it; an even count means the backslashes escape each other. For example, \'
            // is escaped but \\' is not.
            var counter = index - 1;
            var numberOfBackSlashes = 0;

            while (counter >= 0 && sourceString[counter] == '\\')
            {
                numberOfBackSlashes++;
                counter--;
            }

            if (numberOfBackSlashes % 2 == 1)
            {
                symbolIsEscaped = true;
            }

            return symbolIsEscaped;
        }

        private static string GetFirstParameter(string sourceString)
        {
            string result;
            var index = GetFirstDelimeterIndex(sourceString, ',');
            if (index == -1)
            {
                result = sourceString;
            }
            else
            {
                result = GetParameterCandidate(sourceString, index);
            }

            // An empty or whitespace-only item also fails here, so an empty source string throws.
            if (!IsCorrectParameter(result))
            {
                throw new ArgumentException("Incorrect parameter");
            }

            return result;
        }

        private static bool IsCorrectParameter(string parameter)
        {
            var trimmedString = parameter.Trim();

            // More than two unescaped quotes means the item holds several quoted values or an
            // unescaped inner quote.
            if (NotEscapedQuotesCount(trimmedString) > 2)
            {
                return false;
            }

            var lastIndex = trimmedString.Length - 1;
            // The item must be wrapped in quotes, and its closing quote must not itself be
            // escaped.
            if (trimmedString.Length == 0 || trimmedString[0] != '\'' || trimmedString[lastIndex] != '\'' || SymbolIsEscaped(trimmedString, lastIndex))
            {
                return false;
            }

            return true;
        }

        private static string GetParameterCandidate(string sourceString, int delimeterIndex)
        {
            return sourceString.Substring(0, delimeterIndex);
        }

        private static int NotEscapedQuotesCount(string str)
        {
            var counter = 0;

            for (var i = 0; i < str.Length; i++)
            {
                if (str[i] == '\'' && !SymbolIsEscaped(str, i))
                {
                    counter++;
                }
            }

            return counter;
        }

        private static int GetFirstDelimeterIndex(string sourceString, char delimeter)
        {
            var needIndex = -1;
            var quotesCounter = 0;

            for (var i = 0; i < sourceString.Length; i++)
            {
                if (sourceString[i] == '\'' && !SymbolIsEscaped(sourceString, i))
                {
                    quotesCounter++;
                }

                // A comma counts as a delimiter only after an even number of unescaped quotes,
                // that is, outside a quoted value. In "'a,b','c'" the comma at 2 is skipped and 5
                // is returned.
                if (sourceString[i] == delimeter && quotesCounter % 2 == 0)
                {
                    needIndex = i;
                    break;
                }
            }

            return needIndex;
        }

        /// <summary>
        /// Get escaped symbol index.
        /// </summary>
        /// <param name="element">Special symbol (single comma, single quote).</param>
        /// <param name="sourceString">String with special symbol.</param>
        /// <returns>Escaped symbol index if exist, -1 otherwise.</returns>
        private static int GetUnescapedSymbolIndex(char element, string sourceString)
        {
            var result = -1;

            var firstSymbol = AllIndexesOfElement(element, sourceString).FirstOrDefault(i => SymbolIsEscaped(sourceString, i));
            // FirstOrDefault yields 0 when nothing matches. Index 0 can never be escaped because
            // nothing precedes it, so 0 can only mean no match and is mapped to -1.
            if (firstSymbol != 0)
            {
                result = firstSymbol;
            }

            return result;
        }

        private static List<int> AllIndexesOfElement(char element, string sourceString)
        {
            var list = new List<int>();

            for (var i = 0; i < sourceString.Length; i++)
            {
                if (sourceString[i] == element)
                {
                    list.Add(i);
                }
            }

            return list;
        }
    }
}
