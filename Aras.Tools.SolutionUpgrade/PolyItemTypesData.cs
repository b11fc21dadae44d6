/*
 * Wraps a lookup from a polymorphic item type name to the names of its member item types, as built
 * by PolyItemTypesProvider.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

using Aras.IOM;

namespace Aras.Tools.SolutionUpgrade
{
    public class PolyItemTypesData
    {
        private readonly ConcurrentDictionary<string, HashSet<string>> polyItemTypesData = new ConcurrentDictionary<string, HashSet<string>>();
        public PolyItemTypesData(ConcurrentDictionary<string, HashSet<string>> data)
        {
            this.polyItemTypesData = data;
        }

        /// <summary>
        /// Returns the stored set itself rather than a copy; a type with no entry gets an empty
        /// sequence, not null.
        /// </summary>
        public IEnumerable<string> GetMorphaeForPolyItemType(string itemType)
        {
            if(polyItemTypesData.TryGetValue(itemType, out HashSet<string> morphaeData))
            {
                return morphaeData;
            }

            return Enumerable.Empty<string>();
        }
    }
}
