/*
 * Wraps one AML item document queued for import. InitWorkItem reads the root Item's action, id and
 * type, and forces doGetItem to 0. It saves and then strips the temporary tempKeyName and
 * tempFullName attributes, builds a short label, and keeps a copy of the resulting XML for
 * RestoreOriginalXml. SetPackageEditor then attaches the package manager that the item belongs to.
 */
#nullable disable
using System;
using System.Collections.Generic;
using System.Xml;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;
using System.Diagnostics;


namespace Aras.Tools.SolutionUpgrade
{
  internal class ImportWorkItem
  {
    [DebuggerNonUserCode]
    public XmlDocument Item {get; private set;}
    [DebuggerNonUserCode]
    public XmlElement ItemNode { get; private set; }
    [DebuggerNonUserCode]
    public string Action { get; set; }
    [DebuggerNonUserCode]
    public string Id { get; set; }
    [DebuggerNonUserCode]
    public string WorkItemType {get; private set;}
    [DebuggerNonUserCode]
    public string OriginalKeyedName {get; private set;}
    [DebuggerNonUserCode]
    public string OriginalFullFileName { get; private set; }
    [DebuggerNonUserCode]
    public string KeyIdType { get; private set; }
    [DebuggerNonUserCode]
    public bool ThoroughCheck {get; private set;}
    [DebuggerNonUserCode]
    public string OriginalOuterXml {get; set;}
    [DebuggerNonUserCode]
    public PackageDefinitionManager PackageEditor {get; set;}

    public ImportWorkItem(XmlDocument item, SUImportContext importContext)
    {
      this.Item = item;
      InitWorkItem(importContext);
    }

    /// <summary>
    /// Reloads the copy taken at the end of InitWorkItem, so the temp attributes removed there stay
    /// absent. A tempPackageName that SetPackageEditor removed later comes back.
    /// </summary>
    internal void RestoreOriginalXml()
    {
      this.Item.LoadXml(this.OriginalOuterXml);
    }

    internal void InitWorkItem(SUImportContext importContext)
    {
      // The document's root must be an element named Item. Otherwise ItemNode is null and
      // SetAttribute throws NullReferenceException.
      this.ItemNode = this.Item.SelectSingleNode("Item") as XmlElement;
      this.ItemNode.SetAttribute("doGetItem", "0");
      this.Action = this.ItemNode.GetAttribute("action");
      this.Id = this.ItemNode.GetAttribute("id");
      this.WorkItemType = this.ItemNode.GetAttribute("type");

      //Save the "tempKeyName" attribute and then remove it from the item node since it is not
      //relevant to the resulting aml string that will be imported into the database.
      this.OriginalKeyedName = this.ItemNode.GetAttribute("tempKeyName");
      this.ItemNode.RemoveAttribute("tempKeyName");
      //Save the "tempFullName" attribute and then remove it from the item node since it is not
      //relevant to the resulting aml string that will be imported into the database.
      this.OriginalFullFileName = this.ItemNode.GetAttribute("tempFullName");
      this.ItemNode.RemoveAttribute("tempFullName");

      // Empty parts collapse to one space. For example, id "A1", no keyed name and type "Part"
      // give "  id : A1     type : Part  ".
      string keyedName = !string.IsNullOrEmpty(this.OriginalKeyedName) ? "  keyed_name : " + this.OriginalKeyedName + "  " : " ";
      string id = !string.IsNullOrEmpty(this.Id) ? "  id : " + this.Id + "  " : " ";
      string type = !string.IsNullOrEmpty(this.WorkItemType) ? "  type : " + this.WorkItemType + "  " : " ";
      this.KeyIdType = id + keyedName + type;
      // SUImportContext.bFast always returns false, so in practice this is true for every action
      // except "delete".
      this.ThoroughCheck = !importContext.bFast && !(this.Action == "delete");
      this.OriginalOuterXml = this.Item.OuterXml;
    }

    /// <summary>
    /// The attribute is removed only when it is present. A name missing from the dictionary leaves
    /// PackageEditor null, because TryGetValue sets the out value to its default.
    /// </summary>
    internal void SetPackageEditor(Dictionary<string, PackageDefinitionManager> packageDefinitions)
    {
      PackageDefinitionManager packageEditor;
      string packageName = this.ItemNode.GetAttribute("tempPackageName");
      if (!string.IsNullOrEmpty(packageName))
      {
        this.ItemNode.RemoveAttribute("tempPackageName");
        packageDefinitions.TryGetValue(packageName, out packageEditor);
      }
      else
      {
        packageEditor = null;
      }
      this.PackageEditor = packageEditor;
    }

    internal void SetPackageEditor(PackageDefinitionManager packEditor)
    {
      PackageEditor = packEditor;
    }
  }
}
