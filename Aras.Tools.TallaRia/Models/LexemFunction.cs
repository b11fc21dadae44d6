/*
 * Holds a function-style lexem: its type, its name and the tags that open and close its arguments.
 */
namespace Aras.Tools.TallaRia.Models
{
    /// <summary>
    /// Lexem function expression. For example SomeFunction(2, arg)
    /// </summary>
    internal class LexemFunction
    {
        /// <summary>
        /// The tags default to ( and ), so callers pass them only when other tags are needed.
        /// </summary>
        internal LexemFunction(LexemType lexemType, string lexemName, string startTag = "(", string endTag = ")")
        {
            LexemType = lexemType;
            LexemName = lexemName;
            StartTag = startTag;
            EndTag = endTag;
        }

        #region Internals

        internal LexemType LexemType { get; set; }

        internal string LexemName { get; set; }

        /// <summary>
        /// The tags can only be set through the constructor, while type and name stay settable
        /// within the assembly.
        /// </summary>
        internal string StartTag { get; private set; }

        internal string EndTag { get; private set; }

        #endregion


    }
}
