#nullable disable
using System;
using System.Collections;
using System.Xml;
using System.Globalization;
using System.Collections.Specialized;
using System.Text.RegularExpressions;
using System.Linq;

namespace Aras.Tools.SolutionUpgrade
{
  /// <summary>
  /// Import manifest kept as XML: imports/package elements, each holding dependson children that
  /// hold referenced_element children. Lookups and adds match on name or id, so each name or id
  /// appears once per parent.
  /// </summary>
  public class ManifestFile : IManifestFile
  {
    private readonly IIOWrapper iOWrapper;
    private XmlDocument _doc;
    // Packages whose dependencies MoveToOrderedList is walking at the moment.
    private readonly ArrayList _packagesBeingMoved = new ArrayList();
    //Creates a new import manifest xml document
    public ManifestFile()
    {
      iOWrapper = new IOWrapper();
      _doc = CItemHelper.CreateNewXmlDocument();
      _doc.LoadXml("<imports/>");
    }
    //Opens an existing import manifest xml document
    public ManifestFile(string path)
    {
      iOWrapper = new IOWrapper();
      _doc = iOWrapper.XmlDocumentLoad(path);
    }

    public bool IsVersion2
    {
      // Only an imports element with version="v2" counts; a missing attribute or any other value
      // yields false.
      get { return _doc.SelectSingleNode("imports/@version")?.Value == "v2"; }
    }

    /* "Add" methods assume that if there is an object that refers
        to this structure it was added with the "Add" method rather than, for example, "Load"
        Do not modify this behaivor.
    */
    //returns the package xml node (old node if exists, i.e. not null)
    public XmlElement AddPackage(string packageName)
    {
      // The name goes into the XPath as is, so a name containing a single quote breaks the query.
      XmlNode newNode = _doc.SelectSingleNode(string.Format(CultureInfo.InvariantCulture, "imports/package[@name='{0}']", packageName));
      if (newNode == null)
      {
        // Adding a name already present returns the existing node, so repeated calls never create
        // a second package element.
        newNode = _doc.CreateNode(XmlNodeType.Element, "package", "");
        XmlAttribute attrName = _doc.CreateAttribute("name"); attrName.Value = packageName;
        newNode.Attributes.Append(attrName);
        XmlAttribute attrPath = _doc.CreateAttribute("path");
        // it is a trick, last handled package (i.e. standard) will have "path"=".\" in manifest
        if (ExportImportBase.IsStandardPackage(packageName)) attrPath.Value = ".\\";
        else
        {
          // Takes the text after the last dot: "Com.Acme.Parts" gives folder "Parts" and path
          // "Parts\Import". A name with no dot is used whole, and a name ending in a dot gives no
          // match and the path "\Import".
          var rgxFolderName = new Regex(@"([^\.]+)$", RegexOptions.IgnoreCase);
          string folderName = rgxFolderName.Match(packageName).Groups[1].ToString();
          attrPath.Value = string.Format(CultureInfo.InvariantCulture, "{0}\\Import", folderName);
        }
        newNode.Attributes.Append(attrPath);
        _doc.DocumentElement.AppendChild(newNode);
      }
      return (XmlElement)newNode; // we don't want to mess with duplication
    }

    //dpkgName is the name of a dependency package
    //files with elements added are dependant on this package - the dependency package has to be imported first.
    public XmlElement AddDependsOn(XmlElement packageNode, string dpkgName)
    {
      if (packageNode == null)
        throw new ArgumentNullException("packageNode");
      // Blank or whitespace-only names are refused so that no dependson element is ever written
      // without a name.
      if (dpkgName == null || dpkgName.Trim().Length == 0)
        throw new ArgumentException(ResourceManager.ResourceManagerInstance.GetMessage("EmptyDependencyPackageMessage"));
      // Searches only the children of this package node, so the same dependency name may appear
      // under several packages.
      XmlNode nodeDependsOn = packageNode.SelectSingleNode(string.Format(CultureInfo.InvariantCulture, "dependson[@name='{0}']", dpkgName));
      if (nodeDependsOn == null)
      {
        nodeDependsOn = _doc.CreateNode(XmlNodeType.Element, "dependson", "");
        XmlAttribute attrName = _doc.CreateAttribute("name"); attrName.Value = dpkgName;
        nodeDependsOn.Attributes.SetNamedItem(attrName);
        packageNode.AppendChild(nodeDependsOn);
      }
      return (XmlElement)nodeDependsOn; // we don't want to mess with duplication
    }

    //idName in referencedElement is the Id of an element referenced by the files added in the dependsOnNode
    public XmlElement AddReferencedElement(XmlElement dependsOnNode, ExportItem referencedElement)
    {
      if (dependsOnNode == null)
        throw new ArgumentNullException("dependsOnNode");
      if (referencedElement == null)
        throw new ArgumentNullException("referencedElement");
      // Deduplicates by id alone; a second element with the same id but another type or
      // description is not added, and the first one is returned.
      XmlNode addedNode = dependsOnNode.SelectSingleNode(string.Format(CultureInfo.InvariantCulture, "referenced_element[@id='{0}']", referencedElement.idName));
      if (addedNode == null)
      {
        addedNode = _doc.CreateNode(XmlNodeType.Element, "referenced_element", "");
        XmlAttribute attrName = _doc.CreateAttribute("id"); attrName.Value = referencedElement.idName;
        addedNode.Attributes.SetNamedItem(attrName);
        XmlAttribute attrType = _doc.CreateAttribute("type"); attrType.Value = referencedElement.typeName;
        addedNode.Attributes.SetNamedItem(attrType);
        XmlAttribute attrDesc = _doc.CreateAttribute("descr"); attrDesc.Value = referencedElement.keyedName;
        addedNode.Attributes.SetNamedItem(attrDesc);
        dependsOnNode.AppendChild(addedNode);
      }
      return (XmlElement)addedNode; // we don't want to mess with duplication
    }

    public XmlElement GetPackageNode(string packageNode)
    {
      // Null or blank names return null instead of throwing, and GetPackageDependencies and
      // GetDependsOnInfo rely on that.
      if (packageNode == null || packageNode.Trim().Length == 0)
        return null;
      return (XmlElement)_doc.SelectSingleNode(string.Format(CultureInfo.InvariantCulture, "imports/package[@name='{0}']", packageNode));
    }

    //Returns attribute names of all package nodes in the manifest file. (collection of string)
    public ICollection GetAllPackageNames()
    {
      ArrayList nameList = new ArrayList();
      foreach (XmlNode node in _doc.SelectNodes("imports/package"))
        nameList.Add(node.Attributes["name"].Value);
      return nameList;
    }

    /// <summary>
    /// Returns relative paths for packages without package definition ("local folders").
    /// Folder should be in the same folder where manifest is. ".\" means the root
    /// </summary>
    /// <returns></returns>
    public System.Collections.Generic.IEnumerable<string> GetUnpackagedFoldersPaths()
    {
      // Reads unpackaged elements, which no Add method here creates, so they come only from a
      // manifest loaded from a file.
      foreach (XmlNode node in _doc.SelectNodes("imports/unpackaged"))
        yield return node.Attributes["path"].Value;
    }

    public XmlElement GetDependsOn(XmlElement packageNode, string dependsOnPackageName)
    {
      if (packageNode == null)
        throw new ArgumentNullException("packageNode");
      if (dependsOnPackageName == null || dependsOnPackageName.Trim().Length == 0)
        throw new ArgumentException(ResourceManager.ResourceManagerInstance.GetMessage("EmptyDependencyPackageMessage"));
      return (XmlElement)(packageNode.SelectSingleNode(string.Format(CultureInfo.InvariantCulture, "dependson[@name='{0}']", dependsOnPackageName)));
    }

    public ICollection GetAllDependsOnNames(XmlElement packageNode)
    {
      if (packageNode == null)
        throw new ArgumentNullException("packageNode");
      ArrayList dependsOnPackageNames = new ArrayList();
      foreach (XmlNode node in packageNode.SelectNodes("dependson"))
        dependsOnPackageNames.Add(node.Attributes["name"].Value);
      return dependsOnPackageNames;
    }

    //Returns a string array of packageNames that the specified package depends on.
    public string[] GetPackageDependencies(string packageName)
    {
      // An unknown package or one with no dependencies gives an empty array, never null.
      string[] dependencies = new string[0];

      XmlElement packageNode = GetPackageNode(packageName);
      if (packageNode != null)
      {
        XmlNodeList dependsOnList = packageNode.SelectNodes("dependson");
        if (dependsOnList != null && dependsOnList.Count > 0)
        {
          dependencies = new string[dependsOnList.Count];
          for (int i = 0; i < dependsOnList.Count; i++)
            dependencies[i] = ((XmlElement)dependsOnList[i]).GetAttribute("name");
        }
      }
      return dependencies;
    }

    //Returns a hashtable where the key is the name of the package that the specified
    //package depends on and the value is a collection of referenced elements.
    public Hashtable GetDependsOnInfo(string packageName)
    {
      Hashtable table = new Hashtable();

      XmlElement packageNode = GetPackageNode(packageName);
      if (packageNode != null)
      {
        foreach (string dp in GetAllDependsOnNames(packageNode))
        {
          XmlElement dependsOn = GetDependsOn(packageNode, dp);
          // Hashtable.Add throws on a duplicate key, so two dependson elements with the same name
          // under one package make this fail.
          table.Add(dp, GetReferencedElements(dependsOn));
        }
      }
      return table;
    }

    //Returns an ICollection of ExportItem items.
    public ICollection GetReferencedElements(XmlElement dependsOnNode)
    {
      if (dependsOnNode == null)
        throw new ArgumentNullException("dependsOnNode");
      ArrayList elemlist = new ArrayList();
      foreach (XmlElement node in dependsOnNode.SelectNodes("referenced_element"))
      {
        string elemId = node.GetAttribute("id");
        string elemType = node.GetAttribute("type");
        ExportItem item = new ExportItem(node.GetAttribute("descr"), elemId, elemType);
        elemlist.Add(item);
      }
      return elemlist;
    }

    /* Sample input:
     * Solution1 is dependent on Sol1 and Sol2. Sol2 is dependent on Sol3. None of Sol2's depenencies has been imported.
     *          Solution1                      Solution2       Solution3
     *      <dependson name='Sol1' />       <dependson name='Sol3' />          - 
     *      <dependson name='Sol2' />               -                          -                      
    **************************************************/
    /*
     * Sample output order:
     *       Sol3
     *       Sol2
     *       Sol1
    /****************
    * The collection importedPackages parameter is differed to the result
    * collections because it can contain packages without dependen packages too.
    * The result collection should contain ALL packages (with denpendencies or not).
    * The collection importedPackages can not contain packages imported in previous sessions as well.
    ****************/
    public ICollection GetPackageNamesInImportOrder(ICollection importedPackages, XmlDocument databasePackages, IList warnings)
    {
      // OrderedDictionary keeps the caller's order, and Add throws if importedPackages holds the
      // same name twice.
      OrderedDictionary packageNamesToOrder = new OrderedDictionary();
      foreach (string pkg in importedPackages)
        packageNamesToOrder.Add(pkg, pkg);

      ArrayList orderedList = new ArrayList();
      // First pass, in input order: a package is placed when it has no dependencies or when all of
      // them were placed earlier in this same pass. A dependency that comes later in the input or
      // lies outside the import leaves the package for the second pass.
      foreach (string packageName in packageNamesToOrder.Keys)
      {
        string[] dependencies = GetPackageDependencies(packageName);

        if (dependencies.Length == 0)
        {
          orderedList.Add(packageName);
          continue;
        }

        //If all the dependent packages exist in the orderedList then the current package also does.
        bool hasDependency = false;
        foreach (string dp in dependencies)
        {
          if (!orderedList.Contains(dp))
          {
            hasDependency = true;
            break;
          }
        }
        if (!hasDependency)
          orderedList.Add(packageName);
      }
      //delete  imported packages which do not have any dependencies
      foreach (string key in orderedList)
        if (packageNamesToOrder.Contains(key))
          packageNamesToOrder.Remove(key);

      foreach (string key in packageNamesToOrder.Keys)
      {
        if (!orderedList.Contains(key))
        {
          // GetPackageNode returns null for a package absent from the manifest, which would throw
          // here. Every package reaching this point has dependencies, so its node exists.
          foreach (XmlNode dependency in GetPackageNode(key).SelectNodes("dependson"))
            MoveToOrderedList(key, dependency.Attributes["name"].Value, packageNamesToOrder, orderedList, databasePackages, warnings);
          // The package goes in after the recursion, so everything it depends on comes before it.
          orderedList.Add(key);
        }
      }
      return orderedList;
    }

    public void Save(string path)
    {
      iOWrapper.XmlDocumentSave(_doc, path);
    }

    /// <summary>
    /// Depth-first placement of pkg and its dependencies ahead of startingPkg. A dependency outside
    /// ipkgs is never added to result: it is only looked up in dbPackages and reported if missing.
    /// </summary>
    private void MoveToOrderedList(string startingPkg, string pkg, IDictionary ipkgs, IList result, XmlNode dbPackages, IList warnings)
    {
      if (result.Contains(pkg)) return;
      // Reaching the starting package, or a package whose dependencies are being walked, again
      // means a cycle. It is reported and the walk stops, so recursion ends; the package is still
      // added by its caller.
      if (pkg == startingPkg || _packagesBeingMoved.Contains(pkg))
      {
        warnings.Add(ResourceManager.ResourceManagerInstance.GetMessage("ThereIsACircularDependencyOnPackagePackageName", pkg));
        return;
      }
      //If the package exists in the import list, move its dependencies up the list
      if (ipkgs.Contains(pkg))
      {
        _packagesBeingMoved.Add(pkg);
        foreach (XmlNode dependency in GetPackageNode(pkg).SelectNodes("dependson"))
        {
          MoveToOrderedList(startingPkg, dependency.Attributes["name"].Value, ipkgs, result, dbPackages, warnings);
        }
        _packagesBeingMoved.Remove(pkg);
        result.Add(pkg);
      }
      //Else, the package does not exist in the import list, check the database
      else
      {
        // Matches a PackageDefinition Item whose name child equals pkg, anywhere in the database
        // document.
        if (dbPackages.SelectSingleNode(string.Format(CultureInfo.InvariantCulture, "//Item[@type='PackageDefinition' and name='{0}']", pkg)) == null)
        {
          warnings.Add(ResourceManager.ResourceManagerInstance.GetMessage("OneOfImportedPackagesDependsOnThePackagePackageNameThatNeitherImportedInThisSessionNorExistsInTheDatabase", pkg));
        }
      }
    }
  }
}
