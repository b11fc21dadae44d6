/*
 * Code-behind for the install progress view; the constructor only loads its XAML.
 */
using System.Windows.Controls;

namespace Aras.Tools.QuameVanGui.Views
{
    public partial class InstallProgressView : UserControl
    {
        public InstallProgressView()
        {
            InitializeComponent();
        }
    }
}
