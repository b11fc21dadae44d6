/*
 * Holds an operator lexem: its type, its name and a ReplaceDefault string, all given to the
 * constructor and settable again within the assembly.
 */
namespace Aras.Tools.TallaRia.Models
{
    internal class LexemOperator
    {
        internal LexemOperator(LexemType lexemType, string lexemName, string replaceDefault)
        {
            LexemType = lexemType;
            LexemName = lexemName;
            ReplaceDefault = replaceDefault;
        }


        #region Properties

        internal LexemType LexemType { get; set; }

        internal string LexemName { get; set; }

        internal string ReplaceDefault { get; set; }

        #endregion


    }
}
