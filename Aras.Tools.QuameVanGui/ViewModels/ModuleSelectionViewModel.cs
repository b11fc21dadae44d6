/*
 * Builds the module checklist once per wizard run from the package config and stores it in the
 * shared UiInputData. The user ticks modules here before moving on to the backup page. The
 * checklist lives in UiInputData, not in this page, so each new instance of the page reuses it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Aras.Tools.TallaRia.Implementations;
using Aras.Tools.TallaRia.Interfaces;
using Aras.Tools.QuameVanGui.Extensions;
using Aras.Tools.QuameVanGui.Models;
using Aras.Tools.QuameVanGui.Resources;

namespace Aras.Tools.QuameVanGui.ViewModels
{
    /// <summary>
    /// Wizard page "PackagePartSelection": ticks the modules of the package to install. Modules
    /// that are not optional start ticked; returning to the page keeps the earlier ticks.
    /// </summary>
    public class ModuleSelectionViewModel : ViewModelBase
    {
        private readonly UiInputData _uiInputData;
        private readonly Action<string> _navigationAction;

        public ModuleSelectionViewModel(Action<string> navigationAction, UiInputData uiInputData)
            : base(CommonResources.NameProject)
        {
            _navigationAction = navigationAction;
            _uiInputData = uiInputData;

            // The config is read only when no checklist exists yet; a failure while reading it
            // propagates out of the constructor.
            if (_uiInputData.ModulesUi == null)
            {
                IPackageConfigWrapper packageConfigWrapper = new PackageConfigWrapper(_uiInputData.Package.ConfigPath);
                _uiInputData.CreateModulesUi(packageConfigWrapper.GetModulesFromPackageConfigByConfigPath
                    .Select(m => new ModuleForInstallUiItem { ModuleForInstall = m, IsChecked = !m.Optional })
                    .ToList());
            }

            PreviousStepCommand = new RelayCommand(() => _navigationAction(ViewType.PackageList));
            // Next is enabled whenever the package has modules; whether any module is ticked is
            // checked only on click, in NextStep.
            NextStepCommand = new RelayCommand(NextStep, () => ModulesUi.Any());
            CancelCommand = new RelayCommand(() => _navigationAction(ViewType.PackageList));
        }

        public string PackageNameAndVersion => CommonResources.PackageNameAndVersion.GetStringByFormat(_uiInputData.Package.Label, _uiInputData.Package.VersionLabel);

        public IList<ModuleForInstallUiItem> ModulesUi => _uiInputData.ModulesUi;

        public bool HasNoModules => !ModulesUi.Any();

        public RelayCommand PreviousStepCommand { get; }
        public RelayCommand NextStepCommand { get; }
        public RelayCommand CancelCommand { get; }

        private void NextStep()
        {
            // With nothing ticked, an error is shown and the page stays; one ticked module is
            // enough to go on.
            if (!ModulesUi.Any(m => m.IsChecked))
            {
                MessageBoxWpf.ShowError(CommonResources.ModulesNotSelected);
                return;
            }

            _navigationAction(ViewType.Backup);
        }
    }
}
