/*
 * Builds a PolyItemTypesData by merging polymorphic item types and their Morphae members from two
 * sources: the database reached through the helper's Inn, and the AML of the items being imported.
 * GetPolyItemTypesData first collects type names from both sources, then gathers each name's
 * members from both. The helpers are lazy iterators, so a database query runs only when its
 * results are enumerated, and a query that returns an error adds nothing.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

using Aras.IOM;

namespace Aras.Tools.SolutionUpgrade
{
    public class PolyItemTypesProvider : IPolyItemTypesProvider
    {
        readonly ICItemHelper itemHelper;

        public PolyItemTypesProvider(ICItemHelper itemHelper)
        {
            this.itemHelper = itemHelper ?? throw new ArgumentNullException(nameof(itemHelper));
        }

        public PolyItemTypesData GetPolyItemTypesData(IList<ImportItem> importItems)
        {
            var result = new ConcurrentDictionary<string, HashSet<string>>();
            // A type defined in both the database and the package appears twice in this sequence,
            // so its second visit takes the update branch below.
            foreach(var typeName in GetPolyItemTypesFromDb().Concat(GetPolyItemTypesFromPackage(importItems)))
            {
                var morphaeTypes = GetPolyImplementationsFromDb(typeName)
                    .Concat(GetPolyImplementationsFromPackage(importItems, typeName));
                // morphaeTypes is lazy, so the update branch enumerates it again and re-runs the
                // database query; either way the stored set ends up as the union of every member
                // found for that name.
                result.AddOrUpdate(typeName,
                    new HashSet<string>(morphaeTypes),
                    (string k, HashSet<string> v) => { v.UnionWith(morphaeTypes); return v; }
                    );
            }

            return new PolyItemTypesData(result);
        }

        /// <summary>
        /// Only top-level AML/Item nodes are checked, and each must have an implementation_type
        /// child whose text is exactly "polymorphic"; missing or empty names are dropped.
        /// </summary>
        private static IEnumerable<string> GetPolyItemTypesFromPackage(IList<ImportItem> importItems)
        {
            return importItems.SelectMany(i => i.Aml.SelectNodes("AML/Item").Cast<XmlNode>())
                    .Where(i => i.SelectSingleNode("implementation_type")?.InnerText == "polymorphic")
                    .Select(i => i.SelectSingleNode("name")?.InnerText)
                    .Where(n => !string.IsNullOrEmpty(n));
        }

        /// <summary>
        /// The XPath begins with //, so it searches the whole document from every top-level Item; a
        /// document with three Items yields each match three times, and the HashSet in
        /// GetPolyItemTypesData removes the repeats.
        /// </summary>
        private static IEnumerable<string> GetPolyImplementationsFromPackage(IList<ImportItem> importItems, string polyItemTypeName)
        {
            return importItems.SelectMany(i => i.Aml.SelectNodes("AML/Item").Cast<XmlNode>())
                    .SelectMany(i=>i.SelectNodes($"//Item[@type='Morphae' and source_id/@name='{polyItemTypeName}']").Cast<XmlNode>())
                    .Select(m => m.SelectSingleNode("related_id").Attributes["name"]?.Value)
                    .Where(name => !string.IsNullOrEmpty(name));
        }

        private IEnumerable<string> GetPolyItemTypesFromDb()
        {
            var polyItems = itemHelper.Inn.newItem("ItemType", "get");
            polyItems.setProperty("implementation_type", "polymorphic");
            polyItems.setAttribute("select", "implementation_type,name");
            polyItems = polyItems.apply();
            if(!polyItems.isError())
            {
                for(var i = 0; i < polyItems.getItemCount(); i++)
                {
                    var name = polyItems.getItemByIndex(i).getProperty("name");
                    if(!string.IsNullOrEmpty(name))
                    {
                        yield return name;
                    }
                }
            }
        }

        /// <summary>
        /// Filters Morphae through a nested ItemType get on source_id; the ?. skips rows that come
        /// back without a related_id item.
        /// </summary>
        private IEnumerable<string> GetPolyImplementationsFromDb(string polyItemTypeName)
        {
            Item morphae = itemHelper.Inn.newItem("Morphae", "get");

            var sourceItemType = itemHelper.Inn.newItem("ItemType", "get");
            sourceItemType.setProperty("name", polyItemTypeName);
            morphae.setPropertyItem("source_id", sourceItemType);

            morphae = morphae.apply();
            if(!morphae.isError())
            {
                for(var i = 0; i < morphae.getItemCount(); i++)
                {
                    var name = morphae.getItemByIndex(i).getPropertyItem("related_id")?.getProperty("name");
                    if(!string.IsNullOrEmpty(name))
                    {
                        yield return name;
                    }
                }
            }
        }
    }
}
