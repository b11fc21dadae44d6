/*
 * Code-behind for the download progress view; the constructor only loads its XAML.
 */
using System.Windows.Controls;

namespace Aras.Tools.QuameVanGui.Views
{
    public partial class DownloadProgressView : UserControl
    {
        public DownloadProgressView()
        {
            InitializeComponent();
        }
    }
}
