/*
 * Contract for reading and editing a package manifest held as XML elements. Packages are added by
 * name, and depends-on entries and referenced export items hang beneath them, so AddDependsOn
 * needs a package element from AddPackage or GetPackageNode, and AddReferencedElement needs the
 * element AddDependsOn returns. Readers give package names, dependencies and an import order, and
 * Save writes the manifest to a path.
 */
using System.Collections;
using System.Collections.Generic;
using Aras.Tools.SolutionUpgrade;
using System.Xml;

namespace Aras.Tools.SolutionUpgrade
{
    public interface IManifestFile
    {
        bool IsVersion2 { get; }

        XmlElement AddPackage(string packageName);
        XmlElement AddDependsOn(XmlElement packageNode, string dpkgName);
        XmlElement AddReferencedElement(XmlElement dependsOnNode, ExportItem referencedElement);
        XmlElement GetPackageNode(string packageNode);
        ICollection GetAllPackageNames();
        XmlElement GetDependsOn(XmlElement packageNode, string dependsOnPackageName);
        ICollection GetAllDependsOnNames(XmlElement packageNode);
        string[] GetPackageDependencies(string packageName);
        Hashtable GetDependsOnInfo(string packageName);
        ICollection GetReferencedElements(XmlElement dependsOnNode);
        ICollection GetPackageNamesInImportOrder(
                ICollection importedPackages, XmlDocument databasePackages, IList warnings);
        void Save(string path);
        IEnumerable<string> GetUnpackagedFoldersPaths();
    }
}
