/*
 * Builds the per-module language checklist for a package install wizard step and writes it back to
 * the shared UiInputData when the user moves on. The constructor wires the commands and calls
 * LoadData. LoadData either reuses the selection saved earlier or rebuilds one from
 * ModulesWithLanguages. In both cases DisableUnsupportedLanguages then enables only the languages
 * that match InstalledLanguages. PreviousStep and NextStep save through SaveData before
 * navigating, while Cancel navigates without saving.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Aras.Tools.TallaRia.Models;
using Aras.Tools.QuameVanGui.Models;
using Aras.Tools.QuameVanGui.Resources;

namespace Aras.Tools.QuameVanGui.ViewModels
{
    public class LanguageSelectionViewModel : ViewModelBase
    {
        #region Init

        /// <summary>
        /// Shared wizard state: it supplies the modules, the installed languages and any earlier
        /// selection, and it receives this page's selection on save.
        /// </summary>
        private readonly UiInputData _uiInputData;
        /// <summary>
        /// Receives a page name; each of the three commands ends by calling it.
        /// </summary>
        private readonly Action<string> _navigationAction;

        public LanguageSelectionViewModel(Action<string> navigationAction, UiInputData uiInputData)
            : base(CommonResources.NameProject)
        {
            if (uiInputData == null)
            {
                throw new ArgumentNullException(nameof(uiInputData));
            }

            _navigationAction = navigationAction;
            _uiInputData = uiInputData;

            PreviousStepCommand = new RelayCommand(() => PreviousStep("RequiredProperties"));
            NextStepCommand = new RelayCommand(
               () => NextStep("ProgressPage"), CanNextStep);
            // Cancel skips SaveData, so check changes made on this page are not stored.
            CancelCommand = new RelayCommand(() => _navigationAction.Invoke("PackageList"));
            LoadData();
        }

        #endregion

        #region Properties

        public RelayCommand PreviousStepCommand { get; private set; }
        public RelayCommand NextStepCommand { get; private set; }
        public RelayCommand CancelCommand { get; private set; }
        public IList<LanguageModuleUiModel> ModulesWithLanguagesUIModels { get; private set; }

        #endregion

        #region Methods

        #region Buttons

        private void PreviousStep(string destination)
        {
            SaveData();
            _navigationAction.Invoke(destination);
        }

        private void NextStep(string destination)
        {
            SaveData();
            _navigationAction.Invoke(destination);
        }

        /// <summary>
        /// Always returns true, so Next stays enabled even when nothing but English is checked.
        /// </summary>
        private bool CanNextStep()
        {
            return true;
        }

        #endregion Buttons

        private void SaveData()
        {
            _uiInputData.SetSelectedLanguagesUiModels(ModulesWithLanguagesUIModels);
        }

        private void LoadData()
        {
            // When the saved selection covers exactly the current modules, it is reused so the
            // user's earlier checks survive moving back and forth between pages; only the enabled
            // state is recomputed.
            if (CheckSelectedModulesUnchanged())
            {
                ModulesWithLanguagesUIModels = _uiInputData.SelectedLanguagesUiModels;
                DisableUnsupportedLanguages();
                return;
            }

            // English is fixed as checked and disabled. The same instance is inserted at the top
            // of every module's list.
            var englishLanguage = new LanguageUiModel
            {
                Label = "English",
                Code = "en",
                IsChecked = true,
                IsEnabled = false
            };

            var modulesWithLocalizationsList = new List<LanguageModuleUiModel>();
            foreach (var mwl in _uiInputData.ModulesWithLanguages)
            {
                var languagesUiModelList = mwl.LanguagePackImports.Select(i => CreateLanguageUiModel(i.Path)).ToList();
                // Imports with a null or empty path produce null from CreateLanguageUiModel and
                // are dropped here.
                languagesUiModelList.RemoveAll(i => i == null);
                languagesUiModelList.Insert(0, englishLanguage);
                modulesWithLocalizationsList.Add(new LanguageModuleUiModel(languagesUiModelList)
                {
                    ModuleName = mwl.LabelModule,
                    ModuleId = mwl.Id
                });
            }

            // Only the first module starts expanded.
            modulesWithLocalizationsList.First().IsExpanded = true;
            ModulesWithLanguagesUIModels = modulesWithLocalizationsList;
            DisableUnsupportedLanguages();
        }

        private static LanguageUiModel CreateLanguageUiModel(string languagePath)
        {
            if (string.IsNullOrEmpty(languagePath))
            {
                return null;
            }
            // A relative path is resolved against the current directory, and the full path is what
            // gets stored.
            languagePath = Path.GetFullPath(languagePath);
            // Reversed, the last three path segments are the file name, its folder and the folder
            // above that. For C:\packs\de\German\lang.xml, index 1 is German (the label) and index
            // 2 is de (the code).
            var pathSplitByDirectory = languagePath.Split('\\').Reverse().Take(3).ToArray();
            return new LanguageUiModel
            {
                IsChecked = false,
                Label = pathSplitByDirectory[1],
                Path = languagePath,
                Code = pathSplitByDirectory[2],
            };
        }

        private void DisableUnsupportedLanguages()
        {
            // English is skipped so it stays checked and disabled.
            ModulesWithLanguagesUIModels.SelectMany(m => m.LanguageImports)
                .Where(l => l.Code != "en")
                .ToList()
                .ForEach(l =>
                {
                    // Matching is by substring, so a code such as de-DE is enabled when de is
                    // installed. When there is no installed-language list, every non-English
                    // language is disabled.
                    if (_uiInputData.InstalledLanguages != null && _uiInputData.InstalledLanguages.Any(il => l.Code.Contains(il)))
                    {
                        l.IsEnabled = true;
                        return;
                    }
                    l.IsEnabled = false;
                    // A disabled language is also unchecked, so a reused selection cannot keep a
                    // language that is not installed.
                    l.IsChecked = false;
                });
        }

        private bool CheckSelectedModulesUnchanged()
        {
            var selectedLangModuleUiModels = _uiInputData.SelectedLanguagesUiModels;
            if (selectedLangModuleUiModels == null)
            {
                return false;
            }

            // Both checks are needed: equal counts alone would accept a different set of modules,
            // and the id check alone would accept extra saved entries.
            var countMatched = selectedLangModuleUiModels.Count == _uiInputData.ModulesWithLanguages.Count;
            var allMatched = _uiInputData.ModulesWithLanguages.All(m => selectedLangModuleUiModels.Any(lm => lm.ModuleId == m.Id));
            return countMatched && allMatched;
        }

        #endregion
    }
}
