/*
 * Prepares an AML item document for import and, unless batch mode is on, sends it to the server.
 * Import first checks that every Item has a type and that add or edit items carry an id or a where
 * clause. In merge mode it then queries the ids of add items per type, unlocks those that already
 * exist and are locked, and turns their add into edit. For a versionable root,
 * ProcessVersionableItem rewrites each relationship to add or edit. For a Property marked with
 * context_action lpimport, a direct SQL update of language-suffixed columns can replace the AML
 * call. The server lookups treat a CItemException with faultcode 0 as "nothing found" and return
 * what they hold.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.XPath;
using Aras.IOM;

namespace Aras.Tools.SolutionUpgrade
{
    /// <summary>
    /// Class provides import items functionality.
    /// </summary>
    internal class CImportItems
    {
        /// <summary>
        /// Supplies all server access used here: versionability checks, AML and SQL application,
        /// unlocking, relationship existence checks and the connection used to build items.
        /// </summary>
        private readonly ICItemHelper _reqHelper;
        /// <summary>
        /// Computed once in the constructor from the server version. It only gates the
        /// localized-property SQL path in Import.
        /// </summary>
        private readonly bool _needToHandleNullPropertyValues;

        internal CImportItems(ICItemHelper requestHelper)
        {
            _needToHandleNullPropertyValues = Extensions.ArasVersionExtensions.NeedToHandleNullPropertyValues(requestHelper.InnovatorVersion);
            _reqHelper = requestHelper;
        }

        /// <summary>
        /// Changes itemInXml in place: merge conversion, relationship actions and attribute removal
        /// all edit the caller's document. With amlBatchMode set, nothing is applied here and only
        /// those in-place changes remain.
        /// </summary>
        internal void Import(XmlDocument itemInXml, bool mergeMode, bool amlBatchMode)
        {
            XmlElement rootElem = itemInXml.DocumentElement;
            // curItemId and itemType are declared outside the try so the catch blocks can put them
            // in the error message. They stay empty if the failure comes before they are assigned.
            string curItemId = string.Empty;
            string itemType = string.Empty;
            try
            {
                // The path covers the whole document, nested items included. One untyped Item
                // aborts the import before any server call.
                if (itemInXml.SelectNodes("//Item[not(@type)]").Count > 0)
                {
                    // If not set 'type' attribute with item then convert will be send aml exception "The argument specified is empty"
                    throw new CItemException(-1, ResourceManager.ResourceManagerInstance.GetMessage("ItemsMustHaveTypeSet"),
                        ResourceManager.ResourceManagerInstance.GetMessage("ErrorEmptyType"), null);
                }
                itemType = rootElem.GetAttribute("type");
                //Checks the item versionable or not
                bool isItemVersionable = _reqHelper.IsVersionable(itemType);

                string itemId = rootElem.GetAttribute("id");
                // When the root has no id, its where attribute stands in as the identifier. That
                // value is used in error messages and as the where clause of the Property lookup.
                curItemId = string.IsNullOrEmpty(itemId) ? rootElem.GetAttribute("where") : itemId;
                // For a versionable root, add or edit items whose source_id text equals the root
                // id are exempt from the check. Example: with root id "A1", a relationship holding
                // <source_id>A1</source_id> and no id or where passes, and ProcessVersionableItem
                // handles it later.
                if ((isItemVersionable)
                        ? itemInXml.SelectNodes("//Item[(@action='add' or @action='edit') and not(@id) and not(@where) and not(source_id/text()='" + itemId + "')]").Count > 0
                        : itemInXml.SelectNodes("//Item[(@action='add' or @action='edit') and not(@id) and not(@where)]").Count > 0)
                {
                    throw new CItemException(-1, ResourceManager.ResourceManagerInstance.GetMessage("ItemsMustHaveIdOrWhereSet"),
                        ResourceManager.ResourceManagerInstance.GetMessage("ErrorEmptyIdOrWhere"), null);
                }
                if (mergeMode)
                {
                    //add actions of already existing items convert to edit
                    XmlNodeList addNodes = itemInXml.SelectNodes(".//Item[@action='add']");
                    // Groups the ids of add nodes by item type, so each type needs a single get
                    // request with an idlist.
                    Dictionary<string, List<string>> addItems = new Dictionary<string, List<string>>(addNodes.Count);
                    List<string> idList = null;
                    foreach (XmlElement node in addNodes)
                    {
                        string nodeItemType = node.GetAttribute("type");
                        if (_reqHelper.IsVersionable(nodeItemType))
                        {
                            // Runs before the id is read, so any id change it makes to the node is
                            // the one that gets grouped and queried.
                            _reqHelper.SetItemIdToLastGeneration(node);
                        }
                        string id = node.GetAttribute("id");
                        // Add nodes without an id are not looked up and stay add.
                        if (!string.IsNullOrEmpty(id))
                        {
                            if (!addItems.TryGetValue(nodeItemType, out idList))
                            {
                                idList = new List<string>(10);
                                addItems.Add(nodeItemType, idList);
                            }
                            idList.Add(id);
                        }
                    }
                    foreach (var item in addItems)
                    {
                        string type = item.Key;
                        idList = item.Value;
                        // Null when the get for this type ended in faultcode 0. In that case every
                        // add node of the type keeps its add action.
                        XmlNode res = GetItem(type, idList);
                        if (res != null)
                        {
                            foreach (string id in idList)
                            {
                                //find required element by id
                                XmlNode curNode = res.SelectSingleNode("*[local-name()='Envelope' and (namespace-uri()='http://schemas.xmlsoap.org/soap/envelope/' or namespace-uri()='')]/*[local-name()='Body' and (namespace-uri()='http://schemas.xmlsoap.org/soap/envelope/' or namespace-uri()='')]/*[local-name()='Result' and (namespace-uri()='http://schemas.xmlsoap.org/soap/envelope/' or namespace-uri()='')]/Item[@id='" + id + "']");
                                // The lookup above matches the Envelope/Body/Result wrapper
                                // whether or not it carries the SOAP envelope namespace. A hit
                                // means an item with this id already exists on the server.
                                if (curNode != null)
                                {
                                    XmlNode curNodeId = curNode.SelectSingleNode("locked_by_id");
                                    if (curNodeId != null && !String.IsNullOrEmpty(curNodeId.InnerText))
                                    {
                                        // An existing item with a non-empty locked_by_id is
                                        // unlocked before its add is turned into an edit.
                                        _reqHelper.Unlock(id, type);
                                    }                                        
                                    // Scans every add node in the document, not only those of this
                                    // type. Every node sharing this id is therefore considered.
                                    foreach (XmlElement node in addNodes)
                                    {
                                        //existing 'add' nodes convert to 'edit'
                                        if (node.GetAttribute("id") == id)
                                        {                                         
                                            //for poltyped set associations it's impossible set system property and item will be updated as normal
                                            if (!RemoveSystemPropertyForPolyType(node))
                                            {
                                                // Skipped when RemoveSystemPropertyForPolyType has
                                                // already detached the node from its parent; any
                                                // other matching node becomes an edit.
                                                node.SetAttribute("action", "edit");
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                // Relationships of versionable item are checked whether edit action should be executed instead of add
                if (isItemVersionable)
                {
                    // Runs after the merge conversion, so the actions it sets on the root's
                    // relationships replace any set above.
                    ProcessVersionableItem(rootElem);
                }
                // Localizable property is special case, it can't be imported directly and should be imported during special subsequent request
                if (_needToHandleNullPropertyValues &&
                    string.Equals(itemType, "Property", StringComparison.Ordinal) &&
                    string.Equals(rootElem.GetAttribute("context_action"), "lpimport", StringComparison.Ordinal))
                {                    
                    // The attribute is removed before the lookup. If the SQL path is not taken,
                    // the document is applied without it.
                    rootElem.RemoveAttribute("context_action");
                    string[] requiredPropNames = new[] { "id", "keyed_name" };
                    // curItemId, the root id or its where value, is passed as the where clause of
                    // the Property get.
                    Item p = GetPropertyItemWithRequiredProps(curItemId, requiredPropNames);
                    string keyedName = p.getProperty("keyed_name");
                    // Only a Property whose keyed_name is source_id or related_id takes the SQL
                    // path. Every other Property falls through to the normal AML apply.
                    if (string.Equals("source_id", keyedName, StringComparison.Ordinal) || string.Equals("related_id", keyedName, StringComparison.Ordinal))
                    {
                        // Only the children of the root item are scanned for localized values.
                        SetLocalizedValueViaApplySqlRequest(rootElem.ChildNodes, p.getID());
                        // Returns without calling applyAML, whatever amlBatchMode is.
                        return;
                    }
                }
                if (!amlBatchMode) //if amlBatchMode = true it shouldn't be processed because will be executed in batch
                {
                    _reqHelper.applyAML(itemInXml.OuterXml);
                }
            }
            catch (NullReferenceException eNullRef)
            {
                // Each of the three caught types is wrapped with faultcode -1, its stack trace as
                // faultstring and a message naming the item id and type. Other exceptions,
                // including CItemException from server calls, pass through unchanged.
                throw new CItemException(-1, eNullRef.StackTrace,
                    ResourceManager.ResourceManagerInstance.GetMessage("MessageCannotMergeItemIdType", eNullRef.Message, curItemId, itemType), eNullRef);
            }
            catch (XmlException eXml)
            {
                throw new CItemException(-1, eXml.StackTrace,
                    ResourceManager.ResourceManagerInstance.GetMessage("MessageCannotMergeItemIdType", eXml.Message, curItemId, itemType), eXml);
            }
            catch (XPathException eXPath)
            {
                throw new CItemException(-1, eXPath.StackTrace,
                    ResourceManager.ResourceManagerInstance.GetMessage("MessageCannotMergeItemIdType", eXPath.Message, curItemId, itemType), eXPath);
            }
        }

        /// <summary>
        /// Builds a single UPDATE of the PROPERTY row, with one column per localized element: the
        /// element's local name plus the language suffix. Example: &lt;label
        /// xml:lang="de"&gt;Teil&lt;/label&gt; with suffix "_de" gives [label_de] = N'Teil'. Single
        /// quotes in values are doubled. A code missing from the language map throws
        /// KeyNotFoundException.
        /// </summary>
        private void SetLocalizedValueViaApplySqlRequest(XmlNodeList localizableElements, string targetPropertyId)
        {
            List<string> updateValues = new List<string>();
            Dictionary<string, string> languages = GetLanguagesWithSuffixes();
            // Target relationship xml node contains localized properties in the form "<label xmlns:xml=\"http://www.w3.org/XML/1998/namespace\" xml:lang=\"xx\">TextValue</label>"
            foreach (XmlElement localizableElement in localizableElements)
            {
                // GetAttribute with the prefixed name matches the xml:lang attribute. Elements
                // that lack it are skipped.
                string lang = localizableElement.GetAttribute("xml:lang");
                if (!string.IsNullOrEmpty(lang))
                {
                    string propName = localizableElement.LocalName;
                    string propValue = localizableElement.InnerText;
                    updateValues.Add($"[{propName}{languages[lang]}] = N'{propValue.Replace("'", "''")}'");
                }
            }
            // No SQL is sent when no child element carried xml:lang.
            if (updateValues.Any())
            {
                string applySqlRequest =
                $@"
				UPDATE innovator.PROPERTY
				SET {string.Join(",", updateValues)}
				WHERE id='{targetPropertyId?.Replace("'", "''")}'";
                _reqHelper.applySQL(applySqlRequest);
            }            
        }

        /// <summary>
        /// Asks for each required property with is_not_null() in the select. Example:
        /// {"id","keyed_name"} gives "id[is_not_null()], keyed_name[is_not_null()]". When the
        /// error's code parses to 0, the exception is swallowed and the error item itself is
        /// returned.
        /// </summary>
        private Item GetPropertyItemWithRequiredProps(string whereClause, string[] requiredProperties)
        {
            Item propItem = _reqHelper.Inn.newItem("Property", "get");
            propItem.setAttribute("select", string.Join(", ", requiredProperties.Select(propName => $"{propName}[is_not_null()]")));
            propItem.setAttribute("where", whereClause);
            try
            {
                propItem = propItem.apply();
                if (propItem.isError())
                {
                    throw new CItemException(propItem);
                }
            }
            catch (CItemException e)
            {
                if (e.faultcode != 0)
                {
                    throw;
                }
            }
            return propItem;
        }

        /// <summary>
        /// Maps each language code to its column suffix. A faultcode-0 error is swallowed in the
        /// same way as in GetPropertyItemWithRequiredProps. A repeated code would make Add throw.
        /// </summary>
        private Dictionary<string, string> GetLanguagesWithSuffixes()
        {
            Item languagesItm = _reqHelper.Inn.newItem("Language", "get");
            languagesItm.setAttribute("select", "code, suffix");
            try
            {
                languagesItm = languagesItm.apply();
                if (languagesItm.isError())
                {
                    throw new CItemException(languagesItm);
                }
            }
            catch (CItemException e)
            {
                if (e.faultcode != 0)
                {
                    throw;
                }
            }
            Dictionary<string, string> dictionary = new Dictionary<string, string>();
            for (int idCount = 0; idCount < languagesItm.getItemCount(); idCount++)
            {
                Item curItem = languagesItm.getItemByIndex(idCount);
                dictionary.Add(curItem.getProperty("code"), curItem.getProperty("suffix"));
            }
            return dictionary;
        }

        /// <summary>
        /// Sets add or edit action for relationships of a versionable item.
        /// </summary>
        /// <param name="xmlItemNode">Xml item node</param>
        internal void ProcessVersionableItem(XmlElement xmlItemNode)
        {
            // Only direct Relationships/Item children of the given node are visited. Those without
            // a source_id element are left untouched.
            foreach (XmlElement curItemMapNode in xmlItemNode.SelectNodes("Relationships/Item"))
            {
                XmlNode sourceNode = curItemMapNode.SelectSingleNode("source_id");
                if (sourceNode != null)
                {
                    XmlNode relatedNode = curItemMapNode.SelectSingleNode("related_id");
                    string itTyp = curItemMapNode.GetAttribute("type");
                    string sourceId = sourceNode.InnerText;
                    string relatedId;
                    // mp_MacCondition rows are matched by source_id and ref_id rather than
                    // related_id. A get selecting only id serves as the existence probe.
                    if (itTyp == "mp_MacCondition")
                    {
                        // A missing ref_id element raises NullReferenceException here, which
                        // Import reports as a CItemException.
                        string refId = curItemMapNode.SelectSingleNode("ref_id").InnerText;
                        string amlGetMacs = "<Item type='" + itTyp + "' action='get' select='id'><source_id>" + sourceId + "</source_id><ref_id>" + refId + "</ref_id></Item>";
                        XmlDocument res = null;
                        try
                        {
                            res = _reqHelper.applyAML(amlGetMacs);
                        }
                        catch (CItemException e)
                        {
                            //faultcode=0 means that item not found.
                            //All other exceptions will be thrown.
                            if (e.faultcode != 0)
                            {
                                throw;
                            }
                        }
                        // res stays null only when the get raised a CItemException with faultcode
                        // 0.
                        if (res == null)
                        {
                            //relationship not exist, need 'add'.
                            curItemMapNode.SetAttribute("action", "add");
                            continue;
                        }
                        //relationship exist, need to 'edit' existed one found by source_id and ref_id
                        curItemMapNode.SetAttribute("where", "source_id='" + sourceId + "' and ref_id='" + refId + "'");
                        curItemMapNode.SetAttribute("action", "edit");
                    }
                    else if (relatedNode != null)
                    {
                        // related_id holds either a plain id as text or a nested Item element.
                        XmlNode relatedItemNode = relatedNode.SelectSingleNode("./Item");
                        if (relatedItemNode == null)
                        {
                            relatedId = relatedNode.InnerText;
                        }
                        else
                        {
                            // When the nested Item has no id and its action is get, the
                            // relationship is skipped unchanged. With any other action, relatedId
                            // is null or empty and the existence check runs with it.
                            relatedId = curItemMapNode.SelectSingleNode("related_id/Item/@id")?.Value;
                            if (string.IsNullOrEmpty(relatedId))
                            {
                                string attrValue = relatedItemNode.Attributes["action"]?.Value;
                                if (attrValue == "get")
                                {
                                    continue;
                                }
                            }
                        }
                        // The id is dropped in both outcomes. On edit the row is then located only
                        // by the where clause set below; on add it carries neither.
                        curItemMapNode.RemoveAttribute("id");
                        // ExistRelItemInCurVer decides the outcome: when no match is found, the
                        // relationship becomes an add.
                        if (!_reqHelper.ExistRelItemInCurVer(itTyp, sourceId, relatedId))
                        {
                            curItemMapNode.SetAttribute("action", "add");
                            continue;
                        }
                        // Example: source 'S1' and related 'R9' give the where clause
                        // source_id='S1' and related_id='R9'.
                        curItemMapNode.SetAttribute("where", "source_id='" + sourceId + "' and related_id='" + relatedId + "'");
                        curItemMapNode.SetAttribute("action", "edit");
                    }
                }
            }
        }

        /// <summary>
        /// Sends one get for all ids of a type, selecting id and locked_by_id. Example: ids
        /// ["A","B"] give idlist='A,B'. Returns null when the server reports faultcode 0.
        /// </summary>
        private XmlDocument GetItem(string type, List<string> idlist)
        {
            XmlDocument result = null;
            string aml = "<Item type='" + type + "' action='get' idlist='" + string.Join(",", idlist.ToArray()) + "' select='id, locked_by_id' />";
            try
            {
                result = _reqHelper.applyAML(aml);
            }
            catch (CItemException e)
            {
                if (e.faultcode != 0)
                {
                    throw;
                }
            }
            return result;
        }

        /// <summary>
        /// Returns true only when the node has a name child, its source_id keyed_name attribute is
        /// "Change Controlled Relationship" and the name is related_id, sort_order or source_id. In
        /// that case the node is removed from its parent. In every other case it returns false and
        /// leaves the node unchanged.
        /// </summary>
        private static bool RemoveSystemPropertyForPolyType(XmlNode property)
        {
            if (property.SelectSingleNode("name")?.InnerText != null)
            {
                //poltyped set associations contains sublcass only properties like this related_id. related_id throws server expection and set of associations fails                
                //here are reassociation contains system properties like related_id, sort_order, source_id
                string keyedName = property.SelectSingleNode("source_id/@keyed_name")?.InnerText;
                string[] propertyNames = new string[0];
                if (keyedName == "Change Controlled Relationship")
                {
                    propertyNames = new[]
                    {
                        "related_id",
                        "sort_order",
                        "source_id"
                    };
                }
                else
                {
                    return false;
                }
                if (propertyNames.Contains(property.SelectSingleNode("name")?.InnerText))
                {
                    // Once detached, the node is no longer part of the document that Import sends.
                    property.ParentNode.RemoveChild(property);
                    return true;
                }
            }
            return false;
        }
    }
}
