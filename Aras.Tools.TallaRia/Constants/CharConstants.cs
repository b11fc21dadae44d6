/*
 * Character constants for the backslash and the single quote.
 */
namespace Aras.Tools.TallaRia.Constants
{
	internal static class CharConstants
	{
		internal const char BackSlash = '\\';
		internal const char SingleQuote = '\'';
	}
}
