/*
 * Code-behind for the online packages view; the constructor only loads its XAML.
 */
using System.Windows.Controls;

namespace Aras.Tools.QuameVanGui.Views
{
    public partial class OnlinePackagesView : UserControl
    {
        public OnlinePackagesView()
        {
            InitializeComponent();
        }
    }
}
