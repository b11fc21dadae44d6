using System.Collections.Generic;

namespace Aras.Tools.TallaRia.Models
{
    /// <summary>
    /// Properties are the same when their names are equal.
    /// </summary>
    public class PropertyComparer : IEqualityComparer<PropertyModel>
    {
        public bool Equals(PropertyModel x, PropertyModel y)
        {
            return x?.Name == y?.Name;
        }

        public int GetHashCode(PropertyModel obj)
        {
            return obj?.Name?.GetHashCode() ?? 0;
        }
    }
}
