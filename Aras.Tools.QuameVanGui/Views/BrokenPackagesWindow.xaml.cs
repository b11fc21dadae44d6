using System.Windows;
using Aras.Tools.TallaRia.Interfaces;
using Aras.Tools.QuameVanGui.ViewModels;

namespace Aras.Tools.QuameVanGui.Views
{
    /// <summary>
    /// Dialog listing the broken local packages; the view model closes it.
    /// </summary>
    public partial class BrokenPackagesWindow : Window
    {
        public BrokenPackagesWindow(ILocalPackagesStorage localPackagesStorage)
        {
            InitializeComponent();
            Owner = Application.Current.MainWindow;
            DataContext = new BrokenPackagesViewModel(this, localPackagesStorage);
        }
    }
}
