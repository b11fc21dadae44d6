/*
 * Named, expandable group of property items that tracks whether every required item has a
 * non-empty value. The flag is computed in the constructor and recomputed after each refresh by
 * name. A direct edit of an item's Value changes the flag only if that edit leads to a refresh
 * call. The refresh methods write the given value and item list into every item whose name
 * matches.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Aras.Tools.QuameVanGui.Models
{
    public class RequiredPropertiesGroup : BindableBase
    {
        private bool _isValidInputParameters;

        /// <summary>
        /// propertyModelUiItems must not be null, because the validity check enumerates it at once
        /// and Where throws ArgumentNullException on null.
        /// </summary>
        public RequiredPropertiesGroup(string groupName, IList<PropertyModelUiItem> propertyModelUiItems)
        {
            GroupName = groupName;
            PropertyModelUiItems = propertyModelUiItems;

            RefreshIsValidInputParameters();
        }

        public string GroupName { get; set; }

        public bool IsExpanded { get; set; }

        public IList<PropertyModelUiItem> PropertyModelUiItems { get; private set; }

        public bool IsValidInputParameters
        {
            get => _isValidInputParameters;
            private set => SetProperty(ref _isValidInputParameters, value);
        }

        /// <summary>
        /// A null or empty name does nothing, not even revalidation; if several items share the
        /// name, all of them are updated.
        /// </summary>
        public void RefreshPropertyByName(string propertyName, string value, IEnumerable<string> itemsSource)
        {
            if (!string.IsNullOrEmpty(propertyName))
            {
                foreach (var property in PropertyModelUiItems.Where(x => x.Name == propertyName))
                {
                    property.Value = value;
                    property.SetItemsSourceRange(itemsSource);
                }

                RefreshIsValidInputParameters();
            }
        }

        /// <summary>
        /// Works like RefreshPropertyByName but skips matches that are not system properties;
        /// validity is still recomputed even when nothing was written.
        /// </summary>
        public void RefreshSystemPropertyPropertyByName(string propertyName, string value, IEnumerable<string> itemsSource)
        {
            if (!string.IsNullOrEmpty(propertyName))
            {
                foreach (var property in PropertyModelUiItems.Where(x => x.Name == propertyName))
                {
                    if (property.IsSystemProperty)
                    {
                        property.Value = value;
                        property.SetItemsSourceRange(itemsSource);
                    }
                }

                RefreshIsValidInputParameters();
            }
        }

        /// <summary>
        /// Example: two required items with values "a" and "" give a count of 1, so the flag is
        /// false; with no required items the count is 0 and the flag is true.
        /// </summary>
        private void RefreshIsValidInputParameters()
        {
            IsValidInputParameters = PropertyModelUiItems
                .Where(p => p.IsRequired)
                .Count(x => string.IsNullOrEmpty(x.Value)) == 0;
        }
    }
}
