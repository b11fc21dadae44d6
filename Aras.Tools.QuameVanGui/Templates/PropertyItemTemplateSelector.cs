/*
 * Picks the data template for a settings property row from its TypeProperty value. Five kinds each
 * map to their own template, and anything else falls back to the text template.
 */
using System.Windows;
using System.Windows.Controls;
using Aras.Tools.TallaRia.Models;
using Aras.Tools.QuameVanGui.Models;

namespace Aras.Tools.QuameVanGui.Templates
{
    public class PropertyItemTemplateSelector : DataTemplateSelector
    {
        public DataTemplate DirectoryTemplate { get; set; }
        public DataTemplate FileTemplate { get; set; }
        public DataTemplate TextTemplate { get; set; }
        public DataTemplate PasswordTemplate { get; set; }
        public DataTemplate ComboBoxTemplate { get; set; }
        public DataTemplate CheckBoxTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // This is a direct cast, so a null item passes through and falls to TextTemplate,
            // while an object of another type throws InvalidCastException.
            var settingsPropertyInfoModel = (PropertyModelUiItem)item;

            if (settingsPropertyInfoModel != null)
            {
                if (settingsPropertyInfoModel.TypeProperty == TypeProperty.Directory)
                    return DirectoryTemplate;

                if (settingsPropertyInfoModel.TypeProperty == TypeProperty.File)
                    return FileTemplate;

                if (settingsPropertyInfoModel.TypeProperty == TypeProperty.Password)
                    return PasswordTemplate;

                if (settingsPropertyInfoModel.TypeProperty == TypeProperty.ComboBox)
                    return ComboBoxTemplate;

                if (settingsPropertyInfoModel.TypeProperty == TypeProperty.CheckBox)
                    return CheckBoxTemplate;
            }

            // Reached for null items and for any TypeProperty with no branch above, so
            // TextTemplate acts as the default.
            return TextTemplate;
        }
    }
}
