/*
 * Holds one item to import: its AML document, source file, root keyed name and (type, id) key,
 * plus dependency data gathered later. ItemsToAdd and ReferencedItems stay null until an
 * ExtendDependencyData overload first fills them. The collection overloads take a copy on first
 * use and append element by element afterwards, keeping duplicates. MergeWithImportItem folds
 * another item's AML into this one and keeps add actions ahead of the rest.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace Aras.Tools.SolutionUpgrade
{
  public class ImportItem
  {
    public ImportItem((string type, string id) key, XmlDocument aml, string filePath, string rootKeyedName)
    {
      this.Aml = aml;
      this.FilePath = filePath;
      this.RootKeyedName = rootKeyedName;
      this.Key = key;
    }

    public XmlDocument Aml { get; }

    public string FilePath { get; }

    public string RootKeyedName { get; }

    public (string type, string id) Key { get; }

    public IList<(string type, string id)> ItemsToAdd { get; private set; }

    public IList<ReferencedItem> ReferencedItems { get; private set; }

    /// <summary>
    /// Adds both kinds of data; each list is created if it is still null.
    /// </summary>
    public void ExtendDependencyData(IEnumerable<(string type, string id)> itemsToAdd, IEnumerable<ReferencedItem> referencedItems)
    {
      ExtendDependencyData(itemsToAdd);
      ExtendDependencyData(referencedItems);
    }

    public void ExtendDependencyData((string type, string id) itemToAdd)
    {
      if (this.ItemsToAdd == null)
      {
        this.ItemsToAdd = new List<(string type, string id)>();
      }

      ItemsToAdd.Add(itemToAdd);
    }

    /// <summary>
    /// On first use the list is a fresh copy of the input; later calls route each element through
    /// the single-item overload.
    /// </summary>
    public void ExtendDependencyData(IEnumerable<(string type, string id)> itemsToAdd)
    {
      if (this.ItemsToAdd == null)
      {
        this.ItemsToAdd = itemsToAdd.ToList();
      }
      else
      {
        itemsToAdd.ToList().ForEach(ExtendDependencyData);
      }
    }

    public void ExtendDependencyData(IEnumerable<ReferencedItem> referencedItems)
    {
      if (this.ReferencedItems == null)
      {
        this.ReferencedItems = referencedItems.ToList();
      }
      else
      {
        referencedItems.ToList().ForEach(ExtendDependencyData);
      }
    }

    public void ExtendDependencyData(ReferencedItem referencedItem)
    {
      if (this.ReferencedItems == null)
      {
        this.ReferencedItems = new List<ReferencedItem>();
      }

      ReferencedItems.Add(referencedItem);
    }

    /// <summary>
    /// Removes one matching entry per given item, compared by ReferencedItem equality; entries that
    /// are not present are ignored. The input is copied first, so passing ReferencedItems itself
    /// does not break the loop.
    /// </summary>
    public void RemoveReferencedItems(IEnumerable<ReferencedItem> referencedItems)
    {
      if (this.ReferencedItems == null)
      {
        return;
      }

      foreach (var referencedItem in referencedItems.ToList())
      {
        ReferencedItems.Remove(referencedItem);
      }
    }

    /// <summary>
    /// Each top-level Item from the other document is deep-imported. An add goes right after the
    /// last existing add, or before the first item when there is none; any other action goes at the
    /// end. The nodes are re-read on each pass, so merged adds keep their order: existing [add A,
    /// edit B] plus [add C, add D, edit E] becomes [A, C, D, B, E]. A top-level Item without an
    /// action attribute throws.
    /// </summary>
    public void MergeWithImportItem(ImportItem importItem)
    {
      if (importItem == null)
      {
        throw new ArgumentNullException(nameof(importItem));
      }

      foreach (XmlNode node in importItem.Aml.SelectNodes("AML/Item"))
      {
        string action = node.Attributes["action"].Value;
        var existingNodes = this.Aml.SelectNodes("AML/Item");
        var newNode = this.Aml.ImportNode(node, true);
        if (action == "add")
        {
          var lastAddNode = existingNodes.Cast<XmlNode>().LastOrDefault(n => n.Attributes["action"].Value == "add");
          if (lastAddNode != null)
          {
            this.Aml.DocumentElement.InsertAfter(newNode, lastAddNode);
            continue;
          }

          this.Aml.DocumentElement.InsertBefore(newNode, existingNodes[0]);
          continue;
        }

        var lastNode = existingNodes[existingNodes.Count - 1];
        Aml.DocumentElement.InsertAfter(newNode, lastNode);
      }
    }
  }
}
