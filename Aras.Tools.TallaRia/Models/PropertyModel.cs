using System;

namespace Aras.Tools.TallaRia.Models
{
    /// <summary>
    /// A package or system property as the tool holds it while a package is read and installed.
    /// </summary>
    public class PropertyModel
    {
        private string _label;

        public PropertyModel()
        {
            TypeProperty = TypeProperty.Text;
        }

        public PropertyModel(string name, TypeProperty typeProperty, string value, bool readOnly, bool systemProperty)
        {
            Name = name;
            TypeProperty = typeProperty;
            Value = value;
            ReadOnly = readOnly;
            SystemProperty = systemProperty;
        }

        public string Name { get; set; }

        public string Value { get; set; }

        /// <summary>
        /// Falls back to Name when no label is set.
        /// </summary>
        public string Label
        {
            get => string.IsNullOrEmpty(_label) ? Name : _label;
            set => _label = value;
        }

        public TypeProperty TypeProperty { get; set; }

        public bool ReadOnly { get; set; }

        public bool SystemProperty { get; set; }

        /// <summary>
        /// The value was given by the user and wins over the value in the package config.
        /// </summary>
        public bool SetByUser { get; set; }

        /// <summary>
        /// The value was written by a task (xmlpeek, loadfile...) and is no longer taken from the
        /// package config.
        /// </summary>
        public bool ValueIsSetByTask { get; set; }

        /// <summary>
        /// Maps the type attribute of a property element; an unknown type leaves the type as it is.
        /// </summary>
        public void SetTypePropertyByString(string typeProperty)
        {
            if (Enum.TryParse(typeProperty, true, out TypeProperty type) && Enum.IsDefined(typeof(TypeProperty), type))
            {
                TypeProperty = type;
            }
        }
    }
}
