using System.Collections.Generic;

namespace Aras.Tools.TallaRia.Models
{
    /// <summary>
    /// The properties of one package config; WasChanged tells that a task changed a value and the
    /// config must be read again.
    /// </summary>
    internal class PropertyConfigModel
    {
        internal PropertyConfigModel(IDictionary<string, PropertyModel> propertyConfigDictionary)
        {
            PropertyConfigDictionary = propertyConfigDictionary;
        }

        internal IDictionary<string, PropertyModel> PropertyConfigDictionary { get; }

        internal bool WasChanged { get; set; }

        /// <summary>
        /// Reading a missing name adds an empty text property under it.
        /// </summary>
        internal PropertyModel this[string name]
        {
            get
            {
                if (!PropertyConfigDictionary.TryGetValue(name, out var property))
                {
                    property = new PropertyModel { Name = name };
                    PropertyConfigDictionary.Add(name, property);
                }

                return property;
            }
            set => PropertyConfigDictionary[name] = value;
        }
    }
}
