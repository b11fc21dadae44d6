/*
 * WPF user control code-behind whose constructor just builds the XAML-declared element tree
 * through InitializeComponent.
 */
using System.Windows.Controls;

namespace Aras.Tools.QuameVanGui.Views
{
    public partial class RestoreView : UserControl
    {
        public RestoreView()
        {
            InitializeComponent();
        }
    }
}
