/*
 * Bindable checkbox row wrapping one ModuleForInstall. Each set of IsChecked stores the value
 * through SetProperty and then calls the optional RefreshAfterCheckedModule callback;
 * UiInputData.Modules collects the rows that are checked.
 */
using System;
using Aras.Tools.TallaRia.Models;

namespace Aras.Tools.QuameVanGui.Models
{
    public class ModuleForInstallUiItem : BindableBase
    {
        private bool _isChecked;

        public Aras.Tools.TallaRia.Models.ModuleForInstall ModuleForInstall { get; set; }

        public bool IsChecked
        {
            get => _isChecked;
            set
            {
                SetProperty(ref _isChecked, value);

                RefreshAfterCheckedModule?.Invoke();
            }
        }

        public Action RefreshAfterCheckedModule { get; set; }
    }
}
