/*
 * Wraps one HttpServerConnection for the upgrade import. Login opens the session, builds the
 * Innovator and reads the server version; after that, every query goes through applyAML, which
 * turns an error answer into a CItemException. The existence, versioning and id lookups read a
 * fault code of 0 as "no matching item" and let other codes pass on as real failures, and several
 * of them rethrow with code -1 so that an outer filter on 0 cannot mistake a failure for absence.
 * DoChecking collects references that point nowhere and hands them to a DelayedResolutionManager,
 * and doImport passes each document to CImportItems with this helper as its server access.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Security;
using System.Xml;
using Aras.IOM;
using Aras.Tools.SolutionUpgrade.Interfaces;

namespace Aras.Tools.SolutionUpgrade
{
    /// <summary>
    /// Talks to the server for the import: sends AML, turns faults into CItemException, checks
    /// references and imports single items. The export members are not supported here.
    /// </summary>
    public class CItemHelper : ICItemHelper
    {
        #region Members

        /// <summary>
        /// The connection given at construction; Login and logout act on it, and the Innovator
        /// built in Login wraps it.
        /// </summary>
        private readonly HttpServerConnection _connection;
        /// <summary>
        /// Maps an ItemType name to its is_versionable flag; IsVersionable fills it, so the server
        /// is asked about each type only once per helper.
        /// </summary>
        private readonly Dictionary<string, bool> _versionableTypes = new Dictionary<string, bool>();

        public class IdTypePair
        {
        }

        public CItemHelper(HttpServerConnection connection)
        {
            _connection = connection;
        }

        public static XmlDocument CreateNewXmlDocument()
        {
            return new XmlDocument();
        }

        /// <summary>
        /// Null until Login succeeds, and applyAML and applySQL call through it, so Login must run
        /// before any query.
        /// </summary>
        public IOM.Innovator Inn { get; private set; }

        public bool IsConnected { get; private set; }

        public ArasVersion InnovatorVersion { get; private set; }

        public string Folder { get; set; }

        #endregion Members

        #region Connection

        public void Login()
        {
            Item login = _connection.Login();
            // A failed login throws before Inn is set or IsConnected turns true, so both keep
            // their previous values.
            if (login.isError())
            {
                throw new CItemException(-1, login.getErrorString(), ResourceManager.ResourceManagerInstance.GetMessage("FailedLoginToInnovatorOriginalError", login.getErrorString()), null);
            }
            Inn = new IOM.Innovator(_connection);
            IsConnected = true;
            // The five version variables come back in one request.
            XmlDocument versionDoc = applyAML("<Item type='Variable' action='get' select='name,value'><or><name>VersionMajor</name><name>VersionMinor</name><name>VersionServicePack</name><name>VersionBuild</name><name>VersionServiceUpdate</name></or></Item>");
            // Reads one variable by name; a missing node gives null, which TryParse rejects, so a
            // missing or non-numeric value counts as 0. For example, if only VersionMajor = 12 and
            // VersionMinor = 0 come back, the five parts are 12, 0, 0, 0, 0.
            Func<string, int> version = name => int.TryParse(versionDoc.SelectSingleNode("//Item[@type='Variable' and name='" + name + "']/value")?.InnerText, out int value) ? value : 0;
            InnovatorVersion = new ArasVersion(version("VersionMajor"), version("VersionMinor"), version("VersionServicePack"), version("VersionBuild"), version("VersionServiceUpdate"));
        }

        public void logout()
        {
            _connection.Logout();
            IsConnected = false;
        }

        public XmlDocument applyAML(string aml)
        {
            // Every server query in this class passes through here: an error answer becomes a
            // CItemException built from the request AML and the result, and a good answer returns
            // its whole DOM.
            Item result = Inn.applyAML(aml);
            if (result.isError())
            {
                throw new CItemException(aml, result);
            }
            return result.dom;
        }

        public XmlDocument applySQL(string sqlXml)
        {
            Item result = Inn.applySQL(sqlXml);
            if (result.isError())
            {
                // Unlike applyAML, the exception carries only the result and not the request text.
                throw new CItemException(result);
            }
            return result.dom;
        }

        #endregion Connection

        #region Import

        public void doImport(XmlDocument itemInXml, bool mergeMode)
        {
            // This overload keeps the merge flag as given and always turns batch mode off; each
            // call makes a new CImportItems that shares this helper.
            new CImportItems(this).Import(itemInXml, mergeMode, false);
        }

        public void doImport(XmlDocument itemInXml, SUImportContext importContext)
        {
            new CImportItems(this).Import(itemInXml, importContext.bMerge, importContext.AmlBatchMode);
        }

        /// <summary>
        /// The full check also looks at related items; both checks look at data sources. What is
        /// found goes to the delayed resolution manager.
        /// </summary>
        public void DoChecking(DelayedResolutionManager manager, XmlDocument itemInXml, StreamWriter logWriter, bool doFullCheck)
        {
            logWriter.WriteLine(ResourceManager.ResourceManagerInstance.GetMessage("StartOfReferenceChecking"));
            // Both checks add to this one list, so the manager receives related-item and
            // data-source problems together in a single call.
            ArrayList unresolvedRefs = new ArrayList();
            if (doFullCheck)
            {
                RecurseCheck(itemInXml, logWriter, unresolvedRefs);
            }
            CheckDataSourceReferences(itemInXml, logWriter, unresolvedRefs);
            manager.ProcessForDelayedResolution(unresolvedRefs, logWriter);
            logWriter.WriteLine(ResourceManager.ResourceManagerInstance.GetMessage("EndOfReferenceChecking"));
        }

        public void RecurseCheck(XmlDocument itemInXml, StreamWriter logWriter, IList unresolvedRefs)
        {
            logWriter.WriteLine(ResourceManager.ResourceManagerInstance.GetMessage("CheckingForRelatedItems"));
            // Matches related_id elements that name a type but hold only an id rather than a
            // nested Item, that is, references that must be found in the document or on the
            // server.
            AddUnresolved(itemInXml, "//Relationships/Item/related_id[@type and not(Item)]", eUnresolvedError.UE_RELATED_ITEM, unresolvedRefs);
        }

        public void CheckDataSourceReferences(XmlDocument itemInXml, StreamWriter logWriter, IList unresolvedRefs)
        {
            logWriter.WriteLine(ResourceManager.ResourceManagerInstance.GetMessage("CheckingDataSourceReferenceToListSequence"));
            // Applies the same test, limited to data_source elements of Property relationships.
            AddUnresolved(itemInXml, "//Relationships/Item[@type='Property']/data_source[@type and not(Item)]", eUnresolvedError.UE_DATA_SOURCE, unresolvedRefs);
        }

        /// <summary>
        /// A reference is unresolved when its item is neither in the document nor in the database.
        /// </summary>
        private void AddUnresolved(XmlDocument itemInXml, string xpath, eUnresolvedError code, IList unresolvedRefs)
        {
            foreach (XmlElement reference in itemInXml.SelectNodes(xpath))
            {
                string id = reference.InnerText;
                // The tests run in order: an empty id is ignored, an id carried by any Item in the
                // same document counts as resolved, and only otherwise is the server asked. For
                // example, a Part reference holding id A is reported only when no Item with id A
                // is in the document and the server get for Part A finds nothing.
                if (id.Length > 0 && itemInXml.SelectSingleNode("//Item[@id='" + id + "']") == null && !ItemExistById(id, reference.GetAttribute("type")))
                {
                    unresolvedRefs.Add(new UnresolvedReference { m_faultcode = (int)code, m_problem_node = reference });
                }
            }
        }

        public bool IsVersionable(string itemTypeName)
        {
            // A cache hit returns without a server call; both true and false results are cached.
            if (!_versionableTypes.TryGetValue(itemTypeName, out bool versionable))
            {
                try
                {
                    XmlDocument doc = applyAML("<Item type='ItemType' action='get' select='is_versionable'><name>" + SecurityElement.Escape(itemTypeName) + "</name></Item>");
                    // Only the text 1 means versionable; a missing flag reads as false.
                    versionable = doc.SelectSingleNode("//Item/is_versionable")?.InnerText == "1";
                }
                catch (CItemException e)
                {
                    // Any lookup fault, including "not found", becomes code -1 with the type name
                    // appended. The type is then not cached, so a later call asks the server
                    // again.
                    throw new CItemException(-1, e.faultstring, ResourceManager.ResourceManagerInstance.GetMessage("CannotDetermineWhetherItemVersionableOrNot") + " (" + itemTypeName + ")", e);
                }
                _versionableTypes[itemTypeName] = versionable;
            }
            return versionable;
        }

        /// <summary>
        /// Moves the id to the current generation of the item; an item not yet in the database
        /// keeps its id.
        /// </summary>
        public void SetItemIdToLastGeneration(XmlElement item)
        {
            // Without an id there is nothing to move, so the element is left unchanged.
            if (!item.HasAttribute("id"))
            {
                return;
            }
            try
            {
                // GetCurrentIdOfVersion rethrows its not-found case with code 0, which the filter
                // below swallows so the id stays as it was; other codes still propagate.
                item.SetAttribute("id", GetCurrentIdOfVersion(item.GetAttribute("id"), item.GetAttribute("type")));
            }
            catch (CItemException e) when (e.faultcode == 0)
            {
            }
        }

        public string GetConfigId(string id, string type)
        {
            XmlNode configId = applyAML("<Item type='" + type + "' id='" + id + "' action='get' select='config_id'/>").SelectSingleNode("//Item/config_id");
            // A found item without config_id fails with code -1 rather than 0, so callers that
            // filter on 0 do not read it as a missing item.
            if (configId == null)
            {
                throw new CItemException(-1, string.Empty, ResourceManager.ResourceManagerInstance.GetMessage("FailedToGetConfigIdForItemTypeId", type, id), null);
            }
            return configId.InnerText;
        }

        public string GetCurrentIdOfVersion(string id, string type)
        {
            try
            {
                // Works in two steps: GetConfigId finds the item's config_id, then the query asks
                // for the generation with that config_id and is_current = 1 and returns its id.
                // For example, an old generation X with config_id C yields the id of C's current
                // generation, which may be X itself.
                return applyAML("<Item type='" + type + "' action='get' select='id'><config_id>" + GetConfigId(id, type) + "</config_id><is_current>1</is_current></Item>").SelectSingleNode("//Item/@id").Value;
            }
            catch (CItemException e) when (e.faultcode == 0)
            {
                // A not-found from either step is rethrown, still with code 0 and a clearer
                // message, so the filter in SetItemIdToLastGeneration still catches it.
                throw new CItemException(0, e.faultstring, ResourceManager.ResourceManagerInstance.GetMessage("UnableToFindACurrentVersionOfTheItemIDType", id, type), e);
            }
        }

        public bool ExistRelItemInCurVer(string type, string sourceId, string relatedId)
        {
            // True when at least one relationship of this type links this source to this related
            // item.
            return Exists("<Item type='" + type + "' action='get' select='id'><source_id>" + sourceId + "</source_id><related_id>" + relatedId + "</related_id></Item>");
        }

        public bool ItemExistById(string strId, string strType)
        {
            return Exists("<Item type='" + strType + "' id='" + strId + "' action='get' select='id'/>");
        }

        private bool Exists(string getAml)
        {
            // Tests existence by side effect: any answer counts as found, fault 0 counts as not
            // found, and any other fault is thrown to the caller.
            try
            {
                applyAML(getAml);
                return true;
            }
            catch (CItemException e) when (e.faultcode == 0)
            {
                return false;
            }
        }

        public void Unlock(string id, string type)
        {
            // doGetItem='0' keeps the server from returning the item; a fault throws through
            // applyAML.
            applyAML("<Item type='" + type + "' id='" + id + "' action='unlock' doGetItem='0'/>");
        }

        #endregion Import

        #region Packages

        /// <summary>
        /// Every PackageDefinition in the database; an empty Result when there is none.
        /// </summary>
        public XmlDocument getSolutions()
        {
            try
            {
                // Only current generations are requested, with just id and name.
                return applyAML("<Item type='PackageDefinition' action='get' select='id,name'><is_current>1</is_current></Item>");
            }
            catch (CItemException e) when (e.faultcode == 0)
            {
                // When no definition exists, the method returns an empty Result root, so callers
                // can use the same XPath and get zero items.
                XmlDocument empty = CreateNewXmlDocument();
                empty.LoadXml("<Result/>");
                return empty;
            }
        }

        public string GetPackageGroupIdOrCreateIfNotExists(string packageDefinitionId, string packageGroupName)
        {
            // The shared tail, closing tag included, makes the get and the add match the same
            // definition id and escaped name.
            string group = "<source_id>" + packageDefinitionId + "</source_id><name>" + SecurityElement.Escape(packageGroupName) + "</name></Item>";
            try
            {
                // The group is looked up first; a not-found falls through to creating it.
                return applyAML("<Item type='PackageGroup' action='get' select='id'>" + group).SelectSingleNode("//Item/@id").Value;
            }
            catch (CItemException e) when (e.faultcode == 0)
            {
                XmlNode id = applyAML("<Item type='PackageGroup' action='add' doGetItem='0'>" + group).SelectSingleNode("//Item/@id");
                if (id == null)
                {
                    // An add whose answer carries no id throws code -1, keeping the get's
                    // not-found as the inner exception.
                    throw new CItemException(-1, string.Empty, ResourceManager.ResourceManagerInstance.GetMessage("CanInitGroupInPackageDefinition"), e);
                }
                return id.Value;
            }
        }

        /// <summary>
        /// Writes the release status, target release and description on the current definition of
        /// the package and returns its id.
        /// </summary>
        public string WriteReleaseData(string packageName, int status, string targetRelease, string description)
        {
            // The name is escaped twice: quotes are doubled for the where clause, then the whole
            // name is XML-escaped. For example, Core's becomes Core''s, then Core&apos;&apos;s
            // inside the attribute. The status is formatted with the invariant culture.
            XmlDocument doc = applyAML(string.Format(CultureInfo.InvariantCulture,
                "<Item type='PackageDefinition' action='edit' where=\"[PackageDefinition].name='{0}' AND [PackageDefinition].is_current='1'\" doGetItem='0'>" +
                "<release_status>{1}</release_status><target_release>{2}</target_release><description>{3}</description></Item>",
                SecurityElement.Escape(packageName.Replace("'", "''")), status, SecurityElement.Escape(targetRelease), SecurityElement.Escape(description)));
            // Null when the answer carries no id.
            return doc.SelectSingleNode("//Item/@id")?.Value;
        }

        #endregion Packages

        #region Not supported (export)

        public CookieContainer Cookie => throw new NotSupportedException();
        public void DeleteSqlItems(XmlNodeList allItems) => throw new NotSupportedException();
        public bool DoesItemAlreadyExist(XmlNode item, IdTypePair idTypePair) => throw new NotSupportedException();
        public string GetCurrentIdByUniqueKey(XmlNode item, bool exceptionIfPropMissing) => throw new NotSupportedException();
        public string GetLabelOfItemType(string type) => throw new NotSupportedException();
        public IEnumerable<string> GetSolutionNames() => throw new NotSupportedException();
        public bool Islocked(string strId, string strType) => throw new NotSupportedException();
        public void PackageItem(ExportItem item, string packageName, string level, Hashtable excludedReferences, ImportExport action, string[] languages, ConcurrentDictionary<string, Lazy<IOM.Item>> requestDictionary, Dictionary<string, HashSet<string>> packageElementIdsByElementType) => throw new NotSupportedException();
        public XmlNode createAttr(string name, string value, XmlDocument output) => throw new NotSupportedException();
        public int getDepencyLevel(string typeId, int depencyLevel) => throw new NotSupportedException();
        public XmlDocument GetItemType(string name) => throw new NotSupportedException();
        public void processIndependentRelatedItems(XmlDocument xmlDoc) => throw new NotSupportedException();
        public void ProcessPropertiesOfTypeItem(XmlElement item) => throw new NotSupportedException();
        public void ReplaceReferencesToPolyLists(XmlDocument xmlDoc) => throw new NotSupportedException();
        public void RemoveReferencesToAnotherPackages(ExportItem item, XmlDocument xmlDoc, string packageName, Hashtable excludedReferences) => throw new NotSupportedException();
        public void RemoveNamespaceNodes(XmlDocument doc) => throw new NotSupportedException();
        public void RemoveEmptyRelationships(XmlDocument doc) => throw new NotSupportedException();
        public IEnumerable<LanguageInfo> GetLanguagesFromInnovator() => throw new NotSupportedException();

        #endregion Not supported (export)
    }
}
