/*
 * Bindable editable form property holding a name, label, kind, required and system flags, and a
 * string value. A changed value is stored and then reported through RefreshRelationProperty with
 * the name, the new value and the current ItemsSource, a shape that matches
 * RequiredPropertiesGroup's refresh methods.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Aras.Tools.TallaRia.Models;

namespace Aras.Tools.QuameVanGui.Models
{
    public class PropertyModelUiItem : BindableBase
    {
        private string _value;

        public string Name { get; set; }

        public string Value
        {
            get => _value;
            set
            {
                // The inequality guard keeps the callback from firing for unchanged values; this
                // also ends the chain when a callback writes the same value back, as
                // RefreshPropertyByName does.
                if (_value != value)
                {
                    SetProperty(ref _value, value);

                    RefreshRelationProperty?.Invoke(Name, value, ItemsSource);
                }
            }
        }

        public string Label { get; set; }

        public TypeProperty TypeProperty { get; set; }

        public ICollection<string> ItemsSource { get; private set; } = new List<string>();

        public bool IsRequired { get; set; }

        public bool IsSystemProperty { get; set; }

        public RelayCommand<string> ActionCommand { get; set; }

        public Action<string, string, IEnumerable<string>> RefreshRelationProperty { get; set; }

        /// <summary>
        /// Only ComboboxWithExternalDataSource properties accept a list. Null items leave the old
        /// list in place; otherwise a ToList copy replaces it and OnPropertyChanged is called for
        /// ItemsSource.
        /// </summary>
        public void SetItemsSourceRange(IEnumerable<string> items)
        {
            if (TypeProperty != TypeProperty.ComboboxWithExternalDataSource)
            {
                return;
            }

            if (items != null)
            {
                ItemsSource = items.ToList();
                OnPropertyChanged(nameof(ItemsSource));
            }
        }
    }
}
