/*
 * Orders a package of AML import items so that each item is imported after the items it depends
 * on. AddItem keys every document by type and id, splits off extra top-level Items, and merges
 * items that share a key. SortItemsByDependencyOrder must be called afterwards: it rewrites
 * renamed references, links each referenced key through _itemsToAddGlobalSet to the items that add
 * it, and builds _dependencyGraph from those links. Cycles are cut by listing edges in
 * _restrictedDeps, which both the cycle search and the depth-first sort skip. Items keyed only by
 * a where clause are appended at the end.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using Aras.IOM;
using Aras.Tools.SolutionUpgrade.ImportDependencies;

namespace Aras.Tools.SolutionUpgrade
{
    using ItemKey = System.ValueTuple<string, string>;

    /// <summary>
    /// Holds per-package state across calls. AddItem fills _allImportItems and _noKeyIdItems.
    /// SortItemsByDependencyOrder reads them and fills the global set, the graph and the restricted
    /// edges, and none of these are cleared afterwards.
    /// </summary>
    public class ItemsDependenciesBuilder
    {
        // Placeholder ID used when the AML Item element has action="add" but no @id attribute.
        // Such items are not indexed in _itemsToAddLocalSet and are excluded from ItemsToAdd.
        private const string UNSPECIFIED_ID = "UNSPECIFIED-ID";

        /// <summary>
        /// ItemType names copied once in the constructor, before any package-defined types join the
        /// mapping, so it lists database types only. GetReferencedItemTypeDefinitions uses it to
        /// make a reference to an existing type Optional.
        /// </summary>
        private readonly IList<string> _itemTypesInDb;
        /// <summary>
        /// Every keyed import item. AddOrMergeImportItem keeps keys unique, comparing type and id,
        /// so each FirstOrDefault lookup by key finds at most one item.
        /// </summary>
        private readonly IList<ImportItem> _allImportItems = new List<ImportItem>();
        // item type id -> name
        private readonly ConcurrentDictionary<string, string> _itemTypeIdToNameMapping = new ConcurrentDictionary<string, string>();
        /// <summary>
        /// Import items that edit an ItemType their own AML does not add.
        /// ExtendAddedItemTypeDefinitionsByItemTypesWithEditAction later registers each one as a
        /// provider of a type-wide key.
        /// </summary>
        private readonly IList<ImportItem> _importsWithItemTypeEdit = new List<ImportItem>();
        
        /// <summary>
        /// Maps each added key to every import item whose AML adds it. BuildDependencyGraph looks a
        /// reference up here to find its providers. Keys with an empty id, such as ("Part", ""),
        /// stand for a type definition rather than for one item.
        /// </summary>
        private readonly ConcurrentDictionary<ItemKey, HashSet<ImportItem>> _itemsToAddGlobalSet = new ConcurrentDictionary<ItemKey, HashSet<ImportItem>>();
        
        // Graph of all depndencies: KEY <- <VALUE>
        // Where <VALUE> = dependencies
        private readonly ConcurrentDictionary<ItemKey, HashSet<Dependency>> _dependencyGraph = new ConcurrentDictionary<ItemKey, HashSet<Dependency>>();
        /// <summary>
        /// Edges, per consumer key, that cycle breaking has given up on. They stay in
        /// _dependencyGraph, so counts and logs still show them, but SortDependencyGraphRecursive
        /// and HasCircularDependencyRecursive do not follow them.
        /// </summary>
        private readonly ConcurrentDictionary<ItemKey, HashSet<Dependency>> _restrictedDeps = new ConcurrentDictionary<ItemKey, HashSet<Dependency>>();
        // Items without Item.id and with where clause
        private readonly IList<ImportItem> _noKeyIdItems = new List<ImportItem>();

        /// <summary>
        /// Fed through ProcessItem with the key and action of every main and satellite item.
        /// ResolveRenames reads the collected renames through GetRenames.
        /// </summary>
        private ItemsRenameTracker _itemsRenameTracker = new ItemsRenameTracker();

        /// <summary>
        /// Supplies the server connection used to load ItemTypes, and is passed on to rename
        /// resolution.
        /// </summary>
        private readonly ICItemHelper _itemHelper;
        /// <summary>
        /// Tells, for the collected import items, which concrete types belong to a poly ItemType;
        /// this is used to add DirectPoly references.
        /// </summary>
        private readonly IPolyItemTypesProvider _polyItemTypesProvider;
        /// <summary>
        /// May be null, in which case ApplyDependencyCustomizations does nothing.
        /// </summary>
        private readonly IDependencyCustomizationProvider _dependencyCustomization;

        /// <summary>
        /// Ordered dependency graph. Saved to reuse as optimization
        /// </summary>
        private IOrderedEnumerable<KeyValuePair<ItemKey, HashSet<Dependency>>> _orderedDependencyGraph;

        /// <summary>
        /// Queries the server for all ItemTypes during construction, so creating the builder needs
        /// a working connection. A failed query leaves the mapping and _itemTypesInDb empty, and
        /// then every type reference from GetReferencedItemTypeDefinitions becomes Mandatory.
        /// </summary>
        public ItemsDependenciesBuilder(ICItemHelper itemHelper, IPolyItemTypesProvider polyItemTypesProvider, IDependencyCustomizationProvider dependencyCustomization)
        {
            _itemHelper = itemHelper;
            _polyItemTypesProvider = polyItemTypesProvider;
            _dependencyCustomization = dependencyCustomization;

            LoadItemTypesIdToNameMappingFromDatabase();
            _itemTypesInDb = _itemTypeIdToNameMapping.Values.ToList();
        }

        /// <summary>
        /// Adds item to sorting pool. It will be sorted by dependency weight in SortItemsByDependencyOrder call.
        /// </summary>
        /// <param name="aml"></param>
        /// <param name="filePath"></param>
        /// <param name="rootKeyedName"></param>
        public void AddItem(XmlDocument aml, string filePath, string rootKeyedName)
        {
            if (aml == null)
            {
                throw new ArgumentNullException(nameof(aml));
            }

            // Only the root AML/Item decides the key. Its id is upper-cased, so the same item
            // written with different letter case maps to one key.
            var (keyInfo, actionAttr) = GetItemKeyInfo(aml);
            var key = new ItemKey(keyInfo.ItemType, keyInfo.ItemId);
            // The rename tracker sees every item, including those keyed only by a where clause,
            // before the early return below.
            _itemsRenameTracker.ProcessItem(keyInfo, actionAttr);

            var item = new ImportItem(key, aml, filePath, rootKeyedName);
            // An item with a where clause but no id cannot be matched to references. It skips
            // satellite extraction and the graph, and SortItemsByDependencyOrder appends it to the
            // end of the result.
            if (keyInfo.HasWhereClause && !keyInfo.HasItemId)
            {
                _noKeyIdItems.Add(item);
                return;
            }
            // The iterator is deferred: nothing is split off or removed from the AML until the
            // foreach below enumerates it, which happens after the main item has been stored.
            var satelliteImportItems = ExtractSatelliteImportItemsFromAml(key, aml, filePath, rootKeyedName);

            // An item whose key was seen before is handed to MergeWithImportItem of the stored
            // item instead of becoming a second graph node. Satellites go through the same merge.
            AddOrMergeImportItem(item);

            foreach (var satelliteImportItem in satelliteImportItems)
            {
                AddOrMergeImportItem(satelliteImportItem);
            }
        }

        /// <summary>
        /// Logs every rename the tracker found. Then, for each import item, it rewrites the
        /// properties that refer to a renamed item and logs the old and new value together with the
        /// element path.
        /// </summary>
        internal void ResolveRenames(TextWriter logWriter)
        {
            // Each entry pairs the renamed key (Item1, with ItemType and ItemId) with its list of
            // recorded renames (Item2). An empty result skips both logging and rewriting.
            var renames = _itemsRenameTracker.GetRenames();
            if (renames.Count == 0)
            {
                return;
            }
            logWriter.WriteLine("--------------------------------------------");
            logWriter.WriteLine($@"Found {renames.Count} Item renames:");
            foreach (var rename in renames)
            {
                logWriter.WriteLine($@"Item '{rename.Item1.ItemType}:{rename.Item1.ItemId}' has {rename.Item2.Count} renames:");
                foreach (var item in rename.Item2)
                {
                    logWriter.WriteLine($@"  - {item.Item1} ({item.Item2})");
                }
            }
            logWriter.WriteLine("--------------------------------------------");
            // Only _allImportItems is scanned, so items kept in _noKeyIdItems are never rewritten.
            foreach (var item in _allImportItems)
            {
                var props = ItemsRenameTracker.GetPropertiesAffectedByRename(item.Aml);
                foreach (var prop in props)
                {
                    var original = prop.Item3.InnerXml;
                    // The property node is changed in place, so InnerXml read before and after the
                    // call gives the logged old and new value.
                    if (ItemsRenameTracker.TryToResolveItemRenames(prop, renames, _itemHelper))
                    {
                        var modified = prop.Item3.InnerXml;
                        // get xml path to the property
                        var path = prop.Item3.Name;
                        // Prepends each ancestor name up to, but not including, the AML element. A
                        // related_id under Item/Relationships/Item gives
                        // Item->Relationships->Item->related_id. Without an AML ancestor the walk
                        // ends at the document node, and its name #document is prepended too.
                        var node = prop.Item3.ParentNode;
                        while (node != null)
                        {
                            if (node.Name.Equals("AML", StringComparison.Ordinal))
                            {
                                break;
                            }

                            path = node.Name + "->" + path;
                            node = node.ParentNode;
                        }

                        logWriter.WriteLine($@"Item '{item.Key.Item1}:{item.Key.Item2}' has property '{path}' affected by renames: {prop.Item1} '{prop.Item2}' change value from '{original}' to '{modified}'");
                    }
                }
            }
        }

        /// <summary>
        /// Sorts items by dependency order
        /// </summary>
        /// <returns>list of sorted import items</returns>
        public IList<ImportItem> SortItemsByDependencyOrder(TextWriter logWriter)
        {
            // Resolve renames
            //Resolve renames in the XML before saving it to graph creation process. Resolved xml composes dependency links that we lose otherwise.
            ResolveRenames(logWriter);
            //finally, resolve Polyitem dependencies. 

            var polyItemTypesData = _polyItemTypesProvider.GetPolyItemTypesData(_allImportItems);

            // Collect all import items dependencies
            foreach (var importItem in _allImportItems)
            {
                // ItemType key can be defined in this package. Let's collect it.
                var definedItemTypes = GetDefinedItemTypes(importItem.Aml);
                // Registers ItemTypes defined in this AML so that edits of them can be mapped to a
                // name later. TryAdd keeps the first name seen for an id, so names loaded from the
                // database are not replaced.
                foreach (var (key, itemTypeName) in definedItemTypes)
                {
                    _itemTypeIdToNameMapping.TryAdd(key, itemTypeName);
                }

                // Items which create or edit something from import
                var itemsToAddFull = GetItemsToAdd(importItem.Aml).ToList();
                // Nested adds without an id attribute carry UNSPECIFIED_ID and are dropped here.
                // itemsToAddFull still keeps them when GetReferencedItemTypeDefinitions collects
                // the types being added.
                var itemsToAdd = itemsToAddFull.Where(i => i.Item2 != UNSPECIFIED_ID);

                // add items that should be created in augment with current item as we can extend it with items we want to create/edit in</augment> node
                var definedItems = definedItemTypes.Select(it => new ItemKey(it.Item2, string.Empty));
                // The (id, name) pairs are flipped into type-wide keys (name, ""). An AML that
                // adds the ItemType Part thus provides ("Part", ""), which is the key every Part
                // instance references.
                itemsToAdd = itemsToAdd.Concat(definedItems);

                // Items which are referenced by properties
                var referencedItems = GetItemsReferencedByProperties(importItem.Aml, itemsToAdd);

                // Edits of items this AML does not add become Mandatory references. ItemType edits
                // also put the item into _importsWithItemTypeEdit.
                var editOperationRefItems = GetItemsReferencedByEditOperation(importItem.Aml, itemsToAdd).ToList();

                // Edit operations can expand ItemType definition. We need to resolve dependencies separately.
                if (editOperationRefItems.Any(edr => edr.ReferenceType == ReferenceType.ItemTypeEdit))
                {
                    _importsWithItemTypeEdit.Add(importItem);
                }

                referencedItems = referencedItems.Concat(editOperationRefItems);

                // ItemTypes which are referenced explicitely by type/itemtype attribute can depend on item types that are created in this package
                referencedItems = referencedItems.Concat(GetReferencedItemTypeDefinitions(itemsToAddFull));

                // For each reference that has both type and id, the same id is added under every
                // concrete type the provider lists for that type, keeping its strength. A
                // reference to (Poly, X) whose morphae are A and B also yields (A, X) and (B, X)
                // as DirectPoly, so whichever concrete type adds X is found. Types without morphae
                // add nothing.
                var polyItems = referencedItems.Where(ri => !string.IsNullOrEmpty(ri.Key.Item2) && !string.IsNullOrEmpty(ri.Key.Item1)).Select(ri => (ri.Key.Item2, ri.ReferenceStrength, Morphae: polyItemTypesData.GetMorphaeForPolyItemType(ri.Key.Item1))).Where(i => i.Morphae.Any()).SelectMany(i => i.Morphae.Select(polyType => new ReferencedItem(polyType, i.Item1, i.ReferenceStrength, ReferenceType.DirectPoly)));
                referencedItems = referencedItems.Concat(polyItems);

                // The deferred queries built above run when these lists are created. Graph
                // building later uses the ItemsToAdd and ReferencedItems that ExtendDependencyData
                // stores on the item.
                importItem.ExtendDependencyData(itemsToAdd.ToList(), referencedItems.ToList());
                
                // Collecting all items that can be present in the database as global dependency
                foreach (var itemToAdd in importItem.ItemsToAdd)
                {
                    // Several import items can add the same key, so each key collects a set of
                    // providers. A reference to that key later yields one dependency per provider.
                    _itemsToAddGlobalSet.AddOrUpdate(
                        itemToAdd,
                        new HashSet<ImportItem> { importItem },
                        (k, v) =>
                        {
                            v.Add(importItem);
                            return v;
                        });
                }
            }

            // The order matters. The edit extension adds providers to _itemsToAddGlobalSet that
            // BuildDependencyGraph must see, and customizations can only add or remove edges once
            // the graph exists.
            ExtendAddedItemTypeDefinitionsByItemTypesWithEditAction();
            BuildDependencyGraph();
            ApplyDependencyCustomizations();

            // Sort import items
            _orderedDependencyGraph = _dependencyGraph
                // most independend
                .OrderBy(i => i.Value.Count)
                // just to make sure that sort result is always the same
                .ThenBy(i => i.Key.Item1, StringComparer.Ordinal)
                .ThenBy(i => i.Key.Item2, StringComparer.Ordinal);
            // The ordering query is deferred, so every enumeration here, in the cycle breaker and
            // in the sort re-sorts the dictionary's current entries. The graph is printed before
            // cycles are broken.
            PrintGraphToLog(logWriter);
            // Must run before SortDependencyGraph, which cuts cycles only at edges listed in
            // _restrictedDeps. If a cycle is left in, the sort still finishes because vertices are
            // marked visited on entry, but one dependency lands after its consumer. A cycle that
            // cannot be cut raises CItemException here.
            FindAndBreakCyclesInGraph(logWriter);
            var orderedItemKeys = SortDependencyGraph();

            var result = new List<ImportItem>();
            foreach (var orderedItemKey in orderedItemKeys)
            {
                // Every sorted key belongs to an import item, because graph nodes, dependency
                // targets and customization targets are all keys from _allImportItems.
                result.Add(_allImportItems.FirstOrDefault(i => i.Key.Item1 == orderedItemKey.Item1 && i.Key.Item2 == orderedItemKey.Item2));
            }

            // temporary fix for "dac_DomainDefinition" item that cause failed validation if it was installed before Relationship.
            // Because of many references on this item we need to do this special action.

            var dac = result.Find(i => i.Key.Item2 == "C859083102924600B75BF7BBD0C3CDBF");
            if (dac != null)
            {
                result.Remove(dac);
                result.Insert(0, dac);
            }

            // those items cannot be analized... let's add them at the end of the import (the worst case scenario)
            if (_noKeyIdItems.Count > 0)
            {
                // These items never entered the graph, so nothing is known about their
                // dependencies. They keep the order in which AddItem received them.
                result.AddRange(_noKeyIdItems);
            }

            PrintOrderToLog(result, logWriter);

            return result;
        }

        /// <summary>
        /// Imports items list of ItemTypes that already exist in the database: (id, name). This helps to reduce count of false positive dependencies.
        /// </summary>
        private void LoadItemTypesIdToNameMappingFromDatabase()
        {
            // Asks only for id and name of every ItemType. The request variable is replaced by the
            // response, so isError and the loop below work on the server's answer.
            var typesRequest = _itemHelper.Inn.newItem("ItemType", "get");
            typesRequest.setAttribute("select", "id, name");
            typesRequest = typesRequest.apply();

            if (!typesRequest.isError())
            {
                for (int i = 0; i < typesRequest.getItemCount(); i++)
                {
                    var item = typesRequest.getItemByIndex(i);
                    // Ids are stored as the server returns them, and TryAdd ignores any repeated
                    // id.
                    _itemTypeIdToNameMapping.TryAdd(item.getID(), item.getProperty("name"));
                }
            }
        }

        /// <summary>
        /// Reads the key of the root AML/Item only: its type, upper-cased id, where clause and
        /// action. When there is no id attribute it falls back to a child id element. Example:
        /// &lt;Item type="Part"
        /// action="add"&gt;&lt;id&gt;ab12&lt;/id&gt;&lt;name&gt;X&lt;/name&gt;&lt;/Item&gt; gives
        /// ItemId AB12, Name X and action add. A document without AML/Item returns an empty key and
        /// an empty action.
        /// </summary>
        internal static (ImportedItemKey info, string action) GetItemKeyInfo(XmlDocument aml)
        {
            var nodeItem = aml.SelectSingleNode("AML/Item");
            var key = new ImportedItemKey();
            var action = string.Empty;
            
            if (nodeItem != null)
            {
                key.ItemType = nodeItem.Attributes["type"]?.Value;
                key.ItemId = nodeItem.Attributes["id"]?.Value?.ToUpper(CultureInfo.InvariantCulture);
                key.WhereClause = nodeItem.Attributes["where"]?.Value;
                action = nodeItem.Attributes["action"]?.Value ?? string.Empty;

                bool idDefined = key.HasItemId;
                
                foreach (XmlNode child in nodeItem.ChildNodes)
                {
                    // The child id is used only when no id attribute was found, and its element
                    // name is matched ignoring case, unlike name below.
                    if (!idDefined && child.Name.Equals("id", StringComparison.OrdinalIgnoreCase))
                    {
                        // To have valid overwrite behaviour, we need to have same IDs for DBs and AMLs
                        key.ItemId = child.InnerText.ToUpper(CultureInfo.InvariantCulture);
                        idDefined = true;
                    }
                    if (child.Name.Equals("name", StringComparison.Ordinal))
                    {
                        // name is explicit required value of new document
                        key.Name = child.InnerText;
                        // Scanning stops once both id and name are known. If name comes before id,
                        // the loop goes on to find the id.
                        if (idDefined)
                        {
                            break;
                        }
                    }
                }
            }
            return (key, action);
        }

        /// <summary>
        /// Lists every Item at any depth with action add and a type, keyed by its raw id attribute
        /// without upper-casing. Items without an id get UNSPECIFIED_ID.
        /// </summary>
        private static IEnumerable<ItemKey> GetItemsToAdd(XmlDocument aml)
        {
            return aml.SelectNodes("//Item[@action='add' and @type]")
                .Cast<XmlNode>()
                .Select(i => new ItemKey(i.Attributes["type"].Value, i.Attributes["id"]?.Value ?? UNSPECIFIED_ID));
        }

        /// <summary>
        /// Returns item types that should be defined in this aml document
        /// </summary>
        private static IEnumerable<ItemKey> GetDefinedItemTypes(XmlDocument aml)
        {
            // Returns (id, name) pairs, not (type, id), for every added ItemType that has both an
            // id and a direct name child. ItemTypes without a name element are skipped.
            return aml.SelectNodes("//Item[@action='add' and @id and @type='ItemType']/name")
                .Cast<XmlNode>()
                .Select(i => new ItemKey(i.ParentNode.Attributes["id"].Value, i.InnerText));
        }

        /// <summary>
        /// Returns all items referenced by properties in the AML (but does not add again if already included by explicit action)
        /// </summary>
        /// <param name="aml"></param>
        /// <returns></returns>
        private IEnumerable<ReferencedItem> GetItemsReferencedByProperties(XmlDocument aml, IEnumerable<ItemKey> itemsToAdd)
        {
            // Selects every element below the document except Relationships, Item and anything
            // inside a get request, and treats each one as a property. Properties of added child
            // items at any depth are included.
            const string propertyXPath = ".//*[not(self::Relationships) and not(self::Item) and not(ancestor::Item[@action='get'])]";
            var propertyNodes = aml.SelectNodes(propertyXPath).Cast<XmlNode>();
            foreach (var propertyNode in propertyNodes)
            {
                // if item has sub Item request 
                var subItem = propertyNode.SelectSingleNode("Item[@action='get']");
                var type = propertyNode.Attributes["type"]?.Value;
                var value = propertyNode.InnerText;
                var propertyName = propertyNode.Name;
                // A property holding an Item get request refers to whatever that request finds in
                // the package. A request that resolves to an empty id adds no reference.
                if (subItem != null)
                {
                    var referencedItem = FindPackageItemByGetRequest(subItem);
                    if (!string.IsNullOrEmpty(referencedItem.Item2) && !itemsToAdd.Contains(referencedItem))
                    {
                        yield return new ReferencedItem(referencedItem.Item1, referencedItem.Item2, subItem);
                    }
                }

                // data_source of list/sequence properties refers to an item without type attribute
                if (value.Length == 32 && propertyName == "data_source" && string.IsNullOrEmpty(type))
                {
                    // The type is inferred from the sibling data_type. List-like types give List
                    // and sequence gives Sequence; any other value, or a missing data_type, gives
                    // no reference.
                    var dataSourceType = ResolveItemTypeFromDataType(propertyNode.ParentNode.SelectSingleNode("data_type")?.InnerText);
                    if (!string.IsNullOrEmpty(dataSourceType))
                    {
                        yield return new ReferencedItem(dataSourceType, value, ReferenceStrength.Optional);
                    }
                }

                // Only 32-character texts with a type attribute count as item ids. source_id and
                // related_id are Mandatory, so a relationship cannot come before either end. Every
                // other typed property is Optional and can be given up to break a cycle.
                if (value.Length == 32 && !string.IsNullOrEmpty(type))
                {
                    var referenceStrength = propertyName == "source_id" || propertyName == "related_id" ? ReferenceStrength.Mandatory : ReferenceStrength.Optional;

                    // References to items this same AML adds are left out, so an item does not
                    // depend on itself through its own properties.
                    if (!itemsToAdd.Contains(new ItemKey(type, value)))
                    {
                        yield return new ReferencedItem(type, value, referenceStrength);
                    }
                }
            }
        }

        /// <summary>
        /// Scans all Items with action="edit" and returns references to items that will be edited
        /// </summary>
        /// <returns></returns>
        private static IEnumerable<ReferencedItem> GetItemsReferencedByEditOperation(XmlDocument aml, IEnumerable<ItemKey> itemsToAdd)
        {
            // Only edits with a non-empty type and id qualify. Edits that locate their target by a
            // where clause are ignored.
            const string editOperationPath = "//Item[@action='edit' and @type and @id and string-length(@id)!=0 and string-length(@type)!=0]";
            var editItems = aml.SelectNodes(editOperationPath).Cast<XmlNode>();
            foreach (var item in editItems)
            {
                var type = item.Attributes["type"].Value;
                var id = item.Attributes["id"].Value;
                if (!itemsToAdd.Contains(new ItemKey(type, id)))
                {
                    // Item is not present in package, let's treat ItemType edit action as additional dependency
                    ReferenceType referenceOverride = type is "ItemType" ? ReferenceType.ItemTypeEdit : ReferenceType.Direct;
                    // ItemType edits get ReferenceType.ItemTypeEdit so that
                    // SortItemsByDependencyOrder can flag the importing item. All other edits are
                    // Direct. Both kinds are Mandatory.
                    yield return new ReferencedItem(type, id, ReferenceStrength.Mandatory, referenceOverride);
                }
            }
        }

        /// <summary>
        /// Turns the added items with a non-empty id into references to their type's definition key
        /// (type, ""), one per distinct type. Example: an AML adding two Part items yields one
        /// reference ("Part", ""). It is Optional when Part was loaded from the database and
        /// Mandatory otherwise, so a package-only type must be imported before its instances.
        /// </summary>
        private IEnumerable<ReferencedItem> GetReferencedItemTypeDefinitions(IEnumerable<ItemKey> itemsToAdd)
        {
            return itemsToAdd
                .Where(i => !string.IsNullOrEmpty(i.Item2))
                .Select(i => i.Item1)
                .Distinct()
                .Select(t =>
                {
                    var strength = _itemTypesInDb.Contains(t) ? ReferenceStrength.Optional : ReferenceStrength.Mandatory;
                    return new ReferencedItem(t, string.Empty, strength, ReferenceType.ItemTypeInstance);
                });
        }

        /// <summary>
        /// Maps a property data_type to the ItemType that holds data_source targets. A null
        /// data_type also falls to the default case and yields an empty string.
        /// </summary>
        private static string ResolveItemTypeFromDataType(string dataType)
        {
            switch (dataType)
            {
                case "color list":
                case "filter list":
                case "mv_list":
                case "list":
                    return "List";
                case "sequence":
                    return "Sequence";
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Resolves an Item get request to the key of a package item it matches. A request with an
        /// id is taken as it is. Otherwise its simple child elements become XPath predicates that
        /// are searched in the collected AML documents. A result of (null, null) means nothing was
        /// found.
        /// </summary>
        private ItemKey FindPackageItemByGetRequest(XmlNode request)
        {
            var type = request.Attributes["type"].Value;
            var id = request.Attributes["id"]?.Value;

            // full request (all required information)
            if (!string.IsNullOrEmpty(id))
            {
                return new ItemKey(type, id);
            }

            // need to find Item request needs to be fixed to find items?
            var properties = request.SelectNodes("./*[not(./Item)]").Cast<XmlNode>().Select(p => new ItemKey(p.Name, p.InnerText));
            var propertyWhere = properties.Select(p =>
            {
                // For ItemType and Property, keyed_name is matched against name. For example,
                // keyed_name part_number under a Property request becomes name='part_number'.
                if (type == "ItemType" || type == "Property")
                {
                    if (p.Item1 == "keyed_name")
                    {
                        return "name='" + p.Item2 + "'";
                    }
                }
                return $"{p.Item1}='{p.Item2}'";
            });
            // A request without usable children cannot be matched.
            if (!propertyWhere.Any())
            {
                return new ItemKey(null, null);
            }
            // Property and Field targets may also be found among edited items; other types are
            // searched among added items only. Example: type Property with keyed_name foo gives
            // //Item[(@action='add' or @action='edit') and @type='Property' and name='foo'].
            string action = new[] {"Property", "Field"}.Contains(type) ? "(@action='add' or @action='edit')" : "@action='add'";
            string where = $"//Item[{action} and @type='{type}' and {string.Join(" and ", propertyWhere)}]";
            // A nested source_id request is resolved first, and the match is then searched inside
            // that source item's own AML before the whole package is searched.
            var nestedItemRequest = request.SelectSingleNode("./source_id/Item");
            if (nestedItemRequest != null)
            {
                var sourceItem = FindPackageItemByGetRequest(nestedItemRequest);
                var importItem = _allImportItems.FirstOrDefault(i => i.Key.Item1 == sourceItem.Item1 && i.Key.Item2 == sourceItem.Item2);
                if (importItem != null)
                {
                    var referencedSourceItem = importItem.Aml.SelectSingleNode(where);
                    if (referencedSourceItem != null)
                    {
                        // inherited or absolute
                        var referencedItemId = referencedSourceItem.Attributes["id"]?.Value;
                        // A matched node without an id attribute resolves to the source import
                        // item itself, so that item's key is returned.
                        if (string.IsNullOrEmpty(referencedItemId))
                        {
                            // inherited
                            return importItem.Key;
                        }
                        
                        // absolute
                        return new ItemKey(type, referencedItemId);
                    }
                    
                    // we have sourceItem 
                    properties = properties.Append(new ItemKey("source_id", sourceItem.Item2));
                    // When the source's AML has no match, the search widens to every import item
                    // but is narrowed by the source's id.
                    propertyWhere = propertyWhere.Append($"source_id='{sourceItem.Item2}'");
                    where = $"//Item[{action} and @type='{type}' and {string.Join(" and ", propertyWhere)}]";
                }
                else
                {
                    // If the source request resolves to no import item, the whole request stays
                    // unresolved.
                    return new ItemKey(null, null);
                }
            }
            // Import items are searched in the order they were added, and the first match wins.
            foreach (var item in _allImportItems)
            {
                var referencedItemXmlNode = item.Aml.SelectSingleNode(where);
                if (referencedItemXmlNode != null)
                {
                    // inherited or absolute
                    var referencedItemId = referencedItemXmlNode.Attributes["id"]?.Value;
                    if (string.IsNullOrEmpty(referencedItemId))
                    {
                        // inherited
                        return item.Key;
                    }

                    // absolute
                    return new ItemKey(type, referencedItemId);
                }
            }

            // A Property request that matched nothing in the package, but names a system property
            // and gives a source_id, resolves to the ItemType with that id. The first of name or
            // keyed_name found among the children is used.
            if (type == "Property")
            {
                // <Item type="Property" action="get" select="id">
	            //    <keyed_name>show_nested_results</keyed_name>
	            //    <source_id>F1B9D47C-1433-4E8F-95D9-7B662CE58680</source_id>
	            //</Item>
                var name = properties.FirstOrDefault(p => p.Item1 == "name" || p.Item1 == "keyed_name").Item2;
                var source = properties.FirstOrDefault(p => p.Item1 == "source_id").Item2;
                if (!string.IsNullOrEmpty(name) && !string.IsNullOrEmpty(source))
                {
                    if (IsSystemProperty(name))
                    {
                        return new ItemKey("ItemType", source);
                    }
                }
            }
            
            return new ItemKey(null, null);
        }

        /// <summary>
        /// Builds the graph of all dependencies
        /// </summary>
        private void BuildDependencyGraph()
        {
            foreach (var importItem in _allImportItems)
            {
                // add vordered deges even dependencies absent for sorting pevorpose.
                _dependencyGraph.TryAdd(importItem.Key, new HashSet<Dependency>());

                // Type-specific references are added before the loop below, so they become edges
                // like any other reference.
                ExtendByPredefinedItemReferences(importItem);

                foreach (var reference in importItem.ReferencedItems)
                {
                    // References to keys that no import item adds create no edge.
                    if (_itemsToAddGlobalSet.TryGetValue(reference.Key, out var items))
                    {
                        // Each provider of the key becomes one dependency that carries the
                        // reference, so the reference's strength and kind travel with the edge.
                        var dependencies = items.Select(d => new Dependency(d.Key, reference));
                        _dependencyGraph.AddOrUpdate(
                            importItem.Key,
                            new HashSet<Dependency>(dependencies),
                            (k, v) =>
                            {
                                v.UnionWith(dependencies);
                                return v;
                            });
                    }
                }
            }
        }

        /// <summary>
        /// Adds or removes edges from an external list after the graph is built. Added edges carry
        /// a null reference, so the duplicate pass of FindAndBreakCyclesInGraph never restricts
        /// them and LogCyclicDependency marks them.
        /// </summary>
        private void ApplyDependencyCustomizations()
        {
            if (_dependencyCustomization == null)
            {
                return;
            }

            var customizations = _dependencyCustomization.GetDependencyCustomizations();
            foreach (var customization in customizations)
            {
                var dependency = new Dependency(customization.DependencyKey, null);
                switch (customization.Action)
                {
                    case CustomizationAction.Add:
                        // An Add is applied only when both keys are graph nodes. A customization
                        // that names an item absent from this package is dropped.
                        if (_dependencyGraph.ContainsKey(customization.DependencyKey) &&
                            _dependencyGraph.TryGetValue(customization.SourceKey, out var dependencies))
                        {
                            dependencies.Add(dependency);
                        }
                        break;
                    case CustomizationAction.Remove:
                        if (_dependencyGraph.TryGetValue(customization.SourceKey, out var depSet))
                        {
                            // Removal depends on how Dependency compares this key-only instance
                            // with the stored edges.
                            depSet.Remove(dependency);
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Orders keys so that every dependency comes before its consumer. Independent nodes are
        /// queued first, sorted by type and id; the remaining nodes are then visited in graph order
        /// by a depth-first walk that queues a node after its dependencies. Example: A depends on
        /// B, B on C, and C on nothing. C is queued first, and visiting A then queues B and A,
        /// giving C, B, A.
        /// </summary>
        private ItemKey[] SortDependencyGraph()
        {
            var sortedItems = _orderedDependencyGraph
                // independent items
                .Where(i => i.Value.Count == 0)
                .Select(i => i.Key)
                // just to make sure that sort result is always the same
                .OrderBy(k => k.Item1, StringComparer.Ordinal)
                .ThenBy(k => k.Item2, StringComparer.Ordinal);

            var ordered = new Queue<ItemKey>(sortedItems);
            // Independent nodes are marked visited so the walk never queues them a second time.
            var visitedItems = new HashSet<ItemKey>(sortedItems);
            // Start sort the graph from independent items
            foreach (var item in _orderedDependencyGraph)
            {
                if (!visitedItems.Contains(item.Key))
                {
                    SortDependencyGraphRecursive(item.Key, visitedItems, ordered);
                }
            }

            return ordered.ToArray();
        }

        /// <summary>
        /// The vertex is marked before descending, so an unbroken cycle ends at an already visited
        /// node instead of recursing forever.
        /// </summary>
        private void SortDependencyGraphRecursive(ItemKey vertex, HashSet<ItemKey> visited, Queue<ItemKey> ordered)
        {
            visited.Add(vertex);
            if (!_dependencyGraph.TryGetValue(vertex, out var deps) || deps.Count == 0)
            {
                ordered.Enqueue(vertex);
                return;
            }

            foreach (var dependency in deps)
            {
                if (!visited.Contains(dependency.Key))
                {
                    // Edges listed in _restrictedDeps for this consumer are not followed, so a
                    // restricted dependency may be queued after its consumer.
                    _restrictedDeps.TryGetValue(vertex, out var restricted);
                    if (restricted?.TryGetValue(dependency, out _) != true)
                    {
                        SortDependencyGraphRecursive(dependency.Key, visited, ordered);
                    }
                }
            }

            ordered.Enqueue(vertex);
        }

        /// <summary>
        /// Returns the first cycle reachable from the vertex as an array read from the stack top,
        /// or null if there is none. For A-&gt;B-&gt;A the stack holds A, B, A and the array is [A,
        /// B, A], so each element is a dependency of the element after it.
        /// </summary>
        private ItemKey[] FindCircularDependencyTrace(ItemKey vertex)
        {
            var trace = new Stack<ItemKey>();
            var visited = new HashSet<ItemKey>();
            if (HasCircularDependencyRecursive(vertex, trace, visited))
            {
                return trace.ToArray();
            }
            return null;
        }

        /// <summary>
        /// A vertex already on the trace closes a cycle and is pushed once more, so the trace
        /// starts and ends with it. A vertex explored earlier returns false without being explored
        /// again. Restricted edges are skipped, as in the sort.
        /// </summary>
        private bool HasCircularDependencyRecursive(ItemKey vertex, Stack<ItemKey> trace, HashSet<ItemKey> visited)
        {
            if (trace.Contains(vertex))
            {
                trace.Push(vertex);
                return true;
            }
            if (visited.Contains(vertex))
            {
                return false;
            }
            visited.Add(vertex);
            trace.Push(vertex);
            if (!_dependencyGraph.TryGetValue(vertex, out var deps) || deps.Count == 0)
            {
                trace.Pop();
                return false;
            }
            foreach (var dependency in deps)
            {
                _restrictedDeps.TryGetValue(vertex, out var restricted);
                if (restricted?.TryGetValue(dependency, out _) != true)
                {
                    if (HasCircularDependencyRecursive(dependency.Key, trace, visited))
                    {
                        return true;
                    }
                }
            }
            trace.Pop();

            return false;
        }

        /// <summary>
        /// Adds references, chosen by the item's type, that its properties do not show. Exactly one
        /// branch applies per item, and these references become edges only for keys that some
        /// import item adds.
        /// </summary>
        private void ExtendByPredefinedItemReferences(ImportItem item)
        {
            if (item.Key.Item1 == "SQL")
            {
                // Some SQLs contain scripts that creates items and/or behaviors

                // Let's implement simple logic for avoiding behavior issues (add absolutely REDICULUS dependency)
                var dependencies = _allImportItems.Where(i => i.Key.Item1 == "ItemType" || i.Key.Item1 == "RelationshipType").Select(i => new ReferencedItem(i.Key.Item1, i.Key.Item2, ReferenceStrength.Mandatory));
                // An SQL item depends, as Mandatory, on every ItemType and RelationshipType import
                // item in the package, so SQL comes after all of them.
                item.ExtendDependencyData(dependencies);
            }
            else if (item.Key.Item1 == "mp_PolicyAccessEnvAttribute")
            {
                // mp_PolicyAccessEnvAttribute should be imported after ac_PolicyAccessItemAttribute. To do this:
                var dependencies = _allImportItems.Where(i => i.Key.Item1 == "ac_PolicyAccessItemAttribute")
                                                   .Select(i => new ReferencedItem(i.Key.Item1, i.Key.Item2, ReferenceStrength.Optional));
                // Each policy-related type depends, as Optional, on all import items of the types
                // listed before it. Being Optional, these edges can be given up to break a cycle.
                item.ExtendDependencyData(dependencies);
            }
            else if (item.Key.Item1 == "mp_MacPolicy")
            {
                // mp_MacPolicy should be imported after ac_PolicyAccessItemAttribute / mp_PolicyAccessEnvAttribute. To do this:
                var refsItemTypes = new[] { "ac_PolicyAccessItemAttribute", "mp_PolicyAccessEnvAttribute" };
                var dependencies = _allImportItems.Where(i => refsItemTypes.Contains(i.Key.Item1))
                                                   .Select(i => new ReferencedItem(i.Key.Item1, i.Key.Item2, ReferenceStrength.Optional));

                // in fact, all must be imported at the same time with the new SQL procedure. But we are too lazy to create it ^_^"
                const string promotePolicyQuery = "AML/Item[@type='mp_MacPolicy'][@action='mp_PromoteItem']";
                // A policy AML that also promotes an mp_MacPolicy additionally depends on every
                // other mp_MacPolicy import item whose root Item is an add.
                if (item.Aml.SelectSingleNode(promotePolicyQuery) != null)
                {
                    
                    var macPolicyXPath = "AML/Item[@type='mp_MacPolicy'][@action='add']";
                    var associatedMacPolicies = _allImportItems
                        .Where(i => i.Key.Item1 == "mp_MacPolicy" && i.Key != item.Key && i.Aml.SelectSingleNode(macPolicyXPath) != null)
                        .Select(i => new ReferencedItem(i.Key.Item1, i.Key.Item2, ReferenceStrength.Optional));
                    dependencies = dependencies.Concat(associatedMacPolicies);
                }

                item.ExtendDependencyData(dependencies);
            }
            else if (item.Key.Item1 == "qry_QueryDefinition")
            {
                // qry_QueryDefinition should be imported after ac_PolicyAccessItemAttribute / mp_PolicyAccessEnvAttribute / mp_MacPolicy
                var refsItemTypes = new[] { "ac_PolicyAccessItemAttribute", "mp_PolicyAccessEnvAttribute", "mp_MacPolicy" };
                var dependencies = _allImportItems.Where(i => refsItemTypes.Contains(i.Key.Item1))
                                                   .Select(i => new ReferencedItem(i.Key.Item1, i.Key.Item2, ReferenceStrength.Optional));

                item.ExtendDependencyData(dependencies);
            }
            else if (item.Key.Item1 == "dr_RelationshipFamily")
            {
                // dr_RelationshipFamily should be imported after ac_PolicyAccessItemAttribute / mp_PolicyAccessEnvAttribute / mp_MacPolicy / qry_QueryDefinition
                var refsItemTypes = new[] { "ac_PolicyAccessItemAttribute", "mp_PolicyAccessEnvAttribute", "mp_MacPolicy", "qry_QueryDefinition" };
                var dependencies = _allImportItems.Where(i => refsItemTypes.Contains(i.Key.Item1))
                                                   .Select(i => new ReferencedItem(i.Key.Item1, i.Key.Item2, ReferenceStrength.Optional));

                item.ExtendDependencyData(dependencies);
            }
            else if (item.Key.Item1 == "dac_DomainDefinition")
            {
                // dac_DomainDefinition should be imported after ac_PolicyAccessItemAttribute / mp_PolicyAccessEnvAttribute / mp_MacPolicy / qry_QueryDefinition / dr_RelationshipFamily
                var refsItemTypes = new[] { "ac_PolicyAccessItemAttribute", "mp_PolicyAccessEnvAttribute", "mp_MacPolicy", "qry_QueryDefinition", "dr_RelationshipFamily" };
                var dependencies = _allImportItems.Where(i => refsItemTypes.Contains(i.Key.Item1))
                                                   .Select(i => new ReferencedItem(i.Key.Item1, i.Key.Item2, ReferenceStrength.Optional));

                item.ExtendDependencyData(dependencies);
            }
            else if (item.Key.Item1 == "Identity" ||
                     item.Key.Item1 == "List" ||
                     item.Key.Item1 == "Variable" ||
                     item.Key.Item1 == "Permission" ||
                     item.Key.Item1 == "Member" ||
                     item.Key.Item1 == "Method" )
            {
                // may appear thru edit operations
                var polyTypes = item.ReferencedItems.Where(r => r.ReferenceType == ReferenceType.ItemTypeInstance);

                // as per schema, all inherited must be listed in additional types 
                item.RemoveReferencedItems(polyTypes);
            }
        }

        /// <summary>
        /// Exctracts the satelite import items which can occur if "add" and "edit" actions used for the same item in the pakage.
        /// </summary>
        /// <param name="key">The import item key.</param>
        /// <param name="aml">The aml.</param>
        /// <param name="filePath">The file path.</param>
        /// <param name="rootKeyedName">The root keyed name.</param>
        /// <returns>The list of satellite import items</returns>
        private IEnumerable<ImportItem> ExtractSatelliteImportItemsFromAml(ItemKey key, XmlDocument aml, string filePath, string rootKeyedName)
        {
            // Selects top-level Items that are not deletes and whose type and id both differ from
            // the main key. Each one with an id is copied into its own AML document, removed from
            // the original and returned as a separate import item.
            var satelliteNodes = aml.SelectNodes($"AML/Item[@action!='delete' and @type!='{key.Item1}' and @id!='{key.Item2}']");
            
            // satelliteNodes will be updated because the nodes are added and removed
            for (var i = satelliteNodes.Count - 1; i >= 0; i--)
            {
                var satelliteNode = satelliteNodes[i];

                var xmlDoc = CItemHelper.CreateNewXmlDocument();
                // Wrapping the node in an AML element lets GetItemKeyInfo read it like a top-level
                // document.
                xmlDoc.LoadXml("<AML>" + satelliteNode.OuterXml + "</AML>");
                var (satelliteKey, actionAttr) = GetItemKeyInfo(xmlDoc);
                if (satelliteKey.HasItemId)
                {
                    // The node is removed while the result is being enumerated, so the main AML
                    // loses it only when the caller iterates.
                    satelliteNode.ParentNode.RemoveChild(satelliteNode);
                    // The satellite's key and action go to the rename tracker, just as AddItem
                    // does for the main item.
                    _itemsRenameTracker.ProcessItem(satelliteKey, actionAttr);
                    var satelliteItemKey = new ItemKey(satelliteKey.ItemType, satelliteKey.ItemId);
                    yield return new ImportItem(satelliteItemKey, xmlDoc, filePath, rootKeyedName);
                }
            }
        }

        /// <summary>
        /// Adds the import item to the package set or merge with existed import item for the same key.
        /// </summary>
        /// <param name="importItem">The import item.</param>
        private void AddOrMergeImportItem(ImportItem importItem)
        {
            // Keys are compared part by part with string equality. A second item with the same key
            // is merged into the stored one, which keeps its position in _allImportItems.
            var addedImportItem = _allImportItems.FirstOrDefault(i => i.Key.Item1 == importItem.Key.Item1 && i.Key.Item2 == importItem.Key.Item2);
            if (addedImportItem != null)
            {
                addedImportItem.MergeWithImportItem(importItem);
            }
            else
            {
                _allImportItems.Add(importItem);
            }
        }

        /// <summary>
        /// Extends adding of ItemType definition with item types that have edit action and thus - expands the title ItemType.
        /// It is possible to create an Identity items for IdentityList ItemType in the same package:
        /// <Item type="itemtype" action="add" id="itemtype-id">
        ///     <name>Identity</name>-><augment>
        ///     <Item type="IdentityList" action="edit">-> We need to add 'Identity' item here as a dependency
        /// </Item>
        /// <Item type="Identity" action="add">
        /// .....
        /// </Item>
        /// </summary>
        private void ExtendAddedItemTypeDefinitionsByItemTypesWithEditAction()
        {
            foreach (var itemTypeEdit in _importsWithItemTypeEdit)
            {
                // The lookup uses the import item's own id. It succeeds when that id belongs to an
                // ItemType loaded from the database or defined in the package.
                if (_itemTypeIdToNameMapping.TryGetValue(itemTypeEdit.Key.Item2, out var typeName))
                {
                    var dep = new ItemKey(typeName, string.Empty);

                    // The item now provides the type-wide key (name, ""), so every item that adds
                    // instances of that type and references the key depends on it.
                    itemTypeEdit.ExtendDependencyData(dep);

                    // An existing set gains the item, and a new key gets a set with this item
                    // alone; itemTypeEdit is passed in as the factory argument.
                    _itemsToAddGlobalSet.AddOrUpdate(dep, (k, add) => new HashSet<ImportItem>(new[] { add }),
                        (k, value, add) =>
                        {
                            value.Add(add);
                            return value;
                        }, itemTypeEdit);
                }
            }
        }

        /// <summary>
        /// Compares two traces element by element with ordinal comparison. A null trace never
        /// equals anything, so the first comparison after a cycle is found is always false.
        /// </summary>
        private static bool AreTracesEqual(ItemKey[] trace1, ItemKey[] trace2)
        {
            if (trace1 == null || trace2 == null)
            {
                return false;
            }

            var traceLength = trace1.Length;
            if (traceLength != trace2.Length)
            {
                return false;
            }

            // can be more generic
            for (var i = 0; i < traceLength; i++)
            {
                if (!trace1[i].Item1.Equals(trace2[i].Item1, StringComparison.Ordinal) || 
                    !trace1[i].Item2.Equals(trace2[i].Item2, StringComparison.Ordinal))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Property names checked by IsSystemProperty when a Property get request matched nothing
        /// in the package. The comparison is case-sensitive.
        /// </summary>
        private static readonly string[] SystemProperties = new[]
        {
            "behavior",
            "classification",
            "config_id",
            "created_by_id",
            "created_on",
            "css",
            "current_state",
            "generation",
            "history_id",
            "id",
            "is_current",
            "is_released",
            "keyed_name",
            "release_date",
            "effective_date",
            "locked_by_id",
            "major_rev",
            "managed_by_id",
            "minor_rev",
            "modified_by_id",
            "modified_on",
            "new_version",
            "not_lockable",
            "owned_by_id",
            "permission_id",
            "related_id",
            "sort_order",
            "source_id",
            "state",
            "itemtype",
            "superseded_date",
            "team_id"
        };

        private static bool IsSystemProperty(string propertyName) => SystemProperties.Contains(propertyName);

        /// <summary>
        /// Cuts cycles by listing edges in _restrictedDeps, in two phases per vertex. In phase one,
        /// each pass restricts the first Optional edge along the cycle and searches again, until no
        /// cycle is left or a pass finds no Optional edge. If a cycle remains, phase two restricts
        /// duplicate edges of the cycle's vertices; it logs and leaves the vertex when the trace
        /// stays the same, and throws when a pass restricts nothing. couldLowerDependency is true
        /// when the last pass restricted nothing.
        /// </summary>
        private void FindAndBreakCyclesInGraph(TextWriter logWriter)
        {
            // Run for each element of orederedDependencyGraph to make sure we would break all cyclic dependencies
            foreach (var item in _orderedDependencyGraph)
            {
                // Every vertex is searched, so cycles not reachable from earlier vertices are
                // handled too.
                var trace = FindCircularDependencyTrace(item.Key);
                bool couldLowerDependency = false;
                do
                {
                    // try to dynamically lower the Dependency strength to give a try
                    if (trace != null)
                    {
                        couldLowerDependency = true;
                        // Pairs run along the trace: trace[i] is a dependency of trace[i + 1]. One
                        // edge is restricted per pass, and the next search may return a different
                        // cycle.
                        for (var i = 0; i < trace.Length - 1; i++)
                        {
                            var dependencyKey = trace[i];
                            var consumerKey = trace[i + 1];
                            if (_dependencyGraph.TryGetValue(consumerKey, out var dependencies))
                            {
                                var dependency = dependencies.FirstOrDefault(d => d.Key.Item1 == dependencyKey.Item1 && d.Key.Item2 == dependencyKey.Item2);
                                // Mandatory edges are never restricted in this phase.
                                if (dependency != null && dependency.Strength == ReferenceStrength.Optional)
                                {
                                    couldLowerDependency = false;
                                    _restrictedDeps.AddOrUpdate(consumerKey, new HashSet<Dependency> { dependency}, (k, v) =>
                                    {
                                        v.Add(dependency);
                                        return v;
                                    });

                                    break;
                                }
                            }
                        }
                        trace = FindCircularDependencyTrace(item.Key);
                    }
                }
                while (trace != null && !couldLowerDependency);

                // Reached only when a cycle remains and a full pass over it found no Optional edge
                // to restrict.
                if (trace != null && couldLowerDependency)
                {
                    // if we reached this point its mean that cynlic dependency was resolved or no way to resoved it
                    couldLowerDependency = false;
                    var traceStr = string.Join(Environment.NewLine, trace.Reverse().Select(t => t.Item1 + ":" + t.Item2));
                    var msg = "Trying to resolve found cyclic dependency:" + Environment.NewLine + traceStr;
                    logWriter.WriteLine(msg);
                    ItemKey[] prevTrace = null;
                    do
                    {
                        // if we reached this point its mean that cynlic dependency is still exists (no way to resoved it by setting Dependency.Stength = Optional)
                        // as we do not want to break the package (should install, but with smaller number of products?) let's try to remove references of the 
                        // intermediary items (how ?)
                        if (trace != null)
                        {
                            // An unchanged trace means the last pass did not affect this cycle. It
                            // is logged in detail and the vertex is left with its cycle instead of
                            // throwing.
                            if (AreTracesEqual(trace, prevTrace))
                            {
                                LogCyclicDependency(trace, logWriter);
                                trace = null;
                                break;
                            }
                            couldLowerDependency = true;
                            // Unlike phase one, every vertex on the trace is examined, and all
                            // matching edges are restricted in one pass.
                            for (var i = 0; i < trace.Length; i++)
                            {
                                var consumerKey = trace[i];
                                // Groups the vertex's dependencies by the key they were referenced
                                // through. Where several import items provide the same referenced
                                // key, the edges whose own key differs from it are restricted.
                                // Example: a reference to ("Part", P1), provided both by import
                                // item ("Part", P1) and by an ItemType item that adds P1 inside
                                // it, keeps only the edge to ("Part", P1). Edges with a null
                                // reference are left out.
                                if (_dependencyGraph.TryGetValue(consumerKey, out var dependencies))
                                {
                                    // remove duplicates first (different dependencies to same item from one item)
                                    foreach (var toRestrict in dependencies.Where(d => d.ReferencedItem != null).GroupBy(d => d.ReferencedItem.Key).Where(group => group.Count() > 1).SelectMany(group => group.Where(d => d.Key != group.Key)))
                                    {
                                        couldLowerDependency = false;
                                        _restrictedDeps.AddOrUpdate(consumerKey, new HashSet<Dependency> {toRestrict}, (k, v) =>
                                        {
                                            v.Add(toRestrict);
                                            return v;
                                        });
                                    }
                                }
                            }
                            prevTrace = trace;
                            trace = FindCircularDependencyTrace(item.Key);
                        }
                    }
                    while (trace != null && !couldLowerDependency);

                    if (trace != null && couldLowerDependency)
                    {
                        //Unresolved cyclic dependency
                        traceStr = "Unresolved cyclic dependency:" + Environment.NewLine + string.Join(Environment.NewLine, trace.Reverse().Select(t => t.Item1 + ":" + t.Item2));
                        // Neither phase could cut this cycle, so sorting stops with a
                        // CItemException that lists the trace starting at the searched vertex.
                        throw new CItemException(0, "Unresolved cyclic dependency", traceStr, null);
                    }
                }
            }
        }

        /// <summary>
        /// Writes the trace and, for each vertex on it, its dependencies with strengths and
        /// reference details, plus the AML of the matching import item. The vertex that closes the
        /// cycle appears twice, so it is printed twice.
        /// </summary>
        private void LogCyclicDependency(ItemKey[] trace, TextWriter logWriter)
        {
            var traceStr = string.Join(Environment.NewLine, trace.Reverse().Select(t => t.Item1 + ":" + t.Item2));
            logWriter.WriteLine($"{Environment.NewLine}Unresolved cyclic dependency found:{Environment.NewLine}{traceStr}{Environment.NewLine}");
            // Debug infomormation about found dependencies that cant be resolved
            foreach (var vertex in trace)
            {
                if (_dependencyGraph.TryGetValue(vertex, out var deps))
                {
                    logWriter.WriteLine("Dependencies for " + vertex.Item1 + ":" + vertex.Item2);
                    foreach (var dep in deps)
                    {
                        // Customization edges have no reference and are marked here.
                        var isRefOk = dep.ReferencedItem == null ? " NULL ReferencedItem!" : string.Empty;
                        logWriter.WriteLine($"   -> {dep.Key.Item1}:{dep.Key.Item2} strength={dep.Strength}{isRefOk}");
                        if(dep.ReferencedItem != null)
                        {
                            logWriter.WriteLine($"         refKey={dep.ReferencedItem.Key.Item1}:{dep.ReferencedItem.Key.Item2} strength={dep.ReferencedItem.ReferenceStrength} refType={dep.ReferencedItem.ReferenceType}");
                        }
                    }
                }
                logWriter.WriteLine($"    {vertex.Item1}:{vertex.Item2} info:");
                foreach (var importItem in _allImportItems)
                {
                    if (importItem.Key.Item1 == vertex.Item1 && importItem.Key.Item2 == vertex.Item2)
                    {
                        logWriter.WriteLine("        RootKeyedName: " + importItem.RootKeyedName);
                        logWriter.WriteLine("        AML: " + importItem.Aml.OuterXml);
                        logWriter.WriteLine("---------------------------------------");
                        break;
                    }
                }
                
            }
            logWriter.WriteLine();
        }

        /// <summary>
        /// Writes each node with its root keyed name and its dependencies, where ! marks a
        /// Mandatory edge. Keys are matched back to import items only to show their RootKeyedName.
        /// </summary>
        private void PrintGraphToLog(TextWriter logWriter)
        {
            var stringBuilder = new StringBuilder();
            foreach (var deps in _orderedDependencyGraph)
            {
                var item = _allImportItems.FirstOrDefault(i => i.Key.Item1 == deps.Key.Item1 && i.Key.Item2 == deps.Key.Item2);
                stringBuilder.AppendLine($"{deps.Key.Item1}:{deps.Key.Item2} ({item.RootKeyedName})");
                foreach (var dependency in deps.Value)
                {
                    var depItem = _allImportItems.FirstOrDefault(i => i.Key.Item1 == dependency.Key.Item1 && i.Key.Item2 == dependency.Key.Item2);
                    var strength = dependency.Strength == ReferenceStrength.Mandatory ? "!" : " ";
                    stringBuilder.AppendLine($"\t\t|{strength} {dependency.Key.Item1}:{dependency.Key.Item2} ({depItem.RootKeyedName})");
                }
                stringBuilder.AppendLine();
            }
            logWriter.WriteLine("=====GRAPH=====");
            logWriter.WriteLine(stringBuilder.ToString());
        }

        /// <summary>
        /// Writes the final order as one type:id line per item, with its root keyed name, including
        /// the appended where-clause items.
        /// </summary>
        private static void PrintOrderToLog(IList<ImportItem> orderedItems, TextWriter logWriter)
        {
            var stringBuilder = new StringBuilder();
            foreach (var item in orderedItems)
            {
                stringBuilder.AppendLine($"{item.Key.Item1}:{item.Key.Item2} ({item.RootKeyedName})");
            }
            logWriter.WriteLine("=====ORDER=====");
            logWriter.WriteLine(stringBuilder.ToString());
        }
    }
}
