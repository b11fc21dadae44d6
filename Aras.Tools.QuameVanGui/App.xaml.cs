using System;
using System.Security.Principal;
using System.Threading;
using System.Windows;
using Aras.Tools.TallaRia.Implementations;
using Aras.Tools.QuameVanGui.Resources;
using Aras.Tools.QuameVanGui.ViewModels;

namespace Aras.Tools.QuameVanGui
{
    /// <summary>
    /// The start: one running copy only, run as administrator, log4net from the app config, then
    /// the main window on the package list, or on the restore when the user takes the offer.
    /// </summary>
    public partial class App : Application
    {
        private Mutex _singleInstanceMutex;

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            _singleInstanceMutex = new Mutex(true, "Aras.Tools.QuameVanGui", out bool createdNew);
            if (!createdNew)
            {
                MessageBoxWpf.ShowError(CommonResources.ProgramIsAlreadyRunning);
                Shutdown();
                return;
            }

            if (!new WindowsPrincipal(WindowsIdentity.GetCurrent()).IsInRole(WindowsBuiltInRole.Administrator))
            {
                MessageBoxWpf.ShowError(CommonResources.RunProgramAsAdministrator);
                Shutdown();
                return;
            }

            // The core library logs through the program's logger, as in the console program.
            TallaRia.Logger.Instance.Initialize(Logger.Log);

            var mainViewModel = new MainViewModel();
            var mainWindow = new MainWindow(mainViewModel);
            MainWindow = mainWindow;
            mainWindow.Show();

            mainViewModel.Navigate(RestorePointWrapper.IsExists() &&
                MessageBoxWpf.ShowQuestion(CommonResources.RestoreSystemOffer) == MessageBoxResult.Yes
                    ? ViewType.Restore
                    : ViewType.PackageList);
        }

        protected override void OnExit(ExitEventArgs e)
        {
            _singleInstanceMutex?.Dispose();
            base.OnExit(e);
        }
    }
}
