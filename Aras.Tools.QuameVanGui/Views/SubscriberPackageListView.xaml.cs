/*
 * Code-behind for the subscriber package list view; the constructor only loads its XAML.
 */
using System.Windows.Controls;

namespace Aras.Tools.QuameVanGui.Views
{
    public partial class SubscriberPackageListView : UserControl
    {
        public SubscriberPackageListView()
        {
            InitializeComponent();
        }
    }
}
