/*
 * Code-behind for the required properties view; the constructor only loads its XAML.
 */
using System.Windows.Controls;

namespace Aras.Tools.QuameVanGui.Views
{
    public partial class RequiredPropertiesView : UserControl
    {
        public RequiredPropertiesView()
        {
            InitializeComponent();
        }
    }
}
