/*
 * Holds a module as offered for install, with its required and optional properties kept as sets.
 */
using System.Collections.Generic;
using System.Linq;

namespace Aras.Tools.TallaRia.Models
{
    public class ModuleForInstall
    {
        /// <summary>
        /// These empty sets use default equality; SetProperties swaps in sets built with
        /// PropertyComparer.
        /// </summary>
        public ModuleForInstall() 
        {
            RequiredPropertiesHashSet = new HashSet<PropertyModel>();
            OptionalPropertiesHashSet = new HashSet<PropertyModel>();
        }

        public string Id { get; set; }

        public string LabelModule { get; set; }

        public string Description { get; set; }

        public HashSet<PropertyModel> RequiredPropertiesHashSet { get; private set; }

        public HashSet<PropertyModel> OptionalPropertiesHashSet { get; private set; }

        public bool Optional { get; set; }

        /// <summary>
        /// Replaces both sets. Required properties are deduplicated with PropertyComparer, and
        /// optional ones lose any entry that comparer matches in the required list, so required [A,
        /// B] with optional [B, C] gives {A, B} and {C}. A null list throws.
        /// </summary>
        public void SetProperties(IList<PropertyModel> requiredProperties, IList<PropertyModel> optionalProperties)
        {
            RequiredPropertiesHashSet = new HashSet<PropertyModel>(requiredProperties, new PropertyComparer());
            OptionalPropertiesHashSet = new HashSet<PropertyModel>(optionalProperties.Except(requiredProperties, new PropertyComparer()), new PropertyComparer());
        }

    }
}
