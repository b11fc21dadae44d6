/*
 * Holds fixed lookup tables of expression lexemes: fifteen named functions, each bound to a
 * LexemType and written as a prefixed name followed by brackets, and three logical operators, each
 * with a word and a symbol spelling.
 */
namespace Aras.Tools.TallaRia.Models
{
    internal static class LexemDefinition
    {
        /// <summary>
        /// Each function entry gives its LexemType, its text name in a category::action form such
        /// as string::replace, and its opening and closing delimiters, which are the same round
        /// brackets for every entry.
        /// </summary>
        internal static readonly LexemFunction[] ListFunctions = new[]
            {
                new LexemFunction(LexemType.IntParse, "int::parse", "(", ")"),

                new LexemFunction(LexemType.LongParse, "long::parse", "(", ")"),

                new LexemFunction(LexemType.DoubleParse, "double::parse", "(", ")"),

                new LexemFunction(LexemType.DateTimeParse, "datetime::parse", "(", ")"),

                new LexemFunction(LexemType.DateTimeNow, "datetime::now", "(", ")"),

                new LexemFunction(LexemType.AssemblyGetVersion, "assembly::get-version", "(", ")"),

                new LexemFunction(LexemType.EnvironmentGetVariable, "environment::get-variable", "(", ")"),

                new LexemFunction(LexemType.FileGetLength, "file::get-length", "(", ")"),

                new LexemFunction(LexemType.DirectoryExists, "directory::exists", "(", ")"),

                new LexemFunction(LexemType.FileExists, "file::exists", "(", ")"),

                new LexemFunction(LexemType.PropertyExists, "property::exists", "(", ")"),

                new LexemFunction(LexemType.StringContains, "string::contains", "(", ")"),

                new LexemFunction(LexemType.StringGetLength, "string::get-length", "(", ")"),

                new LexemFunction(LexemType.StringReplace,  "string::replace", "(", ")"),

                new LexemFunction(LexemType.StringSubstring,  "string::substring", "(", ")"),
            };

        /// <summary>
        /// Each operator entry pairs a LexemType with two spellings, so AND and &amp;&amp; both map
        /// to LexemType.And.
        /// </summary>
        internal static readonly LexemOperator[] ListOperators = new[]
            {
                new LexemOperator(LexemType.And, "AND", "&&"),

                new LexemOperator(LexemType.Or, "OR", "||"),

                new LexemOperator(LexemType.Not, "not", "!"),
            };
    }
}
