/*
 * Code-behind for the module selection view; the constructor only loads its XAML.
 */
using System.Windows.Controls;

namespace Aras.Tools.QuameVanGui.Views
{
    public partial class ModuleSelectionView : UserControl
    {
        public ModuleSelectionView()
        {
            InitializeComponent();
        }
    }
}
