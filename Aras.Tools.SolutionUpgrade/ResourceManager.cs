/*
 * Serves fixed English message templates by key through one shared instance.
 * ResourceManagerInstance creates that instance on first access and returns the same one
 * afterwards. The two GetMessage overloads look a key up in the private table, and the second also
 * fills the template's numbered placeholders from its arguments. The table is filled once when the
 * instance is built and is only read afterwards, so every caller sees the same texts.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Aras.Tools.SolutionUpgrade
{
  /// <summary>
  /// Internal, so only code in the same assembly reaches it, either through the static property or
  /// through the IResourceManager interface.
  /// </summary>
  internal class ResourceManager : IResourceManager
  {
    /// <summary>
    /// Null until the first read of ResourceManagerInstance, which stores the new instance here.
    /// </summary>
    private static IResourceManager resourceManagerInstance;
    /// <summary>
    /// Constructs the instance on the first call; later calls return that same object, so its
    /// message table is built only once.
    /// </summary>
    public static IResourceManager ResourceManagerInstance
    {
      get
      {
        if (resourceManagerInstance == null)
          resourceManagerInstance = new ResourceManager();
        return resourceManagerInstance;
      }
    }

    /// <summary>
    /// Returns the template unformatted with its placeholders intact, e.g. "From" gives
    /// "From:\t{0}". For an unknown key it returns null, because TryGetValue overwrites the
    /// empty-string start value with the default when the key is absent.
    /// </summary>
    public string GetMessage(string key)
    {
      string res = String.Empty;
      resourceMessages.TryGetValue(key, out res);
      return res;
    }

    /// <summary>
    /// A call with only a key binds to the first overload, so placeholders are filled only when at
    /// least one argument is passed. E.g. ("FileNotFound", "lp.xml") gives "File not found :
    /// lp.xml.". Unknown keys skip formatting and return null, as in the first overload.
    /// </summary>
    public string GetMessage(string key, params string[] args)
    {
      string res = String.Empty;
      // The string array is passed as the format's object array, so args[0] fills {0}, args[1]
      // fills {1}, and so on. A template with more placeholders than arguments makes string.Format
      // throw FormatException, while extra arguments are ignored.
      if (resourceMessages.TryGetValue(key, out res))
      {
        // Every argument is already a string, so the invariant culture does not change how the
        // arguments are inserted.
        res = string.Format(CultureInfo.InvariantCulture, res, args);
      }
      return res;
    }

    /// <summary>
    /// Keys are matched exactly and case-sensitively by the default string comparer, so a caller
    /// must spell a key exactly as listed. Templates use composite-format placeholders from {0} up
    /// to {6}, and literal tabs, CRLFs and runs of asterisks are returned as written. E.g.
    /// "ErrorMessageStringDetailCode" with ("s", "d", "0") puts "faultstring: s", "faultdetail: d"
    /// and "faultcode:   0" on separate CRLF-ended lines between two starred rules. Entries without
    /// placeholders come out the same through either overload.
    /// </summary>
    private readonly Dictionary<string, string> resourceMessages = new Dictionary<string, string>
                                                   {
                                                    { "UnableToGetPropertyForField", "Unable to get property {0} for field {1}" },
                                                    { "ItemsMustHaveTypeSet", "Items must have 'type' set" },
                                                    { "ErrorEmptyType", "Error - empty 'type'" },
                                                    { "ItemsMustHaveIdOrWhereSet", "Items must have 'id' or 'where' set" },
                                                    { "ErrorEmptyIdOrWhere", "Error - empty 'id' or 'where'" },                                                    
                                                    { "MessageCannotMergeItemIdType", "{0} Can't merge item {1} {2}" },
                                                    { "UnableToGetFileFromCompiledResource", " Unable to get '{0}' from compiled resource." },
                                                    { "UnableToGetFileFromCompiledResourceNotCompiledOrExist", " Unable to get '{0}' from compiled resource. Probably it's not compiled as resource or exist at all." },
                                                    { "FailedToGetConfigIdForItemTypeId", "Failed to get config_id for item (type={0}; id={1})" },
                                                    { "VersionMajorMinorRevision", "Version: {0}" },
                                                    { "FailedToGetUniquePropertiesForTheItemTypeError", "Failed to get unique properties for the ItemType '{0}. Error: {1}'" },
                                                    { "ItemNodeDoesnotHaveTypeAttribute", "Item node doesn't have type attribute" },
                                                    { "ErrorWhenTryingToBuildUniqueKeyForTypeRequiredPropertyDoesnotHaveAName", "Error when trying to build unique key for type {0}: required Property doesn't have a name" },
                                                    { "PropertyThatIsPartOfTheUniqueKeyForTypeIsNotPartOfTheResponse", "Property {0} that is part of the unique key for type {1} is not part of the response" },
                                                    { "UnableToFindACurrentVersionOfTheItemIDType", "Unable to find a current version of the item (ID='{0}'; Type='{1}')" },
                                                    { "CannotDetermineWhetherItemVersionableOrNot", "Can't determine whether item versionable or not" },
                                                    { "FailedLoginToInnovatorOriginalError", "Failed login to Innovator; original error: {0}" },
                                                    { "YouAreTryingToUseUtilityWithIncompatibleInnovatorVersion", "You are trying to use utility with incompatible Innovator major version: Innovator version {0}, min. supported major {1}, max. supported major {2}." },
                                                    { "UnableToGetLabelOfTypeItemType", " Unable to get label of {0} ItemType." },
                                                    { "CanInitGroupInPackageDefinition", " Can init group in PackageDefinition." },
                                                    { "StartOfReferenceChecking", "********** Start of reference checking ************" },
                                                    { "EndOfReferenceChecking", "************* End of reference checking ************" },
                                                    { "CheckingItemWithGetAction", "checking item with get action:{0}" },
                                                    { "ArrowRightWasObtainedFromServer", "-> was obtained from server" },
                                                    { "ArrowRightWasObtainedFromCache", "-> was obtained from cache" },
                                                    { "ThisItemTypeItemHasItemsWithReferencesOnNonExistingItems", "This {0} Item has items with references on non-existing items!" },
                                                    { "WasObtainedFromCache", "  was obtained from cache" },
                                                    { "WasObtainedFromServer", "  was obtained from server" },
                                                    { "UnableToGetDefinitionOfTypeName", "Unable to get definition of {0}: {1}" },
                                                    { "TypeAttributeIsMissing", "type attribute is missing" },
                                                    { "RelationshipsTagCanContainOnlyItemTagsButFoundName", "Relationships tag can contain only Item tags, but found {0}" },
                                                    { "RecurseCheck", "RecurseCheck" },
                                                    { "BadRelationTypeForType", "Bad Relation type {0} for {1}" },
                                                    { "BadPropertyNameNodeNameForType", "Bad property name {0} for type {1}" },
                                                    { "CheckingDataSourceReferenceToTheItemType", "checking <data_source> reference to the ItemType" },
                                                    { "CheckingDataSourceReferenceToListSequence", "checking <data_source> reference to list/sequence" },
                                                    { "CheckingForRelatedItems", "checking for related items" },
                                                    { "CheckingRelationshipTypeSourceIdRelatedId", "checking RelationshipType's source_id,related_id" },
                                                    { "BadRelNodeNameKeyedNameForNameNode", "Bad {0} {1} for {2}" },
                                                    { "CheckingGridsTypes", "checking Grids types" },
                                                    { "BadGridKeyedNameForNameNode", "Bad Grid {0} for {1}" },
                                                    { "RecurseCheckHasFailed", " Recurse check has failed." },
                                                    { "NotAbleToGetDBListForThisServer", "Not able to get DB list for this server" },
                                                    { " CannotAddInstanceOfDatabaseUpgradeItemType", "Can't add instance of databaseUpgrade ItemType." },
                                                    { "ItemWithActionAddMustHaveIdAndTypeSet", "Item with action \"add\" must have 'id' and 'type' set" },
                                                    { "ErrorEmptyIdOrType", "Error - empty 'id' or 'type'" },
                                                    { "ItemTypeIsNotVersionable", "Item type is not versionable" },                                              
                                                    { "ErrorItemTypeIsNotVersionable", "Error - item type is not versionable" },                                                    
                                                    { "UnableToToCheckWhetheItemIsLocked", "Unable to to check whether item is locked." },
                                                    { " UnableToGetDepencyLevelForRelationshipType", "Unable to get dependency level for RelationshipType." },
                                                    { "ErrorOfApplyingExportXsl", " Error of  applying export.xsl." },
                                                    { "UnableToGetPackagesMeta", "Unable to get packages meta.\r\n{0}" },
                                                    { "UnableToGetNamesOfPackages", "Unable to get names of packages." },
                                                    { "ItemHasNoType", "Item has no type" },
                                                    { "TheFollowingItemHasNoType", "The following item has no type - {0}" },
                                                    { "ItemHasNoID", "Item has no ID" },
                                                    { "TheFollowingItemHaNoIdAndCannotBeDeleted", "The following item has no id and can't be deleted - {0}" },
                                                    { "TypeOfRelationshipIsNotDefined", "Type of relationship is not defined" },
                                                    { "TypeOfRelationshipIsNotDefinedInTheAMLPortion", "Type of relationship is not defined in the AML portion: {0}" },
                                                    { "AllItemsOfTypeType", "all items of type [{0}]" },
                                                    { "UnableToFindIDOfTheRelatedItem", "Unable to find ID of the related item" },
                                                    { "FailedToProcessPropertiesOfTypeItemForItemType", "Failed to process properties of type 'Item' for ItemType '{0}'" },
                                                    { "WARNINGTheFollowingPortionOfTheAMLContainsUnresolvedReferenceThatWillBeTriedToResolveAtTheEndOfThePackageImport", "WARNING: The following portion of the AML \n{0}\ncontains unresolved reference that will be tried to resolve at the end of the package import" },
                                                    { "DELAYEDRESOLUTIONAapplyingAML", "DELAYED RESOLUTION: applying AML {0}" },
                                                    { "DELAYEDRESOLUTIONAapplyingAMLInplace", "DELAYED RESOLUTION in place for Item '{0}' with id '{1}' applying AML: {2}" },
                                                    { "DELAYEDRESOLUTIONInplace", "DELAYED RESOLUTION in place: Item '{0}' with id '{1}' is presented in current aml-batch" },
                                                    { "WrongFormatOfTheAMLThatContainsTag", "Wrong format of the AML that contains tag {0}" },
                                                    { "NodeForPackageNameDoesnotExistInTheManifestFile", "Node for package '{0}' doesn't exist in the manifest file" },
                                                    { "EnableToDeteminePathToPackageName", " Enable to detemine path to {0}." },
                                                    { "UnableToGetSolutionsFilesByPathInMfFileSolutionPath", " Unable to get solutions files by path in .mf file {0}" },
                                                    { "WARNINGFileDoesnotHaveAnyItemsByNextXpathAMLItemFileIsSkipped", "WARNING: File '{0}' doesn't have any items by next xpath : 'AML/Item'. File is skipped." },
                                                    { "UnableToLoadFileName", " Unable to load {0}" },
                                                    { "UnableToApplyBuildXsl", " Unable to apply build.xsl." },
                                                    { "ErrorOfBuildXsl", " Error of build.xsl." },
                                                    { "ImportWithMergeOptionPackageName", "       ****Import with merge option {0}****" },
                                                    { "ImportWithMergeOption", "       ****Import with merge option****" },
                                                    { "ImportPackageName", "       ****Import   {0}****" },
                                                    { "BuildingSolution", "Building  solution" },
                                                    { "AddingPackageDefinintionForPackageName", "Adding PackageDefinition for {0}" },
                                                    { "WARNINGImportingPackageNamePackageWarn", "WARNING (importing '{0}' package): {1}" },
                                                    { "ImportWasCanceledByUser", "Import was canceled by user" },
                                                    { "ProcessingActionKeyIdType", "Processing ({0}) {1}" },
                                                    { "FileFullNameFullName", "File full name '{0}'" },
                                                    { "ImportingKeyedNameTypeNumberOfCount", "Importing {0}  type {1}   {2}  of  {3}" },
                                                    { "PostActions", "Post actions" },
                                                    { "ItemSuccessfullySkippedKeyIdType", "Item successfully skipped {0}" },
                                                    { "DeleteSQLItemsOfThePackagePackageNameFromTheDatabase", "##### Delete SQL Items of the package '{0}' from the database #####" },
                                                    { "DoneDeletingSQLItemsOfThePackagePackageNameFromTheDatabase", "##### Done deleting SQL Items of the package '{0}' from the database #####" },
                                                    { "ErrorMessageMessage", "\t\t****ErrorMessage****\r\n{0}" },
                                                    { "WarningTryToResolve", "          ****Warning! Import of an item failed. Trying to resolve the error... ****\r\n       {0}" },
                                                    { "ItemSuccessfullyAppliedActionKeyIdType", "Item successfully applied({0}) {1}" },
                                                    { "AddingItemIntoPackageDefinitionWthIdAndType", "Adding item into PackageDefinition with id = {0} and type = {1}" },
                                                    { "GettingConfigIdOfVersionableItemIdType", "Getting config_id  of versionable item  id  {0} type {1}" },
                                                    { "ItemSuccessfullyAddedInPackdefinitionIdType", "Item successfully added in packdefinition  id  {0} type {1}" },
                                                    { "ItemAlreadyExistInPackdefinitionIdType", "Item already exist in packdefinition  id  {0} type {1}" },
                                                    { "DelayedResolutionOfUnresolvedReferences", "Delayed resolution of unresolved references ..." },
                                                    { "Completed", "completed" },
                                                    { "StartOfImportingPackages", "Start of importing packages" },
                                                    { "StartOfExecutionDateTime", "start of execution : {0}" },
                                                    { "UpdatingPackageNamePackageToInprogressReleaseStatus", "Updating '{0}' package to 'inprogress' release status" },
                                                    { "UpdatingPackageNamePackageToSuccessReleaseStatus", "Updating '{0}' package to success release status" },
                                                    { "UpdatingPackageNamePackageToFailedReleaseStatus", "Updating '{0}' package to failed release status" },
                                                    { "ImportPackagePackageNameFailedWithMessageUpdatingPackageNameToFailedReleaseStatus", "Import package '{0}' failed with message:\n\n{1}\nUpdating {2} to failed release status" },
                                                    { "ImportFailedWithMessage", "Import failed with message:\n\n{0}\nUpdating packages to failed release status." },
                                                    { "EndOfExecutionDateTime", "end of execution : {0}" },
                                                    { "ErrorMessageMessageEnd", "\r\n\t\t****ErrorMessage****\r\n{0}\r\n\t\t********************" },
                                                    { "ExportSolutionName", "         ****Export {0}****" },
                                                    { "ExportWasCanceledByUser", "Export was canceled by user" },
                                                    { "ItemIndexOfCountTypeNameKeyedName", "Item {0} of {1}: {2} - {3}" },
                                                    { "ItemIdKeyedNameTypeSuccessfullyExported", "Item id :{0}  keyed_name : {1}   type : {2} successfully exported" },
                                                    { "ErrorOfExportingItemIdKeyedNameType", "Error of exporting Item id :{0}  keyed_name : {1}    type : {2}" },
                                                    { "ErrorMessageStringDetailCode", "      ******Error message******\r\nfaultstring: {0}\r\nfaultdetail: {1}\r\nfaultcode:   {2}\r\n     **********************" },
                                                    { "ErrorMessageStringDetailCodeAML", "      ******Error message******\r\nfaultstring: {0}\r\nfaultdetail: {1}\r\nfaultcode:   {2}\r\nfaultAML:\r\n{3}\r\n     **********************" },
                                                    { "faultAMLMessage", "faultAML:\r\n{0}" },
                                                    { "ErrorMessageStringDetailCodeAbortCurrentExportOfSolutionName", "          ****ErrorMessage****\r\nfaultstring: {0}\r\nfaultdetail :{1}\r\nfaultcode: {2}\r\n          *******************\r\n\r\n  Abort current export of {3} ?" },
                                                    { "ThereAreReferencesToUnknownPackagesThatWereRemovedDuringTheExportOfThePackageSolutionNameSeeLogFileForMoreDetailsSearchForWordsRemovedRefError", "There are references to unknown packages that were removed during the export of the package '{0}'.\nSee log file for more details (search for words '{1}')" },
                                                    { "From", "From:\t{0}" },
                                                    { "To", "To:\t{0}" },
                                                    { "Reason", "Reason:\t{0}" },
                                                    { "ExportingReferencedItemsFromPackageName", "Exporting referenced items from '{0}'" },
                                                    { "TheDatabaseContainsNoPackageDefinitionsPleaseSelectAnotherDatabaseAndTryAgain", "The database contains no package definitions. Please select another database and try again" },
                                                    { "ExportingPackagePackageName", "Exporting package {0}" },
                                                    { "EmptyDependencyPackageMessage", "Name of 'dependson' package can't be 'null' or empty" },
                                                    { "ThereIsACircularDependencyOnPackagePackageName", "There is a circular dependency on package '{0}'" },
                                                    { "OneOfImportedPackagesDependsOnThePackagePackageNameThatNeitherImportedInThisSessionNorExistsInTheDatabase", "One of imported packages depends on the package '{0}' that neither imported in this session nor exists in the database" },
                                                    { "ThePackageAlreadyContainsThePackageElementWithNameAndIdButOfDifferentTypeDBTypeGroupIdBeingImportedTypeGroupId", "The package '{0}' already contains the PackageElement with name='{1}' and id='{2}' but of different type: DB - type='{3}', group_id='{4}';   being imported - type='{5}', group_id='{6}'" },
                                                    { "ReferencedElementDoesnotHaveElementNameSet", "Referenced element doesn't have '{0}' set" },
                                                    { "FailedToFindReferencedElementsForPackagePackageName", " Failed to find referenced elements for package '{0}'" },
                                                    { "ErrorMessageFailedToFindReferencedElementsForPackageName","{0}; Failed to find referenced elements for package '{1}'" },
                                                    { "FailsToInitSolutionToPackageDefinitionPackageName", " Fails to init solution to PackageDefinition: {0}" },
                                                    { "ItemOfTypeWithIdIsNotAddedAsAReferencedElementForPackageBecauseTheItemWasNotFoundInTheTargetDatabase", "Item of type '{0}' with id '{1}' is not added as a referenced element for package '{2}' because the item was not found in the target database" },
                                                    { "RemovedReferenceTypeReason", "The item contains a reference to an item of type that belongs to an unknown package (i.e. neither a core package nor a package that the package depends on)" },
                                                    { "RemovedReferenceRelationshipReason", "The item contains a reference to an relationship item that belongs to an unknown package (i.e. neither a core package nor a package that the package depends on)" },
                                                    { "RemovedReferenceItemReason", "The item contains a reference to an item that belongs to an unknown package (i.e. neither a core package nor a package that the package depends on)" },
                                                    { "ServerErrorRequestResponse", "Server error\r\n\r\nRequest (formatted):\r\n{0}\r\n\r\nResponse (formatted):\r\n{1}" },
                                                    { "FileNotFound","File not found : {0}."},
                                                    { "StartOfImportingDBPackages","Start of importing DB packages."},
                                                    { "StartDateTime","Start time: {0}" },
                                                    { "LoginNameIsNotRootCheckYourConfigFile","Login name is not root. It is '{0}'. Check your config file."},
                                                    { "DBUpdatedManifestFilePathNotSpecifiedCheckYourConfigFile","DB updated manifest file path was not specified. Check your config file." },
                                                    { "DBPathesFolderPathNotSpecifiedCheckYourConfigFile", "DB patches folder path was not specified. Check your config file."},
                                                    { "UserTypeIsNotAdminPossibleIssue","User type is not admin. It is {0} Possible IR-005481 customer support issue"},
                                                    { "DidNotObtainExpectedRootSuperUserIdentityPossibleIssue","Did not obtain expected root super user identity. Got {0} instead. Possible IR-005481 customer support issue"},
                                                    { "DidNotGetExpectedIdResultForIdentityPossibleIssue","Did not get expected id result for {0} identity. Possible IR-005481 customer support issue"},
                                                    { "LoadedForUpgradeToRelease","Loaded [{0}] for upgrade to release [{1}]."},
                                                    { "ThereAreUpdates","There are {0} updates."},
                                                    { "StartOfImportingDBPatch","Start of importing '{0}' DB patch."},
                                                    { "ErrorOfImportDBPatch","Error of import DB patch\r\n{0}"},
                                                    { "EndDateTime","End time: {0}"},
                                                    { "CouldNotGetAppliedUpdateId","Could not get applied update id."},
                                                    { "ErrorOfImportDatabaseUpgradePatch","Error of import 'DatabaseUpgradePatch' item\r\n{0}" },
                                                    { "DBPatchImportedSuccessfully","DB patch imported successfully."},
                                                    { "DBPatchImportFailed","DB patch import failed."},
                                                    { "EndOfImportingDBPackages","End of importing DB packages."},
                                                    { "ErrorOfImportDatabaseUpgrade","Error of import 'DatabaseUpgrade' item\r\n{0}"},
                                                    { "Request","Request (formatted):\r\n{0}"},
                                                    { "Response","Response (formatted):\r\n{0}"},
                                                    { "TryToBatchAML","Try to execute AMLs in AML batch mode..." },
                                                    { "TryToBatchAMLSuccess","AML successfully applied in AML batch mode:\r\n   AML batch time: {0}\r\n   Resolve dependencies time: {1}" },
                                                    { "TryToBatchAMLFailed","Error of import in AML batch mode:\r\n {0}" },
                                                    { "TryToExecuteAMLOneByOne","Try to execute AML one by one..."},
                                                    { "AMLBatchCheckDependenciesWarning","Error of check dependencies in AML batch mode:\r\n {0}"},
                                                    { "TryToResolveAMLBatchCheckDependencies","Trying to resolve AML dependencies in AML batch mode..."}
                                                  };    
  }
}
