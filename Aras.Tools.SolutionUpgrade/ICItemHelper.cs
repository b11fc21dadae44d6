using Aras.Tools.SolutionUpgrade.Interfaces;
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Net;
using System.Xml;
using System.IO;
using Aras.IOM;

namespace Aras.Tools.SolutionUpgrade
{
    public interface ICItemHelper
    {
        /// <summary>
        /// Sends raw AML to the server and returns the whole response document; a fault result
        /// throws CItemException with its fault code (0 means nothing found).
        /// </summary>
        XmlDocument applyAML(string aml);
        XmlDocument applySQL(string sqlXml);
        void CheckDataSourceReferences(XmlDocument itemInXml, StreamWriter logWriter, IList unresolvedRefs);

        CookieContainer Cookie { get; }

        void DeleteSqlItems(XmlNodeList allItems);
        /// <summary>
        /// When doFullCheck is false a lighter check runs; unresolved references found are handed
        /// to the delayed resolution manager.
        /// </summary>
        void DoChecking(DelayedResolutionManager manager, XmlDocument itemInXml, StreamWriter logWriter, bool doFullCheck);
        bool DoesItemAlreadyExist(XmlNode item, CItemHelper.IdTypePair idTypePair);
        /// <summary>
        /// Two import overloads exist; the context overload carries more options than the single
        /// merge flag.
        /// </summary>
        void doImport(XmlDocument itemInXml, bool mergeMode);
        void doImport(XmlDocument itemInXml, SUImportContext importContext);
        bool ExistRelItemInCurVer(string type, string sourceId, string relatedId);

        string Folder { get; set; }

        string GetConfigId(string id, string type);
        string GetCurrentIdOfVersion(string id, string type);
        /// <summary>
        /// When exceptionIfPropMissing is false a missing key property does not throw, so callers
        /// must handle a null or empty result.
        /// </summary>
        string GetCurrentIdByUniqueKey(XmlNode item, bool exceptionIfPropMissing);
        string GetLabelOfItemType(string type);
        string GetPackageGroupIdOrCreateIfNotExists(string packageDefinitionId, string packageGroupName);
        IEnumerable<string> GetSolutionNames();
        XmlDocument getSolutions();

        IOM.Innovator Inn { get; }
        bool IsConnected { get; }
        ArasVersion InnovatorVersion { get; }
        bool Islocked(string strId, string strType);
        bool IsVersionable(string itemTypeName);
        bool ItemExistById(string strId, string strType);
        void Login();
        void logout();
        /// <summary>
        /// The request dictionary is concurrent and lazy, so parallel packaging of several items
        /// shares one server request per key.
        /// </summary>
        void PackageItem(ExportItem item, string packageName, string level, Hashtable excludedReferences, ImportExport action, string[] languages, ConcurrentDictionary<string, Lazy<IOM.Item>> requestDictionary, Dictionary<string, HashSet<string>> packageElementIdsByElementType);
        void RecurseCheck(XmlDocument itemInXml, StreamWriter logWriter, IList unresolvedRefs);
        void SetItemIdToLastGeneration(XmlElement item);
        XmlNode createAttr(string name, string value, XmlDocument output);
        /// <summary>
        /// The depth argument is passed in so recursion can carry the level reached so far down the
        /// type chain.
        /// </summary>
        int getDepencyLevel(string typeId, int depencyLevel);
        XmlDocument GetItemType(string name);
        void processIndependentRelatedItems(XmlDocument xmlDoc);
        void ProcessPropertiesOfTypeItem(XmlElement item);

        /// <summary>
        /// Replace links to obsolete poly list with links to new one.
        /// </summary>
        /// <param name="xmlDoc">The item xml for replacing.</param>
        void ReplaceReferencesToPolyLists(XmlDocument xmlDoc);

        /// <summary>
        /// Remove links to a non-existen (non-imported) elements from package.
        /// </summary>
        /// <param name="xmlDoc">The package xml for removing.</param>
        /// <param name="packageName">The package name.</param>
        /// <param name="excludedReferences">Excluded references by type</param>
        void RemoveReferencesToAnotherPackages(ExportItem item, XmlDocument xmlDoc, string packageName, Hashtable excludedReferences);
        
        /// <summary>
        /// Namespace nodes are removed before the document is compared or saved, so packages stay
        /// free of namespace declarations.
        /// </summary>
        void RemoveNamespaceNodes(XmlDocument doc);
        void RemoveEmptyRelationships(XmlDocument doc);
        void Unlock(string id, string type);
        string WriteReleaseData(string packageName, int status, string targetRelease, string description);

        IEnumerable<LanguageInfo> GetLanguagesFromInnovator();
    }
}
