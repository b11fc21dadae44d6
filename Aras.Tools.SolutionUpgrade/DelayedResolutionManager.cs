/*
 * Collects AML fragments that cannot be applied yet because they point at items not yet present,
 * and applies them later. ProcessForDelayedResolution takes the unresolved references of an
 * import. For each one it cuts the problem part out of the import document, or overwrites its
 * value, and caches an edit AML that restores it; fragments with identical text are kept once.
 * During the import, TryToResolveSingleItemDependency applies cached fragments as soon as the item
 * they belong to is added, and ExecuteDelayedResolution applies whatever remains at the end. The
 * cached list is the shared state, and Clear empties it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security;
using System.Xml;

namespace Aras.Tools.SolutionUpgrade
{
  public class DelayedResolutionManager
  {
    /// <summary>
    /// Cached fragments in insertion order; ExecuteDelayedResolution applies them in this order.
    /// </summary>
    private readonly List<DelayedAml> _delayedAmls = new List<DelayedAml>();
    /// <summary>
    /// Optional pending work items. When a related item is itself queued with action add,
    /// ProcessRelatedItem leaves its reference in place instead of delaying it; null turns that
    /// check off.
    /// </summary>
    private readonly IList<ImportWorkItem> _importWorkItemsList;

    internal DelayedResolutionManager(IList<ImportWorkItem> importWorkItems = null)
    {
      _importWorkItemsList = importWorkItems;
    }

    internal IList<DelayedAml> GetDelayedAmls()
    {
      // Returns a snapshot copy, so callers cannot change the cache through the returned list.
      return _delayedAmls.ToList();
    }

    internal void AddDelayedAmls(IList<DelayedAml> amlList)
    {
      foreach (var item in amlList)
      {
        // Each entry is rebuilt with the same AML and parent info and goes through the duplicate
        // check, so re-adding fragments already held changes nothing.
        AddDelayedAmlItem(new DelayedAml(item.Aml, item.ParentInfo));
      }
    }

    private void AddDelayedAmlItem(DelayedAml delayedAmlItem)
    {
      // Duplicates are found by exact ordinal AML text only. The first entry wins, and a later one
      // with equal text but different parent info is dropped.
      if (_delayedAmls.Any(item => delayedAmlItem.Aml.Equals(item.Aml, StringComparison.Ordinal)))
      {
        return;
      }

      _delayedAmls.Add(delayedAmlItem);
    }

    internal void Clear()
    {
      _delayedAmls.Clear();
    }

    /// <summary>
    /// ProcessUnresolvedNode writes this into a data_source or foreign property node once its real
    /// content has been cached.
    /// </summary>
    internal const string FakedDataSource = "00000000000000000000000000000000";
    /// <summary>
    /// Marker attribute that ExecuteDelayedResolution looks for before applying a fragment;
    /// ReplaceRelatedIdOnLatestId then swaps the related id for the current generation's id.
    /// </summary>
    internal const string FindLatestGenAttr = "__find_latest_generation_";

    /// <summary>
    /// Runs right after an item document has been imported and applies the cached fragments whose
    /// parent that document adds. Every Item with action add anywhere in it is collected as a
    /// (type, id) pair. A fragment matches when the type is equal ordinally and the id is equal
    /// ignoring case: parent (ItemType, ABC1) matches an added Item type='ItemType' id='abc1'. A
    /// fragment that applies is removed from the cache; one that throws CItemException is logged
    /// and kept for ExecuteDelayedResolution.
    /// </summary>
    internal void TryToResolveSingleItemDependency(XmlDocument item, ICItemHelper reqHelper, StreamWriter logWriter)
    {
      var addItemInfo = new List<(string type, string id)>();
      var addItems = item.SelectNodes("//Item[@action='add']");
      foreach (XmlNode addItem in addItems)
      {
        var id = addItem.Attributes["id"]?.InnerText;
        var type = addItem.Attributes["type"]?.InnerText;
        // Items without both attributes, such as ones located by a where clause, cannot match a
        // parent and are skipped.
        if (!string.IsNullOrEmpty(id) && !string.IsNullOrEmpty(type))
        {
          addItemInfo.Add((type, id));
        }
      }

      var itemsToRemove = new List<DelayedAml>();
      for (int i = 0; i < _delayedAmls.Count; i++)
      {
        DelayedAml delayedItem = _delayedAmls[i];
        foreach (var (type, id) in addItemInfo)
        {
          if (type.Equals(delayedItem.ParentInfo.Type, StringComparison.Ordinal) && id.Equals(delayedItem.ParentInfo.Id, StringComparison.OrdinalIgnoreCase))
          {
            try
            {
              reqHelper.applyAML(delayedItem.Aml);
              itemsToRemove.Add(delayedItem);
              logWriter.WriteLine(ResourceManager.ResourceManagerInstance.GetMessage("DELAYEDRESOLUTIONAapplyingAMLInplace", type, id, delayedItem.Aml));
              // One match per fragment is enough; the break keeps a fragment from being applied
              // twice when the document adds its parent more than once.
              break;
            }
            catch (CItemException)
            {
              logWriter.WriteLine(ResourceManager.ResourceManagerInstance.GetMessage("WARNINGTheFollowingPortionOfTheAMLContainsUnresolvedReferenceThatWillBeTriedToResolveAtTheEndOfThePackageImport", delayedItem.Aml));
              break;
            }
          }
        }
      }
      // Removal waits until the loop ends because the loop indexes into this same list.
      _delayedAmls.RemoveAll(delayedItem => itemsToRemove.Contains(delayedItem));
    }

    /// <summary>
    /// Logs each reference, then dispatches on its fault code. A missing related item moves its
    /// whole relationship out; a missing data source or foreign property moves only that property
    /// value; an unresolved relationship item is cut from its source. Any other code is only
    /// logged. The nodes are edited in their own document, so that document must be imported after
    /// this call for the unresolved parts to be left out.
    /// </summary>
    internal void ProcessForDelayedResolution(System.Collections.ICollection unresolvedReferences, StreamWriter logWriter)
    {
      foreach (UnresolvedReference current in unresolvedReferences)
      {
        logWriter.WriteLine(ResourceManager.ResourceManagerInstance.GetMessage("WARNINGTheFollowingPortionOfTheAMLContainsUnresolvedReferenceThatWillBeTriedToResolveAtTheEndOfThePackageImport", current.m_problem_node.OuterXml));
        if (current.m_faultcode == (int)eUnresolvedError.UE_RELATED_ITEM)
        {
          //(related_id) - should add all its related tree
          ProcessRelatedItem(current.m_problem_node, logWriter);
        }
        else if (current.m_faultcode == (int)eUnresolvedError.UE_DATA_SOURCE || current.m_faultcode == (int)eUnresolvedError.UE_FOREIGN_PROP)
        {
          //(foreign_property and source_id)
          //In these cases the starting point should be the node (node) and should add its ancestors (relationships of node and node).
          ProcessUnresolvedNode((XmlElement)current.m_problem_node);
        }
        else if (current.m_faultcode == (int)eUnresolvedError.UE_RELATED_RELITEM)
        {
          //(Unresolved ForeignProperty\Item)
          //In these cases the starting point is the complete relationship tree that contains node.
          ProcessRelatedRelationshipItem(current.m_problem_node);
        }
      }
    }

    /// <summary>
    /// Applies every remaining cached fragment in order through reqHelper. An exception from
    /// applyAML ends the loop, and the cache stays as it is because nothing is removed here.
    /// </summary>
    internal void ExecuteDelayedResolution(ICItemHelper reqHelper, StreamWriter logWriter)
    {
      foreach (var delayedItem in _delayedAmls)
      {
        string aml;
        // The marker test is a case-insensitive text search. When the rewrite finds nothing to
        // change it returns null, and the fragment is applied as cached.
        if (delayedItem.Aml.IndexOf(FindLatestGenAttr, StringComparison.OrdinalIgnoreCase) != -1)
        {
          aml = ReplaceRelatedIdOnLatestId(reqHelper, delayedItem.Aml) ?? delayedItem.Aml;
        }
        else
        {
          aml = delayedItem.Aml;
        }

        logWriter.WriteLine(ResourceManager.ResourceManagerInstance.GetMessage("DELAYEDRESOLUTIONAapplyingAML", aml));
        reqHelper.applyAML(aml);
      }
    }

    /// <summary>
    /// Considers only the first related_id under /AML/Item/Relationships/Item, and only when it
    /// carries the marker attribute under that exact name; otherwise it returns null. The marker is
    /// removed, the related id is replaced with what GetCurrentIdOfVersion returns for the old id
    /// and the related_id's type attribute, and the document is serialized back. A related_id
    /// without a type attribute throws.
    /// </summary>
    internal static string ReplaceRelatedIdOnLatestId(ICItemHelper reqHelper, string aml)
    {
      var doc = CItemHelper.CreateNewXmlDocument();
      doc.LoadXml(aml);

      var relatedIdNode = doc.SelectSingleNode("/AML/Item/Relationships/Item/related_id");
      if (relatedIdNode == null || relatedIdNode.Attributes[FindLatestGenAttr] == null)
      {
        return null;
      }

      relatedIdNode.Attributes.RemoveNamedItem(FindLatestGenAttr);
      var relatedId = relatedIdNode.InnerText;
      var type = relatedIdNode.Attributes["type"].Value;
      relatedIdNode.InnerText = reqHelper.GetCurrentIdOfVersion(relatedId, type);

      return doc.OuterXml;
    }

    /// <summary>
    /// Cuts a relationship out of its source item and caches it inside an edit of that source. node
    /// is the relationship Item, its parent is the Relationships element, and the grandparent is
    /// the source Item. A source located by a where attribute and without an id is addressed by
    /// that where clause, otherwise by its id. The where value is escaped because it is pasted into
    /// a quoted attribute of hand-built XML.
    /// </summary>
    private void ProcessRelatedRelationshipItem(XmlNode node)
    {
      try
      {
        var relItem = (XmlElement)node.ParentNode;
        var sourceitem = (XmlElement)relItem.ParentNode;

        //build an item that contains all the relationships in delayed resolution
        string delayedAMLItem = "<Item type='" + sourceitem.GetAttribute("type") + "'";
        //if this is an aliasItem element.
        if (!sourceitem.HasAttribute("id") && sourceitem.HasAttribute("where"))
          delayedAMLItem += " where='" + SecurityElement.Escape(sourceitem.GetAttribute("where")) + "'";
        //if this is a normal item element
        else
          delayedAMLItem += " id='" + sourceitem.GetAttribute("id") + "'";
        delayedAMLItem += " action='edit' doGetItem='0' version='0'><Relationships>";
        delayedAMLItem += node.OuterXml;
        delayedAMLItem += "</Relationships></Item>";

        //cache the delayedAML
        AddDelayedAmlItem(new DelayedAml(delayedAMLItem));

        // The relationship is removed only after its XML was copied into the fragment, so the
        // cached copy is complete.
        relItem.RemoveChild(node);
      }
      catch (Exception ex)
      {
        // Failures such as a missing parent, a non-element parent breaking the casts, or a missing
        // attribute are rethrown with the node's XML in the message.
        throw new Exception(ResourceManager.ResourceManagerInstance.GetMessage("WrongFormatOfTheAMLThatContainsTag", new string[] { node.OuterXml }), ex);
      }
    }

    /// <summary>
    /// Handles a related_id that points at a missing item. node is the related_id, its parent is
    /// the relationship Item, and the element two levels above that is the source Item. If the
    /// related id is queued as an add work item (id compared exactly, action ignoring case), the
    /// reference is only logged and left in place. Otherwise the whole relationship is cached as an
    /// add inside an edit of the source and is removed from the document.
    /// </summary>
    private void ProcessRelatedItem(XmlNode node, StreamWriter logWriter)
    {
      try
      {
        var relItem = (XmlElement)node.ParentNode;
        var sourceitem = (XmlElement)relItem.ParentNode.ParentNode;

        var relatedItemNode = node;
        var relatedItemType = relatedItemNode.Attributes.GetNamedItem("type").Value;
        var relatedItemId = relatedItemNode.InnerText;

        if (_importWorkItemsList?.Any(workItem => workItem.Id == relatedItemId && workItem.Action.Equals("add", StringComparison.OrdinalIgnoreCase)) == true)
        {
          logWriter.WriteLine(ResourceManager.ResourceManagerInstance.GetMessage("DELAYEDRESOLUTIONInplace", relatedItemType, relatedItemId));
          return;
        }

        //build an item that contains all the relationships in delayed resolution
        string delayedAMLItem = "<Item type='" + sourceitem.Attributes["type"].Value + "'";
        //if this is an aliasItem element.
        if (sourceitem.Attributes["id"] == null && sourceitem.Attributes["where"] != null)
          delayedAMLItem += " where='" + SecurityElement.Escape(sourceitem.Attributes["where"]?.Value) + "'";
        //if this is a normal item element
        else
          delayedAMLItem += " id='" + sourceitem.Attributes["id"].Value + "'";
        delayedAMLItem += " action='edit' doGetItem='0' version='0'><Relationships>";
        // Set before serializing so the cached copy adds the relationship whatever action it had.
        // This also changes the live element, which is removed right after.
        relItem.SetAttribute("action", "add");
        delayedAMLItem += relItem.OuterXml;
        delayedAMLItem += "</Relationships></Item>";

        //cache the delayedAML
        AddDelayedAmlItem(new DelayedAml(delayedAMLItem));

        // Removal comes after serializing so the cached copy stays whole.
        relItem.ParentNode.RemoveChild(relItem);
      }
      catch (Exception ex)
      {
        throw new Exception(ResourceManager.ResourceManagerInstance.GetMessage("WrongFormatOfTheAMLThatContainsTag", new string[] { node.OuterXml }), ex);
      }
    }
    /// <summary>
    /// Moves an unresolved data_source or foreign property value out of a Property item.
    /// foreignPropNd is the property element, its parent is the Property Item, and the element two
    /// levels up is the owning item. The owning item's type and id become the parent info, so
    /// TryToResolveSingleItemDependency can apply the fragment once that item is added. The
    /// Property is addressed by its id, or by its escaped where attribute when it has no id.
    /// </summary>
    private void ProcessUnresolvedNode(XmlElement foreignPropNd)
    {
      try
      {
        var relItem = (XmlElement)foreignPropNd.ParentNode;
        var sourceitem = (XmlElement)relItem.ParentNode.ParentNode;

        string nodeContent = foreignPropNd.OuterXml;
        // A Property without a data_type child throws here, and the error is reported as wrong
        // format.
        string dataType = relItem.SelectSingleNode("data_type").InnerText;
        // Only data_source nodes of list-like, sequence or item types without a nested Item are
        // rewritten; foreign properties and nested Items are cached as they are.
        if (foreignPropNd.LocalName == "data_source")
        {
          //if this is a list property
          if (dataType == "list" || dataType == "filter list" || dataType == "color list" || dataType == "sequence" || dataType == "item")
          {
            //Create an element and execute it.
            if (foreignPropNd.SelectSingleNode("Item") == null)
            {
              var keyedName = foreignPropNd.GetAttribute("keyed_name") ?? "";
              // A bare id is wrapped in a get by id, with the target type taken from data_type.
              // Anything containing list, such as filter list, gives List; sequence gives
              // Sequence; item gives ItemType. For data_type color list and text X the result is
              // <data_source type='List'><Item type='List' keyed_name=''
              // action='get'><id>X</id></Item></data_source> when keyed_name is absent.
              var itemType = dataType.Contains("list", StringComparison.Ordinal) ? "List" : dataType == "sequence" ? "Sequence" : "ItemType";
              nodeContent = string.Format(System.Globalization.CultureInfo.InvariantCulture,
                "<data_source type='{0}'><Item type='{0}' keyed_name='{1}' action='get'><id>{2}</id></Item></data_source>",
                itemType, keyedName, foreignPropNd.InnerText);
            }
          }
        }

        string id = relItem.GetAttribute("id");
        string whereClause = string.IsNullOrEmpty(id)
          ? "where=\"" + SecurityElement.Escape(relItem.GetAttribute("where")) + "\""
          : "id='" + id + "'";

        //build a property item
        string delayedAMLItem =
          "<Item type='" + sourceitem.GetAttribute("type") +
          "' id='" + sourceitem.GetAttribute("id") +
          "' action='edit' doGetItem='0'><Relationships><Item type='Property' " + whereClause + " action='edit'>" +
          nodeContent +
          "</Item></Relationships></Item>";
        // The parent info lets TryToResolveSingleItemDependency apply this fragment early.
        AddDelayedAmlItem(new DelayedAml(delayedAMLItem, new DelayedAml.Parent(sourceitem.GetAttribute("type"), sourceitem.GetAttribute("id"))));

        // The value is overwritten rather than the node removed, so the Property element and its
        // other fields stay in the import; the real value survives only in the cached fragment.
        foreignPropNd.InnerText = FakedDataSource;
      }
      catch (Exception ex)
      {
        throw new Exception(ResourceManager.ResourceManagerInstance.GetMessage("WrongFormatOfTheAMLThatContainsTag", new string[] { foreignPropNd.OuterXml }), ex);
      }
    }
  }
}
