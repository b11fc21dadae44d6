/*
 * String helpers for package configuration text: XML entity escaping, encoding line breaks as
 * character references, rewriting quotes and slashes, and extracting the argument text of a call
 * written as name(...). The two extraction methods share one scanner that tracks bracket nesting
 * and single-quoted text, and they throw QuameVanException with a message from CommonResources
 * when the input is malformed. The line-break and path helpers dereference their input without a
 * null check.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text;
using Aras.Tools.TallaRia.Constants;
using Aras.Tools.TallaRia.Exceptions;
using Aras.Tools.TallaRia.Helpers;
using Aras.Tools.TallaRia.Resources;

namespace Aras.Tools.TallaRia.Extensions
{
	internal static class StringExtensions
	{
		/// <summary>
		/// Formats with the invariant culture, so numeric arguments do not change with the
		/// machine's locale.
		/// </summary>
		internal static string GetStringByFormat(this string str, params object[] param)
		{
			return string.Format(CultureInfo.InvariantCulture, str, param);
		}

		/// <summary>
		/// &amp;amp; is decoded last, so a doubly escaped &amp;amp;lt; becomes &amp;lt; and not
		/// &lt;.
		/// </summary>
		internal static string UnescapeXmlCodes(this string str)
		{
			if (string.IsNullOrEmpty(str))
			{
				return str;
			}

			// Replace the XML entity code with the full string, then convert double quotes, etc.
			return str.Replace("&quot;", "\"")
					  .Replace("&apos;", "'")
					  .Replace("&lt;", "<")
					  .Replace("&gt;", ">")
					  .Replace("&amp;", "&");
		}

		/// <summary>
		/// &amp; is escaped first; escaping it later would turn the &amp;lt; produced for &lt; into
		/// &amp;amp;lt;.
		/// </summary>
		internal static string EscapeXmlCodes(this string str)
		{
			if (string.IsNullOrEmpty(str))
			{
				return str;
			}

			// Convert double quotes, etc., then put in the XML entity code.
			return str.Replace("&", "&amp;")
					  .Replace(@"""", "&quot;")
					  .Replace("'", "&apos;")
					  .Replace("<", "&lt;")
					  .Replace(">", "&gt;");
		}

		/// <summary>
		/// Each of \n, \r and \t becomes the character references for a backslash followed by a
		/// letter, so after XML decoding the text reads as the two-character escape.
		/// RetrieveLineBreaks reverses this.
		/// </summary>
		internal static string ReplaceLineBreaks(this string str)
		{
			// Convert line breaks to character representations
			str = str.Replace("\n", "&#92;&#110;") // '\n'
					 .Replace("\r", "&#92;&#114;") // '\r'
					 .Replace("\t", "&#92;&#116;"); // '\t'
			return str;
		}

		internal static string RetrieveLineBreaks(this string str)
		{
			// Convert character representations back to line breaks
			str = str.Replace("&#92;&#110;", "\n") // '\n'
					 .Replace("&#92;&#114;", "\r") // '\r'
					 .Replace("&#92;&#116;", "\t"); // '\t'
			return str;
		}

		/// <summary>
		/// After trimming, removes one leading and one trailing quote, single or double, and the
		/// two need not match. Example: input  'abc"  trims to 'abc", startIndex becomes 1 and
		/// endIndex becomes 3, giving abc. A lone quote leaves start 1 and end 0, which yields an
		/// empty string.
		/// </summary>
		internal static string WrapInSingleQuotes(this string str)
		{
			if (string.IsNullOrEmpty(str))
			{
				return str;
			}

			string result = str.Trim();
			int startIndex = 0;
			int endIndex = result.Length - 1;

			if (result[0].ToString() == ConstPackageConfig.SingleQuote || result[0].ToString() == ConstPackageConfig.DoubleQuotes)
			{
				startIndex = 1;
			}
			// A lone quote is only a leading one.
			if (endIndex >= startIndex && (result[endIndex].ToString() == ConstPackageConfig.SingleQuote || result[endIndex].ToString() == ConstPackageConfig.DoubleQuotes))
			{
				endIndex--;
			}

			// The comparison uses the untrimmed length, so trimmed input also passes through
			// Substring, which returns the same text when no quote was removed.
			if (startIndex != 0 || endIndex != str.Length - 1)
			{
				result = result.Substring(startIndex, endIndex - startIndex + 1);
			}
			return result;
		}

		internal static string ReplaceQuotesToDoubleQuotes(this string str)
		{
			if (string.IsNullOrEmpty(str))
			{
				return str;
			}

			// Every single quote is converted, including quotes inside values.
			return str.Replace(ConstPackageConfig.SingleQuote, ConstPackageConfig.DoubleQuotes);
		}

		internal static string ReplaceBackSlashToForwardSlash(this string str)
		{
			if (string.IsNullOrEmpty(str))
			{
				return str;
			}

			return str.Replace(@"\", @"/");
		}

		internal static string WrapInDoubleQuotes(this string str)
		{
			// Removes any double quotes already present before wrapping, so a"b becomes "ab". Null
			// stays null, and an empty string becomes two quotes.
			return str == null ? str : string.Format(CultureInfo.InvariantCulture, "\"{0}\"", str.Replace("\"", string.Empty));
		}

		/// <summary>
		/// Finds nameFunction followed by startTag, ignoring case (the last occurrence when
		/// byLastFunction is set), then scans forward, counting nested openers and skipping
		/// brackets inside single quotes unless ParametersHelper reports the quote as escaped. Only
		/// the first character of each tag is compared. Example: for sum(a,(b),'x)')+1 the inner (
		/// raises the count, its ) lowers it, the quoted ) is skipped, and the result is
		/// a,(b),'x)'.
		/// </summary>
		internal static string ExtractValueBetweenTagsFunction(this string source, string nameFunction, string startTag, string endTag, bool byLastFunction = false)
		{
			if (string.IsNullOrEmpty(source)
				|| string.IsNullOrEmpty(nameFunction)
				|| string.IsNullOrEmpty(startTag)
				|| string.IsNullOrEmpty(endTag))
			{
				return string.Empty;
			}
			var indexClosingBrace = -1;
			var indexOpeningBrace = byLastFunction
					? source.LastIndexOf(nameFunction + startTag, StringComparison.OrdinalIgnoreCase) + nameFunction.Length
					: source.IndexOf(nameFunction + startTag, StringComparison.OrdinalIgnoreCase) + nameFunction.Length;
			var data = source.Substring(indexOpeningBrace, source.Length - indexOpeningBrace);
			// Rejects a start position that is past the end of the text or does not land on the
			// opening bracket.
			if (data.Length == 0 || data[0] != startTag[0])
			{
				throw new QuameVanException(CommonResources.ErrorNoOpeningBrace.GetStringByFormat(source));
			}
			var countInnerOpenTags = 0;
			bool isStringValue = false;
			for (var i = 1; i < data.Length; i++)
			{
				if (data[i] == ConstPackageConfig.SingleQuote[0] && !ParametersHelper.SymbolIsEscaped(data, i))
				{
					isStringValue = !isStringValue;
				}
				else if (!isStringValue)
				{
					if (data[i] == startTag[0])
					{
						countInnerOpenTags++;
						continue;
					}
					if (data[i] == endTag[0])
					{
						if (countInnerOpenTags == 0)
						{
							indexClosingBrace = i;
							break;
						}
						countInnerOpenTags--;
					}
				}
			}
			if (indexClosingBrace == -1)
			{
				throw new QuameVanException(CommonResources.ErrorNoClosingBrace.GetStringByFormat(source));
			}
			// Leaves out the opening bracket at index 0 and the closing bracket at
			// indexClosingBrace.
			return data.Substring(1, indexClosingBrace - 1);
		}

		/// <summary>
		/// Rebuilds the whole call from the arguments instead of copying it, so the caller's
		/// spelling of the name is used: SUM(1) searched with sum gives sum(1).
		/// </summary>
		internal static string ExtractFullValueBetweenTagsFunction(this string source, string nameFunction, string startTag, string endTag, bool byLastFunction = false)
		{
			if (string.IsNullOrEmpty(source)
				|| string.IsNullOrEmpty(nameFunction)
				|| string.IsNullOrEmpty(startTag)
				|| string.IsNullOrEmpty(endTag))
			{
				return string.Empty;
			}
			var valueBetweenTags = ExtractValueBetweenTagsFunction(source, nameFunction, startTag, endTag, byLastFunction);
			valueBetweenTags = "{0}{1}{2}{3}".GetStringByFormat(nameFunction, startTag, valueBetweenTags, endTag);
			return valueBetweenTags;
		}

		internal static string WrapStringInTags(this string str, string startTag, string endTag)
		{
			var sb = new StringBuilder();
			sb.Append(startTag);
			sb.Append(str);
			sb.Append(endTag);
			return sb.ToString();
		}

		/// <summary>
		/// Turns x into @{x}.
		/// </summary>
		internal static string WrapInResourceTags(this string str)
		{
			return WrapStringInTags(str, ConstPackageConfig.AtAndStartBrace, ConstPackageConfig.EndBrace);
		}

		/// <summary>
		/// Replaces backslashes with the platform separator, which changes nothing on Windows;
		/// forward slashes are left as they are.
		/// </summary>
		internal static string NormalizePathSeparators(this string value)
		{
			return value.Replace('\\', Path.DirectorySeparatorChar);
		}
	}
}
