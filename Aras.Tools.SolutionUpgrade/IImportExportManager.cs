using System.Collections;
using System.Collections.Generic;
using System.Xml;
using System.IO;
using Aras.Tools.SolutionUpgrade;
using Aras.Tools.SolutionUpgrade.DBPatches;

namespace Aras.Tools.SolutionUpgrade
{
    public interface IImportExportManager
    {
        IManifestFile ManifestFile { get; }

        /// <summary>
        /// Returns an int result; the packages collection is untyped, so callers must pass package
        /// names the manifest knows.
        /// </summary>
        int ImportSolutions(ICollection packagesToImportList, SUImportContext importContext);

        /// <summary>
        /// The manifest is passed explicitly so a path can be resolved against a manifest other
        /// than ManifestFile.
        /// </summary>
        string GetSolutionPath(string name, string mfDirPath, ManifestFile manifestFile);
        XmlDocument LoadPackageDom(string solutionPath, StreamWriter logWriter);
        IEnumerable<XmlDocument> GetItemsFromPackageDom(XmlDocument packsDom);

        XmlDocument GetSolutions2Xml();
        /// <summary>
        /// Reads a manifest file into a table used as the selected items for export.
        /// </summary>
        Hashtable GenerateHashtableFromManifest(string manifestFile);
        void ExportSolutions(SUExportContext exportContext, Hashtable selItemsTable);
        void ApplyDBUpdateManifest(DBUpdateConfig config);
        /// <summary>
        /// Requests that a running import or export stop.
        /// </summary>
        void Cancel();

        /// <summary>
        /// Import all Data Model and DB patch files from their corresponding folders.
        /// 
        /// We don't have dependency resolution for this type of import, so Data Model and DB patch files are
        /// processed corresponding their number in name of folders.
        /// </summary>
        /// <param name="importContext"></param>
        int ImportAllItemsFromDirectories(SUImportContext importContext);
    }
}
