/*
 * Drives two server jobs, and each appends to the log and reports through message objects.
 * ImportSolutions asks the manifest for the import order. For each package it loads the package's
 * xml files into one document, marks the package definition in progress, imports every item
 * through the item helper with reference checks and delayed resolution, records the items as
 * package elements and marks the package succeeded. Unpackaged folders follow without any
 * definition. ApplyDBUpdateManifest first checks for root and Super User, records one
 * DatabaseUpgrade, then applies each patch in order and records it under that upgrade.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security;
using System.Xml;
using Aras.Tools.SolutionUpgrade.DBPatches;

namespace Aras.Tools.SolutionUpgrade
{
    /// <summary>
    /// Imports the packages of a manifest and applies DB-update manifests. Failures are not thrown
    /// to the caller: they are written to the log and handed to the error message.
    /// </summary>
    public class ImportExportManager : ExportImportBase, IImportExportManager
    {
        #region Members

        /// <summary>
        /// Release status codes written to the package definition: in progress before its items are
        /// imported, succeeded after them, and failed from the catch in ImportSolutions.
        /// </summary>
        private const int ReleaseInProgress = 0;
        private const int ReleaseSucceeded = 1;
        private const int ReleaseFailed = 2;

        private readonly ISolutionUpgradeContext _context;
        private readonly IMessagesFactory _messagesFactory;
        private readonly ICItemHelper _itemHelper;
        /// <summary>
        /// Created here rather than passed in; all file and path access in this class goes through
        /// it.
        /// </summary>
        private readonly IIOWrapper _iOWrapper = new IOWrapper();

        public ImportExportManager(ISolutionUpgradeContext context, IMessagesFactory messagesFactory, ICItemHelper itemHelper)
        {
            _context = context;
            _messagesFactory = messagesFactory;
            _itemHelper = itemHelper;
            // ManifestFile stays null when the context has no manifest path; ImportSolutions
            // relies on it and ApplyDBUpdateManifest does not.
            if (!string.IsNullOrEmpty(context.ManifestFile))
            {
                ManifestFile = new ManifestFile(context.ManifestFile);
            }
        }

        public IManifestFile ManifestFile { get; }

        #endregion Members

        #region Import

        /// <summary>
        /// Returns 0 when every package was imported, -1 when the import stopped on an error.
        /// </summary>
        public int ImportSolutions(ICollection packagesToImportList, SUImportContext importContext)
        {
            // The log is opened for appending, so successive runs accumulate in one file; it stays
            // open for the whole import.
            using (StreamWriter logWriter = _iOWrapper.FileAppendText(_context.LogFilePath))
            {
                logWriter.WriteLine(GetMessage("StartOfImportingPackages"));
                logWriter.WriteLine(GetMessage("StartOfExecutionDateTime", DateTime.Now.ToString(CultureInfo.InvariantCulture)));
                string mfDirPath = _iOWrapper.PathGetDirectoryName(_context.ManifestFile);
                // Warnings from the ordering and dependency steps collect here and are written out
                // only in the finally block.
                ArrayList warnings = new ArrayList();
                // Holds the name of the package being imported so the catch can mark that package
                // failed; null means no package is open.
                string packageName = null;
                try
                {
                    // getSolutions supplies the definitions already on the server, so the manifest
                    // can order the requested packages and add warnings.
                    foreach (string name in ManifestFile.GetPackageNamesInImportOrder(packagesToImportList, _itemHelper.getSolutions(), warnings))
                    {
                        packageName = name;
                        ImportPackage(name, mfDirPath, importContext, logWriter, warnings);
                    }
                    // Reset before the unpackaged folders, so a failure there marks no package as
                    // failed.
                    packageName = null;
                    foreach (string folder in ManifestFile.GetUnpackagedFoldersPaths())
                    {
                        // Manifest folders use backslashes; swapping them for the platform
                        // separator makes Common\Items become Common/Items where the separator is
                        // a slash.
                        string folderPath = _iOWrapper.PathCombine(mfDirPath, folder.Replace('\\', Path.DirectorySeparatorChar));
                        // A null package editor means these items are imported but added to no
                        // definition.
                        ImportItems(GetItemsFromPackageDom(LoadPackageDom(folderPath, logWriter)), null, importContext, logWriter);
                    }
                }
                catch (Exception ex)
                {
                    // A server fault is reported with its string, detail and code; any other
                    // exception is reported by its message only.
                    string error = ex is CItemException itemException
                        ? GetMessage("ErrorMessageStringDetailCode", itemException.faultstring, itemException.faultdetail, itemException.faultcode.ToString(CultureInfo.InvariantCulture))
                        : ex.Message;
                    if (packageName != null)
                    {
                        error = GetMessage("ImportPackagePackageNameFailedWithMessageUpdatingPackageNameToFailedReleaseStatus", packageName, error, packageName);
                        // Writing the failed status cannot replace this error: its own failure is
                        // swallowed in TryWriteReleaseData.
                        TryWriteReleaseData(packageName, ReleaseFailed, importContext);
                    }
                    logWriter.WriteLine(GetMessage("ErrorMessageMessageEnd", error));
                    ShowMessage(_messagesFactory.GetErrorMessage(), error);
                    // Returning here still runs the finally block, so the warnings follow the
                    // error line in the log.
                    return -1;
                }
                finally
                {
                    // Runs on success and failure alike; each warning is both logged and shown.
                    foreach (string warning in warnings)
                    {
                        logWriter.WriteLine(warning);
                        ShowMessage(_messagesFactory.GetWarningMessage(), warning);
                    }
                }
                // Reached only when every package and folder has been imported.
                logWriter.WriteLine(GetMessage("EndOfExecutionDateTime", DateTime.Now.ToString(CultureInfo.InvariantCulture)));
                return 0;
            }
        }

        private void ImportPackage(string packageName, string mfDirPath, SUImportContext importContext, StreamWriter logWriter, IList warnings)
        {
            ShowMessage(_messagesFactory.GetCurrentPackageMessage(), packageName);
            logWriter.WriteLine(GetMessage(importContext.bMerge ? "ImportWithMergeOptionPackageName" : "ImportPackageName", packageName));
            // The files are loaded before the definition is touched, so a package missing from the
            // manifest or an unreadable file fails before any release status is written.
            XmlDocument packageDom = LoadPackageDom(GetSolutionPath(packageName, mfDirPath, (ManifestFile)ManifestFile), logWriter);

            logWriter.WriteLine(GetMessage("AddingPackageDefinintionForPackageName", packageName));
            // Made before the release status is written; WriteReleaseData edits the current
            // PackageDefinition that it finds by name.
            PackageDefinitionManager packageEditor = new PackageDefinitionManager(_itemHelper, packageName, true);
            logWriter.WriteLine(GetMessage("UpdatingPackageNamePackageToInprogressReleaseStatus", packageName));
            // In progress is set before any item is imported, so an import that stops partway
            // stays in progress unless the catch replaces that status with failed.
            _itemHelper.WriteReleaseData(packageName, ReleaseInProgress, importContext.Release, importContext.Description);

            ImportItems(GetItemsFromPackageDom(packageDom), packageEditor, importContext, logWriter);
            // Dependencies from the manifest are recorded only after all items, using the shared
            // warnings list that ImportSolutions prints at the end.
            packageEditor.AddDependencyInfo(ManifestFile.GetDependsOnInfo(packageName), warnings);

            logWriter.WriteLine(GetMessage("UpdatingPackageNamePackageToSuccessReleaseStatus", packageName));
            _itemHelper.WriteReleaseData(packageName, ReleaseSucceeded, importContext.Release, importContext.Description);
            ShowMessage(_messagesFactory.GetStatusMessage(), GetMessage("ImportPackageName", packageName) + " " + GetMessage("Completed"));
        }

        /// <summary>
        /// Imports the items one by one, then applies what the delayed resolution kept back.
        /// </summary>
        private void ImportItems(IEnumerable<XmlDocument> items, PackageDefinitionManager packageEditor, SUImportContext importContext, StreamWriter logWriter)
        {
            // All work items are built first because the delayed resolution manager is given the
            // whole list before any import.
            List<ImportWorkItem> workItems = items.Select(item => new ImportWorkItem(item, importContext)).ToList();
            DelayedResolutionManager delayedManager = new DelayedResolutionManager(workItems);
            for (int i = 0; i < workItems.Count; i++)
            {
                ImportWorkItem workItem = workItems[i];
                workItem.SetPackageEditor(packageEditor);
                // The position is 1-based for the log, so the third of ten items reads 3 and 10.
                logWriter.WriteLine(GetMessage("ImportingKeyedNameTypeNumberOfCount", workItem.OriginalKeyedName, workItem.WorkItemType, (i + 1).ToString(CultureInfo.InvariantCulture), workItems.Count.ToString(CultureInfo.InvariantCulture)));
                logWriter.WriteLine(GetMessage("FileFullNameFullName", workItem.OriginalFullFileName));

                // The order matters: references are checked before the import so that unresolved
                // ones are queued, and after the import the manager tries to settle those waiting
                // on this item.
                _itemHelper.DoChecking(delayedManager, workItem.Item, logWriter, workItem.ThoroughCheck);
                _itemHelper.doImport(workItem.Item, importContext);
                delayedManager.TryToResolveSingleItemDependency(workItem.Item, _itemHelper, logWriter);
                logWriter.WriteLine(GetMessage("ItemSuccessfullyAppliedActionKeyIdType", workItem.Action, workItem.KeyIdType));

                // Items addressed by where and deleted items are not package elements.
                if (workItem.PackageEditor != null && !string.IsNullOrEmpty(workItem.Id) && workItem.Action != "delete")
                {
                    string elementId = workItem.Id;
                    // For versionable types the element is stored by config id instead of this
                    // generation's id.
                    if (_itemHelper.IsVersionable(workItem.WorkItemType))
                    {
                        logWriter.WriteLine(GetMessage("GettingConfigIdOfVersionableItemIdType", elementId, workItem.WorkItemType));
                        elementId = _itemHelper.GetConfigId(elementId, workItem.WorkItemType);
                    }
                    logWriter.WriteLine(GetMessage("AddingItemIntoPackageDefinitionWthIdAndType", elementId, workItem.WorkItemType));
                    // False means the element was already in the group; that case is logged, not
                    // treated as an error.
                    bool added = workItem.PackageEditor.AddElement2Group(workItem.OriginalKeyedName, workItem.WorkItemType, workItem.WorkItemType, elementId);
                    logWriter.WriteLine(GetMessage(added ? "ItemSuccessfullyAddedInPackdefinitionIdType" : "ItemAlreadyExistInPackdefinitionIdType", elementId, workItem.WorkItemType));
                }
            }
            logWriter.WriteLine(GetMessage("DelayedResolutionOfUnresolvedReferences"));
            // Runs once after every item is in, to settle the references still left open.
            delayedManager.ExecuteDelayedResolution(_itemHelper, logWriter);
            logWriter.WriteLine(GetMessage("Completed"));
        }

        public string GetSolutionPath(string name, string mfDirPath, ManifestFile manifestFile)
        {
            XmlElement packageNode = manifestFile.GetPackageNode(name);
            if (packageNode == null)
            {
                // A package missing from the manifest throws here, and ImportSolutions reports
                // that as an import failure.
                throw new ArgumentException(GetMessage("NodeForPackageNameDoesnotExistInTheManifestFile", name));
            }
            return GetPackagePath(packageNode, mfDirPath);
        }

        /// <summary>
        /// Gathers the AML/Item elements of every xml file under the package folder, in path order,
        /// each marked with its file and keyed name.
        /// </summary>
        public XmlDocument LoadPackageDom(string solutionPath, StreamWriter logWriter)
        {
            XmlDocument packsDom = CItemHelper.CreateNewXmlDocument();
            packsDom.LoadXml("<AML/>");
            // Ordinal order gives the same import sequence on every machine; uppercase sorts
            // before lowercase, so Items/B.xml comes before Items/a.xml.
            foreach (string filePath in _iOWrapper.DirectoryGetFiles(solutionPath, "*.xml", SearchOption.AllDirectories).OrderBy(path => path, StringComparer.Ordinal))
            {
                // Only top-level AML/Item elements are taken; a file without any is logged as a
                // warning and skipped.
                XmlNodeList items = _iOWrapper.XmlDocumentLoad(filePath).SelectNodes("AML/Item");
                if (items.Count == 0)
                {
                    logWriter.WriteLine(GetMessage("WARNINGFileDoesnotHaveAnyItemsByNextXpathAMLItemFileIsSkipped", filePath));
                    continue;
                }
                foreach (XmlElement item in items)
                {
                    // Items are copied into the shared document, so file order and the order
                    // within each file are both kept.
                    XmlElement packItem = (XmlElement)packsDom.DocumentElement.AppendChild(packsDom.ImportNode(item, true));
                    packItem.SetAttribute("tempFullName", filePath);
                    // The keyed name falls back to the id attribute, or to an empty string when
                    // the item has neither a name nor an id.
                    packItem.SetAttribute("tempKeyName", item.SelectSingleNode("name")?.InnerText ?? item.GetAttribute("id"));
                }
            }
            return packsDom;
        }

        public IEnumerable<XmlDocument> GetItemsFromPackageDom(XmlDocument packsDom)
        {
            // Lazy: each Item becomes its own document only as the caller enumerates, which here
            // happens when ImportItems builds its list.
            foreach (XmlNode item in packsDom.SelectNodes("AML/Item"))
            {
                XmlDocument itemDom = CItemHelper.CreateNewXmlDocument();
                itemDom.AppendChild(itemDom.ImportNode(item, true));
                yield return itemDom;
            }
        }

        private void TryWriteReleaseData(string packageName, int status, SUImportContext importContext)
        {
            try
            {
                _itemHelper.WriteReleaseData(packageName, status, importContext.Release, importContext.Description);
            }
            catch (CItemException)
            {
                // the package definition may not exist when the failure came before it was made
            }
        }

        #endregion Import

        #region DB patches

        /// <summary>
        /// Reads the DB-update manifest (sample: Aras.Tools.SolutionUpgrade/samples/DBUpdate/DBUpdate.xml), records a
        /// DatabaseUpgrade item, then applies each patch file in order and records it as a
        /// DatabaseUpgradePatch of that item. Stops at the first failure.
        /// </summary>
        public void ApplyDBUpdateManifest(DBUpdateConfig config)
        {
            using (StreamWriter logWriter = _iOWrapper.FileAppendText(_context.LogFilePath))
            {
                // Every status line goes both to the log and to the status message.
                Action<string> status = text =>
                {
                    logWriter.WriteLine(text);
                    ShowMessage(_messagesFactory.GetStatusMessage(), text);
                };
                status(GetMessage("StartOfImportingDBPackages"));
                status(GetMessage("StartDateTime", DateTime.Now.ToString(CultureInfo.InvariantCulture)));
                try
                {
                    string error = CheckDBUpdateStart(config);
                    if (error != null)
                    {
                        // A failed precondition is thrown into the catch below, so it is reported
                        // like any other failure.
                        throw new InvalidOperationException(error);
                    }

                    XmlElement manifest = _iOWrapper.XmlDocumentLoad(config.DBUpdatedManifestFilePath).DocumentElement;
                    string release = manifest.GetAttribute("release");
                    // Each update element gives one patch. A missing or non-numeric order
                    // attribute makes int.Parse throw, which ends the run. OrderBy is stable, so
                    // patches with equal order keep their file order.
                    List<UpdateNode> updates = manifest.SelectNodes("update").Cast<XmlElement>().Select(node => new UpdateNode
                    {
                        UpNumber = node.GetAttribute("up_number"),
                        Name = node.GetAttribute("name"),
                        Order = int.Parse(node.GetAttribute("order"), CultureInfo.InvariantCulture),
                        Generation = node.GetAttribute("generation"),
                        SoftwareVersion = node.GetAttribute("software_version")
                    }).OrderBy(update => update.Order).ToList();
                    status(GetMessage("LoadedForUpgradeToRelease", config.DBUpdatedManifestFilePath, release));
                    status(GetMessage("ThereAreUpdates", updates.Count.ToString(CultureInfo.InvariantCulture)));

                    // The upgrade record is named by the manifest's file name; its id links every
                    // patch record below.
                    string upgradeId = ApplyOrFail("ErrorOfImportDatabaseUpgrade", string.Format(CultureInfo.InvariantCulture,
                        "<Item type='DatabaseUpgrade' action='add' doGetItem='0'><name>{0}</name><target_release>{1}</target_release><applied_by>{2}</applied_by></Item>",
                        SecurityElement.Escape(Path.GetFileName(config.DBUpdatedManifestFilePath)), SecurityElement.Escape(release), SecurityElement.Escape(config.ToolName)));
                    if (string.IsNullOrEmpty(upgradeId))
                    {
                        throw new InvalidOperationException(GetMessage("CouldNotGetAppliedUpdateId"));
                    }

                    foreach (UpdateNode update in updates)
                    {
                        status(GetMessage("StartOfImportingDBPatch", update.Name));
                        // The patch file's text is applied as AML as it stands.
                        ApplyOrFail("ErrorOfImportDBPatch", _iOWrapper.FileReadAllText(_iOWrapper.PathCombine(config.DBPatchesFolderPath, update.Name)));
                        // A patch is recorded only after it has been applied. A failure stops the
                        // loop and leaves the earlier patches applied and recorded.
                        ApplyOrFail("ErrorOfImportDatabaseUpgradePatch", string.Format(CultureInfo.InvariantCulture,
                            "<Item type='DatabaseUpgradePatch' action='add' doGetItem='0'><source_id>{0}</source_id><name>{1}</name><up_number>{2}</up_number>" +
                            "<sort_order>{3}</sort_order><patch_generation>{4}</patch_generation><software_version>{5}</software_version></Item>",
                            upgradeId, SecurityElement.Escape(update.Name), SecurityElement.Escape(update.UpNumber), update.Order,
                            SecurityElement.Escape(update.Generation), SecurityElement.Escape(update.SoftwareVersion)));
                        status(GetMessage("EndDateTime", DateTime.Now.ToString(CultureInfo.InvariantCulture)));
                        status(GetMessage("DBPatchImportedSuccessfully"));
                    }
                }
                catch (Exception ex)
                {
                    logWriter.WriteLine(GetMessage("DBPatchImportFailed"));
                    logWriter.WriteLine(ex.Message);
                    ShowMessage(_messagesFactory.GetErrorMessage(), GetMessage("DBPatchImportFailed") + Environment.NewLine + ex.Message);
                }
                // Printed after both success and failure.
                status(GetMessage("EndOfImportingDBPackages"));
            }
        }

        /// <summary>
        /// Null when the settings and the login allow a DB update; otherwise the reason. The login
        /// must be root, and root's identity must be a member of Super User.
        /// </summary>
        private string CheckDBUpdateStart(DBUpdateConfig config)
        {
            // The comparison ignores case, so Root or ROOT also pass.
            if (!string.Equals(_context.UserName, "root", StringComparison.OrdinalIgnoreCase))
            {
                return GetMessage("LoginNameIsNotRootCheckYourConfigFile", _context.UserName);
            }
            if (string.IsNullOrEmpty(config.DBUpdatedManifestFilePath))
            {
                return GetMessage("DBUpdatedManifestFilePathNotSpecifiedCheckYourConfigFile");
            }
            if (string.IsNullOrEmpty(config.DBPatchesFolderPath))
            {
                return GetMessage("DBPathesFolderPathNotSpecifiedCheckYourConfigFile");
            }
            // applyAML throws when no identity matches, so this null check only covers an answer
            // without an id; that throw reaches the catch in ApplyDBUpdateManifest.
            XmlNode superUser = _itemHelper.applyAML("<Item type='Identity' action='get' select='id'><name>Super User</name></Item>").SelectSingleNode("//Item/@id");
            if (superUser == null)
            {
                return GetMessage("DidNotGetExpectedIdResultForIdentityPossibleIssue", "Super User");
            }
            // Finds the identity aliased to the root user by nesting a User get inside source_id.
            XmlNode alias = _itemHelper.applyAML("<Item type='Alias' action='get' select='related_id'><source_id><Item type='User' action='get'><login_name>root</login_name></Item></source_id></Item>").SelectSingleNode("//Item/related_id/Item");
            // aliasId is null when root has no alias.
            string aliasId = alias?.Attributes["id"]?.Value;
            try
            {
                // Used only as an existence test: any answer means root's identity is a member of
                // Super User.
                _itemHelper.applyAML("<Item type='Member' action='get' select='id'><source_id>" + superUser.Value + "</source_id><related_id>" + aliasId + "</related_id></Item>");
            }
            catch (CItemException e) when (e.faultcode == 0)
            {
                // Fault 0 means no such membership; the message names the alias identity, or is
                // given null when there was none.
                return GetMessage("DidNotObtainExpectedRootSuperUserIdentityPossibleIssue", alias?.SelectSingleNode("name")?.InnerText);
            }
            return null;
        }

        /// <summary>
        /// Applies the AML and returns the id of the first item of the answer; a server fault
        /// becomes an exception carrying the given message.
        /// </summary>
        private string ApplyOrFail(string errorKey, string aml)
        {
            try
            {
                // Unlike the existence checks, any fault here becomes the failure, not just code
                // 0; an answer without an id gives null.
                return _itemHelper.applyAML(aml).SelectSingleNode("//Item/@id")?.Value;
            }
            catch (CItemException e)
            {
                throw new InvalidOperationException(GetMessage(errorKey, e.faultstring), e);
            }
        }

        #endregion DB patches

        #region Not supported (export)

        public XmlDocument GetSolutions2Xml() => throw new NotSupportedException();
        public Hashtable GenerateHashtableFromManifest(string manifestFile) => throw new NotSupportedException();
        public void ExportSolutions(SUExportContext exportContext, Hashtable selItemsTable) => throw new NotSupportedException();
        public void Cancel() => throw new NotSupportedException();
        public int ImportAllItemsFromDirectories(SUImportContext importContext) => throw new NotSupportedException();

        #endregion Not supported (export)

        private static void ShowMessage(Message message, string text)
        {
            // The text is set before Execute, which acts on the message object the factory
            // supplied.
            message.Text = text;
            message.Execute();
        }

        private static string GetMessage(string key, params string[] args)
        {
            return ResourceManager.ResourceManagerInstance.GetMessage(key, args);
        }
    }
}
