/*
 * Tracks, during an import, the distinct name and action pairs seen for each item id, then repairs
 * properties that refer to items by name. ProcessItem must be fed every imported item before
 * GetRenames is read. GetPropertiesAffectedByRename collects the name-based references from an AML
 * document. TryToResolveItemRenames then replaces a reference's content with the item id when its
 * name matches a tracked name or the item's current name on the server.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security;
using System.Security.Cryptography;
using System.Xml;

namespace Aras.Tools.SolutionUpgrade.ImportDependencies
{
    internal class ItemsRenameTracker
    {
        /// <summary>
        /// Searched linearly by item id; one entry per distinct id.
        /// </summary>
        private readonly List<TrackedItem> _items = new List<TrackedItem>();

        private class TrackedItem
        {
            internal ImportedItemKey ImportedItemKey { get; set; }
            /// <summary>
            /// Item1 is the name and Item2 the action.
            /// </summary>
            internal List<(string, string)> Renames { get; } = new List<(string, string)>();

            public void AddRename(string newName, string action)
            {
                // Exact ordinal duplicates of both name and action are stored once.
                if (!Renames.Any(r => r.Item1.Equals(newName, StringComparison.Ordinal) && r.Item2.Equals(action, StringComparison.Ordinal)))
                {
                    Renames.Add((newName, action));
                }
            }
        }

        internal void ProcessItem(ImportedItemKey fullKey, string action)
        {
            // Entries lacking either an id or a name are ignored.
            if (fullKey.HasItemId && fullKey.HasName)
            {
                // Ids match case-insensitively, and the first-seen ItemType is kept for that id.
                var trackedItem = _items.FirstOrDefault(i =>
                    i.ImportedItemKey.ItemId.Equals(fullKey.ItemId, StringComparison.OrdinalIgnoreCase));
                if (trackedItem == null)
                {
                    // The stored key starts with an empty name; TryToResolveItemRenames may fill
                    // it later from the server.
                    var itemKey = new ImportedItemKey
                    {
                        ItemType = fullKey.ItemType,
                        ItemId = fullKey.ItemId,
                        Name = string.Empty
                    };

                    trackedItem = new TrackedItem { ImportedItemKey = itemKey };

                    _items.Add(trackedItem);
                }
                trackedItem.AddRename(fullKey.Name, action);
            }
        }

        internal List<(ImportedItemKey, List<(string, string)>)> GetRenames()
        {
            // An item seen once as "add" is left out; for example add "A" then edit "B" is
            // returned with pairs ordered alphabetically by action: (A, add), (B, edit).
            return _items.Where(i => i.Renames.Count > 1 || 
                                (i.Renames.Count == 1 && 
                                 i.Renames.Any(renameItem => !renameItem.Item2.Equals("add"))))
                         .Select(i => (i.ImportedItemKey, i.Renames.OrderBy(rename => rename.Item2).ToList()))
                         .ToList();
        }

        internal static List<(string, string, XmlNode)> GetPropertiesAffectedByRename(XmlDocument xmlDoc)
        {
            List<(string, string, XmlNode)> properties = new List<(string, string, XmlNode)>();

            // Matches any element below a top-level AML child whose Item child is a get with
            // select id, a type attribute and a name element as its only child element, e.g.
            // owned_by_id wrapping a get Item by name.
            var xpath = "/AML/*//*[Item[@action='get' and @select='id' and name and @type and count(*) = 1]]";
            var nodes = xmlDoc.SelectNodes(xpath);

            foreach (XmlNode node in nodes)
            {
                // The type is that of the child Item the property refers to.
                var itemType = node.SelectSingleNode("Item/@type")?.Value;
                // Any extra child node, such as a second element or preserved whitespace, makes
                // the count exceed one and the property is skipped.
                if (node.HasChildNodes && node.ChildNodes.Count == 1)
                {
                    // The Item's inner text is the text of its name element, the referenced name.
                    var itemName = node.ChildNodes[0].InnerText;
                    properties.Add((itemType, itemName, node));
                }
            }

            return properties;
        }

        internal static bool TryToResolveItemRenames((string, string, XmlNode) affectedProperty, List<(ImportedItemKey, List<(string, string)>)> renames, ICItemHelper itemHelper)
        {
            bool renamed = false;

            foreach ((ImportedItemKey key, List<(string, string)> renameList) in renames)
            {
                // The item type is compared ordinally and case-sensitively.
                if (key.ItemType.Equals(affectedProperty.Item1))
                {
                    // A match against any recorded name wins, and the whole nested Item is
                    // replaced by the id text.
                    bool useItemNameFromXml = renameList.Exists(i => i.Item1.Equals(affectedProperty.Item2, StringComparison.Ordinal));

                    if (useItemNameFromXml)
                    {
                        renamed = true;
                        affectedProperty.Item3.InnerText = key.ItemId;
                        break;
                    }
                    else if (renameList.Count == 1)
                    {
                        var renameInfo = renameList[0];
                        if (renameInfo.Item2.Equals("edit") || renameInfo.Item2.Equals("update"))
                        {
                            if (!key.HasName)
                            {
                                //lets find out name for this item
                                try
                                {
                                    // Escape keeps quotes and angle brackets in type or id from
                                    // breaking the AML attribute values.
                                    string aml = $"<Item type='{SecurityElement.Escape(key.ItemType)}' id='{SecurityElement.Escape(key.ItemId)}' action='get' select='name'></Item>";
                                    var itemNameAmlResult = itemHelper.applyAML(aml);
                                    if(itemNameAmlResult != null)
                                    {
                                        var itemName = itemNameAmlResult.SelectSingleNode("//Item/name");
                                        // A result without a name element leaves the name null,
                                        // which then fails the comparison below.
                                        key.Name = itemName?.InnerText;
                                    }
                                }
                                catch (CItemException ex)
                                {
                                    // A fault code of zero is swallowed and the name stays
                                    // unresolved; any other fault code is rethrown.
                                    if (ex.faultcode != 0)
                                    {
                                        throw;
                                    }
                                }
                            }

                            if (affectedProperty.Item2.Equals(key.Name, StringComparison.Ordinal))
                            {
                                renamed = true;
                                affectedProperty.Item3.InnerText = key.ItemId;
                                break;
                            }
                        }
                    }

                }
            }

            // At most one key is applied per property because each match breaks out of the loop.
            return renamed;
        }

    }
}
