/*
 * Declares an assembly-internal enum of lexeme kinds: logical operators, a quote, and named parse,
 * date, file, environment and string functions.
 */
namespace Aras.Tools.TallaRia.Models
{
    internal enum LexemType
    {
        /// <summary>
        /// Members get implicit values counting from zero, so inserting or reordering one renumbers
        /// all later members.
        /// </summary>
        And,
        Or,
        Not,
        Quote,
        IntParse,
        LongParse,
        DoubleParse,
        DateTimeParse,
        DateTimeNow,
        AssemblyGetVersion,
        EnvironmentGetVariable,
        FileGetLength,
        DirectoryExists,
        FileExists,
        PropertyExists,
        StringContains,
        StringGetLength,
        StringReplace,
        StringSubstring,

    }
}
