/*
 * Groups a module's id and name with the language imports offered for it; IsEmpty is true when
 * that list has no entries.
 */
using System;
using System.Collections.Generic;

namespace Aras.Tools.QuameVanGui.Models
{
    public class LanguageModuleUiModel
    {
        public IList<LanguageUiModel> LanguageImports { get; } = new List<LanguageUiModel>();

        /// <summary>
        /// Rejects null so that IsEmpty can always read Count; the given list replaces the
        /// initializer's empty list and is kept by reference, not copied.
        /// </summary>
        public LanguageModuleUiModel(IList<LanguageUiModel> languageImports)
        {
            if (languageImports == null)
            {
                throw new ArgumentNullException(nameof(languageImports));
            }

            LanguageImports = languageImports;
        }

        public string ModuleId { get; set; }

        public string ModuleName { get; set; }

        public bool IsExpanded { get; set; }

        public bool IsValidInputParameters { get; }

        public bool IsEmpty => LanguageImports.Count == 0;
    }
}
