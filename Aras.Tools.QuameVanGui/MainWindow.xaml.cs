using System;
using System.ComponentModel;
using System.Windows;
using Aras.Tools.QuameVanGui.ViewModels;

namespace Aras.Tools.QuameVanGui
{
    /// <summary>
    /// Hosts the current screen; closing asks the screen first, and a screen's close request
    /// closes the window.
    /// </summary>
    public partial class MainWindow : Window
    {
        private readonly MainViewModel _mainViewModel;

        public MainWindow(MainViewModel mainViewModel)
        {
            InitializeComponent();
            _mainViewModel = mainViewModel;
            DataContext = mainViewModel;
            mainViewModel.RequestClose += OnRequestClose;
            Closing += OnClosing;
        }

        private void OnRequestClose(object sender, EventArgs e)
        {
            Close();
        }

        private void OnClosing(object sender, CancelEventArgs e)
        {
            _mainViewModel.CurrentViewModel?.OnWindowClosing(sender, e);
        }
    }
}
