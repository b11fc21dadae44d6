/*
 * Code-behind for the subscriber packages view; the constructor only loads its XAML.
 */
using System.Windows.Controls;

namespace Aras.Tools.QuameVanGui.Views
{
    public partial class SubscriberPackagesView : UserControl
    {
        public SubscriberPackagesView()
        {
            InitializeComponent();
        }
    }
}
