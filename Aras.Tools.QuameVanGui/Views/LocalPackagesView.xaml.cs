/*
 * Code-behind for the local packages view; the constructor only loads its XAML.
 */
using System.Windows.Controls;

namespace Aras.Tools.QuameVanGui.Views
{
    public partial class LocalPackagesView : UserControl
    {
        public LocalPackagesView()
        {
            InitializeComponent();
        }
    }
}
