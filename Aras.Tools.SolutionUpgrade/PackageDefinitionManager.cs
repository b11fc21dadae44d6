/*
 * Keeps one PackageDefinition item and its child records in step with the server through AML sent
 * by the item helper. The constructor runs InitSolution, which stores the definition's id; every
 * later request uses that id as source_id. AddElement2Group, AddDependsOn and
 * AddReferencedElements share a get-then-add pattern. A CItemException with fault code 0 from the
 * get means "not found" and leads to an add; any other fault code propagates.
 * FindReferencedElements reads the referenced elements recorded under one dependency into
 * ExportItem objects.
 */
#nullable disable
using System;
using System.Xml;
using System.Globalization;
using System.Collections;
using System.Security;

namespace Aras.Tools.SolutionUpgrade
{
  public class PackageDefinitionManager
  {
    private readonly ICItemHelper _itemHelper;
    private readonly string _strSolName;
    public string PackageName { get { return _strSolName; } }
    /// <summary>
    /// Set by InitSolution. If that fails the constructor throws, so an instance always holds the
    /// id read from the server.
    /// </summary>
    private string _packageDefinitionId = string.Empty;
    public PackageDefinitionManager(ICItemHelper itemHelper, string packageName, bool doCreate)
    {
      _itemHelper = itemHelper;
      _strSolName = packageName;
      InitSolution(doCreate);
    }
    /// <summary>
    /// Returns true when a new PackageElement was added. Returns false when the element already
    /// sits in this group with the same type.
    /// </summary>
    public bool AddElement2Group(string keyedName, string type, string packageGroupName, string id)
    {
      //Add the package group if not exists, then add the element to the package element node.
      string packageGroupId = _itemHelper.GetPackageGroupIdOrCreateIfNotExists(_packageDefinitionId, packageGroupName);
      try
      {
        // The lookup is by element_id only, so a hit from any package group or package is found
        // and then checked below.
        XmlDocument doc = _itemHelper.applyAML("<Item type='PackageElement' select='id, source_id, element_type' action='get'><element_id>" + id + "</element_id></Item>");
        // Matches Envelope/Body/Result in the SOAP namespace or in no namespace, and takes the
        // first returned Item.
        string source_id = doc.SelectSingleNode("*[local-name()='Envelope' and (namespace-uri()='http://schemas.xmlsoap.org/soap/envelope/' or namespace-uri()='')]/*[local-name()='Body' and (namespace-uri()='http://schemas.xmlsoap.org/soap/envelope/' or namespace-uri()='')]/*[local-name()='Result' and (namespace-uri()='http://schemas.xmlsoap.org/soap/envelope/' or namespace-uri()='')]/Item/source_id").InnerText;
        string element_type = doc.SelectSingleNode("*[local-name()='Envelope' and (namespace-uri()='http://schemas.xmlsoap.org/soap/envelope/' or namespace-uri()='')]/*[local-name()='Body' and (namespace-uri()='http://schemas.xmlsoap.org/soap/envelope/' or namespace-uri()='')]/*[local-name()='Result' and (namespace-uri()='http://schemas.xmlsoap.org/soap/envelope/' or namespace-uri()='')]/Item/element_type").InnerText;

        if (source_id != packageGroupId || element_type != type)
        {
          // the element is already in the package, but in a different group or of a different type
          var faultString = "Duplicate package element";
          var faultDetail = ResourceManager.ResourceManagerInstance.GetMessage(
            "ThePackageAlreadyContainsThePackageElementWithNameAndIdButOfDifferentTypeDBTypeGroupIdBeingImportedTypeGroupId",
            _strSolName, keyedName, id, element_type, source_id, type, packageGroupId);
          // The catch below sees fault code -2, which is not 0, so this exception reaches the
          // caller unchanged.
          throw new CItemException(-2, faultString, faultDetail, null);
        }
        else
        {
          // the element is already in the package
          return false;
        }
      }
      catch (Aras.Tools.SolutionUpgrade.CItemException citEx)
      {
        if (citEx.faultcode == 0) // Error message not found means we failed because the element doesn't exist, which is fine for us.
        {
          // The record is built from a template and filled through InnerText, so the values are
          // escaped when OuterXml is written.
          XmlDocument item = CItemHelper.CreateNewXmlDocument();
          item.LoadXml("<Item type='PackageElement' action='add' doGetItem='0'><source_id /><element_id /><element_type /><name /></Item>");
          XmlNode itemNode = item.SelectSingleNode("/Item[@type='PackageElement']");
          itemNode.SelectSingleNode("source_id").InnerText = packageGroupId;
          itemNode.SelectSingleNode("element_id").InnerText = id;
          itemNode.SelectSingleNode("element_type").InnerText = type;
          itemNode.SelectSingleNode("name").InnerText = keyedName;
          // doGetItem is 0, so the response is not inspected; failures surface as exceptions from
          // applyAML.
          _itemHelper.applyAML(item.OuterXml);
        }
        else
          throw;
      }
      return true;
    }
    /// <summary>
    /// package is the name of a dependency. levels='1' with configPath asks for the related
    /// PackageReferencedElement items in the same response, and all of them are collected.
    /// </summary>
    public ICollection FindReferencedElements(string package)
    {
      string referencedElementsQuery = string.Format(CultureInfo.InvariantCulture,
        "<Item type='PackageDependsOn' levels='1' configPath='.|PackageReferencedElement' select='id|element_id,element_type,element_description' action='get'>"
        + "<name>{0}</name>"
        + "<source_id>{1}</source_id>"
        + "</Item>", package, _packageDefinitionId);
      ArrayList referencedElements = new ArrayList();
      try
      {
        XmlDocument doc = _itemHelper.applyAML(referencedElementsQuery);
        XmlNodeList nodes = doc.SelectNodes("//Item[@type='PackageReferencedElement']");
        foreach (XmlNode node in nodes)
        {
          XmlNode idNode = node.SelectSingleNode("element_id");
          // A row without element_id or element_type throws code -1. The catch below then appends
          // the package name and rethrows it.
          if (idNode == null || idNode.InnerText.Trim().Length == 0)
            throw new CItemException(-1, "", ResourceManager.ResourceManagerInstance.GetMessage("ReferencedElementDoesnotHaveElementNameSet", "element_id"), null);

          XmlNode typeNode = node.SelectSingleNode("element_type");
          if (typeNode == null || typeNode.InnerText.Trim().Length == 0)
            throw new CItemException(-1, "", ResourceManager.ResourceManagerInstance.GetMessage("ReferencedElementDoesnotHaveElementNameSet", "element_type"), null);

          XmlNode descNode = node.SelectSingleNode("element_description");
          // A missing or blank element_description becomes an empty string.
          ExportItem item = new ExportItem(((descNode == null) || (descNode.InnerText.Trim().Length == 0)) ? "" : descNode.InnerText, idNode.InnerText, typeNode.InnerText);
          referencedElements.Add(item);
        }
      }
      catch (CItemException citEx)
      {
        // Fault code 0 means no dependency or no elements were found, so an empty list is
        // returned.
        if (citEx.faultcode != 0)
        {
          citEx.faultdetail += ResourceManager.ResourceManagerInstance.GetMessage("FailedToFindReferencedElementsForPackagePackageName", _strSolName);
          throw;
        }
      }
      catch (Exception ex)
      {
        // Any other exception is wrapped as code -1, with the stack trace as the fault string.
        throw new CItemException(-1, ex.StackTrace, ResourceManager.ResourceManagerInstance.GetMessage("ErrorMessageFailedToFindReferencedElementsForPackageName", ex.Message, _strSolName), ex);
      }
      return referencedElements;
    }
    /// <summary>
    /// Expects keys that are package names and values that are ICollections of ExportItem, as
    /// ManifestFile.GetDependsOnInfo returns. The PackageDependsOn record is created even when its
    /// element list is empty or null.
    /// </summary>
    public void AddDependencyInfo(Hashtable dependencies, IList warnings)
    {
      foreach (string dependency in dependencies.Keys)
      {
        string depId = AddDependsOn(dependency);
        ICollection referencedElements = (ICollection)dependencies[dependency];
        if (referencedElements != null && referencedElements.Count > 0)
          AddReferencedElements(depId, referencedElements, warnings);
      }
    }
    private void InitSolution(bool bCreate)
    {
      try
      {
        XmlDocument doc;
        try
        {
          doc = _itemHelper.applyAML(
              "<Item type='PackageDefinition' "
              + "select='id,name,generation' action='get'>"
              + "<name>" + _strSolName + "</name>"
              + "<is_current>1</is_current>"
              + "</Item>");
        }
        catch (CItemException citEx)
        {
          // Uses non-short-circuit &; both sides are plain values, so the result equals &&.
          // Without doCreate a missing definition propagates the fault.
          if (citEx.faultcode == 0 & bCreate)
          {
            string add_package = "<Item type='PackageDefinition' action='add'>"
              + "<name>" + _strSolName + "</name>"
              + "</Item>";
            doc = _itemHelper.applyAML(add_package);
          }
          else
            throw;
        }
        // Reads id as a child element of the first PackageDefinition in the response. If none is
        // found this throws NullReferenceException, which the general catch wraps.
        XmlNode sol_node = doc.SelectSingleNode(".//Item[@type='PackageDefinition']/id");
        _packageDefinitionId = sol_node.InnerText;
      }
      catch (CItemException citEx)
      {
        // Also catches the faults rethrown by the inner catch, appending the package name to the
        // detail before rethrowing the same exception.
        citEx.faultdetail += ResourceManager.ResourceManagerInstance.GetMessage("FailsToInitSolutionToPackageDefinitionPackageName", _strSolName);
        throw;
      }
      catch (Exception ex)
      {
        throw new CItemException(-1, ex.StackTrace, ex.Message + ResourceManager.ResourceManagerInstance.GetMessage("FailsToInitSolutionToPackageDefinitionPackageName", _strSolName), ex);
      }
    }
    /// <summary>
    /// Returns the id of the existing or new PackageDependsOn; a non-zero fault is rethrown.
    /// </summary>
    private string AddDependsOn(string packageName)
    {
      string query = string.Format(CultureInfo.InvariantCulture,
          "<Item type='PackageDependsOn' "
          + "select='id' action='get'>"
          + "<name>{0}</name>"
          + "<source_id>{1}</source_id>"
          + "</Item>", packageName, _packageDefinitionId);
      XmlDocument doc = null;
      try
      {
        doc = _itemHelper.applyAML(query);
      }
      catch (CItemException citEx)
      {
        if (citEx.faultcode == 0)
        {
          query = string.Format(CultureInfo.InvariantCulture,
              "<Item type='PackageDependsOn' "
              + "action='add' "
              + "doGetItem='0'>"
              + "<name>{0}</name>"
              + "<source_id>{1}</source_id>"
              + "</Item>", packageName, _packageDefinitionId);
          doc = _itemHelper.applyAML(query);
        }
        else
          throw;
      }
      // Reached only if applyAML returns null instead of throwing.
      if (doc == null)
        return "";
      // Reads the id attribute of the first PackageDependsOn in either the get or the add
      // response.
      XmlNode depNode = doc.SelectSingleNode("//Item[@type='PackageDependsOn']");
      return depNode.Attributes["id"].Value;
    }
    /// <summary>
    /// An element missing from the target database adds a warning and is skipped; it does not stop
    /// the loop.
    /// </summary>
    private void AddReferencedElements(string depId, ICollection relems, IList warnings)
    {
      foreach (ExportItem item in relems)
      {
        if (!_itemHelper.ItemExistById(item.idName, item.typeName))
        {
          warnings.Add(ResourceManager.ResourceManagerInstance.GetMessage("ItemOfTypeWithIdIsNotAddedAsAReferencedElementForPackageBecauseTheItemWasNotFoundInTheTargetDatabase", item.typeName, item.idName, _strSolName));
        }
        else
        {
          // Looks up the element by element_id under this dependson; a successful get skips the
          // add.
          string query = string.Format(CultureInfo.InvariantCulture,
            "<Item type='PackageReferencedElement' "
            + "action='get' "
            + "select='id'>"
            + "<element_id>{0}</element_id><source_id>{1}</source_id>"
            + "</Item>", item.idName, depId);
          try
          {
            _itemHelper.applyAML(query);
          }
          catch (CItemException citEx)
          {
            if (citEx.faultcode != 0)
              throw;
            else
            {
              query = string.Format(CultureInfo.InvariantCulture,
              "<Item type='PackageReferencedElement' action='add' doGetItem='0'>" +
              "<element_id>{0}</element_id><element_type>{1}</element_type>" +
              "<element_description>{2}</element_description>" +
              "<source_id>{3}</source_id></Item>", item.idName, item.typeName, SecurityElement.Escape(item.keyedName), depId);
              _itemHelper.applyAML(query);
            }
          }
        }
      }
    }
  }
}
