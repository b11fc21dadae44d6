/*
 * Code-behind for the backup view; the constructor only loads its XAML.
 */
using System.Windows.Controls;

namespace Aras.Tools.QuameVanGui.Views
{
    public partial class BackupView : UserControl
    {
        public BackupView()
        {
            InitializeComponent();
        }
    }
}
