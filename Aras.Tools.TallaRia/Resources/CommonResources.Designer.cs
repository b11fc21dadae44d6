namespace Aras.Tools.TallaRia.Resources {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "18.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal class CommonResources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal CommonResources() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Aras.Tools.TallaRia.Resources.CommonResources", typeof(CommonResources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static string ApplicationFinished {
            get {
                return ResourceManager.GetString("ApplicationFinished", resourceCulture);
            }
        }
        
        internal static string ApplicationNotExist {
            get {
                return ResourceManager.GetString("ApplicationNotExist", resourceCulture);
            }
        }
        
        internal static string ApplicationShouldNotExist {
            get {
                return ResourceManager.GetString("ApplicationShouldNotExist", resourceCulture);
            }
        }
        
        internal static string ApplicationStarted {
            get {
                return ResourceManager.GetString("ApplicationStarted", resourceCulture);
            }
        }
        
        internal static string ApplicationValue {
            get {
                return ResourceManager.GetString("ApplicationValue", resourceCulture);
            }
        }
        
        internal static string CheckingCompatibilityModule {
            get {
                return ResourceManager.GetString("CheckingCompatibilityModule", resourceCulture);
            }
        }
        
        internal static string CheckingPackageFinished {
            get {
                return ResourceManager.GetString("CheckingPackageFinished", resourceCulture);
            }
        }
        
        internal static string CheckingPackageStarted {
            get {
                return ResourceManager.GetString("CheckingPackageStarted", resourceCulture);
            }
        }
        
        internal static string CommitMessageBackupCommit {
            get {
                return ResourceManager.GetString("CommitMessageBackupCommit", resourceCulture);
            }
        }
        
        internal static string ConfigurationFileContainsSystemProperties {
            get {
                return ResourceManager.GetString("ConfigurationFileContainsSystemProperties", resourceCulture);
            }
        }
        
        internal static string ConfigurationFileMissingByPath {
            get {
                return ResourceManager.GetString("ConfigurationFileMissingByPath", resourceCulture);
            }
        }
        
        internal static string CopyingFileFinished {
            get {
                return ResourceManager.GetString("CopyingFileFinished", resourceCulture);
            }
        }
        
        internal static string CopyingFileStarted {
            get {
                return ResourceManager.GetString("CopyingFileStarted", resourceCulture);
            }
        }
        
        internal static string CopyingFileTo {
            get {
                return ResourceManager.GetString("CopyingFileTo", resourceCulture);
            }
        }
        
        internal static string CustomCheckProperty {
            get {
                return ResourceManager.GetString("CustomCheckProperty", resourceCulture);
            }
        }
        
        internal static string CustomFinished {
            get {
                return ResourceManager.GetString("CustomFinished", resourceCulture);
            }
        }
        
        internal static string CustomStarted {
            get {
                return ResourceManager.GetString("CustomStarted", resourceCulture);
            }
        }
        
        internal static string DataNotSentToService {
            get {
                return ResourceManager.GetString("DataNotSentToService", resourceCulture);
            }
        }
        
        internal static string DeleteFileFinished {
            get {
                return ResourceManager.GetString("DeleteFileFinished", resourceCulture);
            }
        }
        
        internal static string DeleteFileStarted {
            get {
                return ResourceManager.GetString("DeleteFileStarted", resourceCulture);
            }
        }
        
        internal static string DeletingDirectory {
            get {
                return ResourceManager.GetString("DeletingDirectory", resourceCulture);
            }
        }
        
        internal static string DeletingFile {
            get {
                return ResourceManager.GetString("DeletingFile", resourceCulture);
            }
        }
        
        internal static string DirectoryNotExist {
            get {
                return ResourceManager.GetString("DirectoryNotExist", resourceCulture);
            }
        }
        
        internal static string EncryptFinished {
            get {
                return ResourceManager.GetString("EncryptFinished", resourceCulture);
            }
        }
        
        internal static string EncryptStarted {
            get {
                return ResourceManager.GetString("EncryptStarted", resourceCulture);
            }
        }
        
        internal static string ErrorCheckDependencyApplicationNotExistInnovatorDir {
            get {
                return ResourceManager.GetString("ErrorCheckDependencyApplicationNotExistInnovatorDir", resourceCulture);
            }
        }
        
        internal static string ErrorExecutingProcessSeeDetailsInOutputFile {
            get {
                return ResourceManager.GetString("ErrorExecutingProcessSeeDetailsInOutputFile", resourceCulture);
            }
        }
        
        internal static string ErrorGettingFeatureTree {
            get {
                return ResourceManager.GetString("ErrorGettingFeatureTree", resourceCulture);
            }
        }
        
        internal static string ErrorMsgDynamicClassName {
            get {
                return ResourceManager.GetString("ErrorMsgDynamicClassName", resourceCulture);
            }
        }
        
        internal static string ErrorMsgDynamicMethodName {
            get {
                return ResourceManager.GetString("ErrorMsgDynamicMethodName", resourceCulture);
            }
        }
        
        internal static string ErrorMsgInvalidArgumentExceptionPackageConfigPath {
            get {
                return ResourceManager.GetString("ErrorMsgInvalidArgumentExceptionPackageConfigPath", resourceCulture);
            }
        }
        
        internal static string ErrorNoClosingBrace {
            get {
                return ResourceManager.GetString("ErrorNoClosingBrace", resourceCulture);
            }
        }
        
        internal static string ErrorNoOpeningBrace {
            get {
                return ResourceManager.GetString("ErrorNoOpeningBrace", resourceCulture);
            }
        }
        
        internal static string ErrorNumberOfParametersIsNotEqualTo2 {
            get {
                return ResourceManager.GetString("ErrorNumberOfParametersIsNotEqualTo2", resourceCulture);
            }
        }
        
        internal static string ErrorNumberOfParametersIsNotEqualTo3 {
            get {
                return ResourceManager.GetString("ErrorNumberOfParametersIsNotEqualTo3", resourceCulture);
            }
        }
        
        internal static string ErrorParsingFunctionConfigFile {
            get {
                return ResourceManager.GetString("ErrorParsingFunctionConfigFile", resourceCulture);
            }
        }
        
        internal static string ErrorParsingPackageConfigFailedToDetermineFileVersion {
            get {
                return ResourceManager.GetString("ErrorParsingPackageConfigFailedToDetermineFileVersion", resourceCulture);
            }
        }
        
        internal static string ErrorProcessingLinesInCodeGenerator {
            get {
                return ResourceManager.GetString("ErrorProcessingLinesInCodeGenerator", resourceCulture);
            }
        }
        
        internal static string ErrorSourceFileDoesNotExistOrCouldNotBeFound {
            get {
                return ResourceManager.GetString("ErrorSourceFileDoesNotExistOrCouldNotBeFound", resourceCulture);
            }
        }
        
        internal static string ErrorTimeOutProgramExecution {
            get {
                return ResourceManager.GetString("ErrorTimeOutProgramExecution", resourceCulture);
            }
        }
        
        internal static string ErrorUnknownElementInTheFile {
            get {
                return ResourceManager.GetString("ErrorUnknownElementInTheFile", resourceCulture);
            }
        }
        
        internal static string ExceptionStackTrace {
            get {
                return ResourceManager.GetString("ExceptionStackTrace", resourceCulture);
            }
        }
        
        internal static string FailedToImportDBPatches {
            get {
                return ResourceManager.GetString("FailedToImportDBPatches", resourceCulture);
            }
        }
        
        internal static string FileExist {
            get {
                return ResourceManager.GetString("FileExist", resourceCulture);
            }
        }
        
        internal static string FileNotExist {
            get {
                return ResourceManager.GetString("FileNotExist", resourceCulture);
            }
        }
        
        internal static string FileNotExistOrContentsFileEqualValue {
            get {
                return ResourceManager.GetString("FileNotExistOrContentsFileEqualValue", resourceCulture);
            }
        }
        
        internal static string FileNotExistOrContentsFileNotEqualValue {
            get {
                return ResourceManager.GetString("FileNotExistOrContentsFileNotEqualValue", resourceCulture);
            }
        }
        
        internal static string FilePathIs {
            get {
                return ResourceManager.GetString("FilePathIs", resourceCulture);
            }
        }
        
        internal static string FileShouldNotExist {
            get {
                return ResourceManager.GetString("FileShouldNotExist", resourceCulture);
            }
        }
        
        internal static string FoundNodesMatchingPathExpression {
            get {
                return ResourceManager.GetString("FoundNodesMatchingPathExpression", resourceCulture);
            }
        }
        
        internal static string FoundNodesMatchingXPathExpression {
            get {
                return ResourceManager.GetString("FoundNodesMatchingXPathExpression", resourceCulture);
            }
        }
        
        internal static string FoundNodeWithPathExpression {
            get {
                return ResourceManager.GetString("FoundNodeWithPathExpression", resourceCulture);
            }
        }
        
        internal static string FoundNodeWithXPathExpression {
            get {
                return ResourceManager.GetString("FoundNodeWithXPathExpression", resourceCulture);
            }
        }
        
        internal static string ImportDBPatchFinished {
            get {
                return ResourceManager.GetString("ImportDBPatchFinished", resourceCulture);
            }
        }
        
        internal static string ImportDBPatchStarted {
            get {
                return ResourceManager.GetString("ImportDBPatchStarted", resourceCulture);
            }
        }
        
        internal static string ImportIntoDbFinished {
            get {
                return ResourceManager.GetString("ImportIntoDbFinished", resourceCulture);
            }
        }
        
        internal static string ImportIntoDbStarted {
            get {
                return ResourceManager.GetString("ImportIntoDbStarted", resourceCulture);
            }
        }
        
        internal static string ImportLanguagePackFinished {
            get {
                return ResourceManager.GetString("ImportLanguagePackFinished", resourceCulture);
            }
        }
        
        internal static string ImportLanguagePackStarted {
            get {
                return ResourceManager.GetString("ImportLanguagePackStarted", resourceCulture);
            }
        }
        
        internal static string IncompatibleVersionInnovator {
            get {
                return ResourceManager.GetString("IncompatibleVersionInnovator", resourceCulture);
            }
        }
        
        internal static string InnovatorComponentPathDoesNotExist {
            get {
                return ResourceManager.GetString("InnovatorComponentPathDoesNotExist", resourceCulture);
            }
        }
        
        internal static string InnovatorDBContainsAMLPackage {
            get {
                return ResourceManager.GetString("InnovatorDBContainsAMLPackage", resourceCulture);
            }
        }
        
        internal static string InnovatorDependenceFinished {
            get {
                return ResourceManager.GetString("InnovatorDependenceFinished", resourceCulture);
            }
        }
        
        internal static string InnovatorDependenceStarted {
            get {
                return ResourceManager.GetString("InnovatorDependenceStarted", resourceCulture);
            }
        }
        
        internal static string InnovatorDirDoesNotExist {
            get {
                return ResourceManager.GetString("InnovatorDirDoesNotExist", resourceCulture);
            }
        }
        
        internal static string InnovatorDirectoryMustContainsSubfolders {
            get {
                return ResourceManager.GetString("InnovatorDirectoryMustContainsSubfolders", resourceCulture);
            }
        }
        
        internal static string InnovatorFrameworkKeyNotFound {
            get {
                return ResourceManager.GetString("InnovatorFrameworkKeyNotFound", resourceCulture);
            }
        }
        
        internal static string SubscriberPackageIdNotSet {
            get {
                return ResourceManager.GetString("SubscriberPackageIdNotSet", resourceCulture);
            }
        }
        
        internal static string InstallationPackageFinished {
            get {
                return ResourceManager.GetString("InstallationPackageFinished", resourceCulture);
            }
        }
        
        internal static string InstallationPackageStarted {
            get {
                return ResourceManager.GetString("InstallationPackageStarted", resourceCulture);
            }
        }
        
        internal static string JsonPeekFinished {
            get {
                return ResourceManager.GetString("JsonPeekFinished", resourceCulture);
            }
        }
        
        internal static string JsonPeekStarted {
            get {
                return ResourceManager.GetString("JsonPeekStarted", resourceCulture);
            }
        }
        
        internal static string JsonPokeFinished {
            get {
                return ResourceManager.GetString("JsonPokeFinished", resourceCulture);
            }
        }
        
        internal static string JsonPokeStarted {
            get {
                return ResourceManager.GetString("JsonPokeStarted", resourceCulture);
            }
        }
        
        internal static string LoadFileFinished {
            get {
                return ResourceManager.GetString("LoadFileFinished", resourceCulture);
            }
        }
        
        internal static string LoadFileStarted {
            get {
                return ResourceManager.GetString("LoadFileStarted", resourceCulture);
            }
        }
        
        internal static string LoadingFile {
            get {
                return ResourceManager.GetString("LoadingFile", resourceCulture);
            }
        }
        
        internal static string MinToolRequired {
            get {
                return ResourceManager.GetString("MinToolRequired", resourceCulture);
            }
        }
        
        internal static string MsgArgumentsForImportEmpty {
            get {
                return ResourceManager.GetString("MsgArgumentsForImportEmpty", resourceCulture);
            }
        }
        
        internal static string MsgConfigFileMissing {
            get {
                return ResourceManager.GetString("MsgConfigFileMissing", resourceCulture);
            }
        }
        
        internal static string MsgCustomCheckFailed {
            get {
                return ResourceManager.GetString("MsgCustomCheckFailed", resourceCulture);
            }
        }
        
        internal static string MsgFail {
            get {
                return ResourceManager.GetString("MsgFail", resourceCulture);
            }
        }
        
        internal static string MsgInputPropertyCanNotBeNull {
            get {
                return ResourceManager.GetString("MsgInputPropertyCanNotBeNull", resourceCulture);
            }
        }
        
        internal static string MsgInstallationModuleNotExistInConfigFile {
            get {
                return ResourceManager.GetString("MsgInstallationModuleNotExistInConfigFile", resourceCulture);
            }
        }
        
        internal static string MsgNotFindFileForImport {
            get {
                return ResourceManager.GetString("MsgNotFindFileForImport", resourceCulture);
            }
        }
        
        internal static string MsgPackageEmpty {
            get {
                return ResourceManager.GetString("MsgPackageEmpty", resourceCulture);
            }
        }
        
        internal static string MsgPropertyNotExistInConfigFile {
            get {
                return ResourceManager.GetString("MsgPropertyNotExistInConfigFile", resourceCulture);
            }
        }
        
        internal static string MsgPropertyNotExistInInstallationModule {
            get {
                return ResourceManager.GetString("MsgPropertyNotExistInInstallationModule", resourceCulture);
            }
        }
        
        internal static string MsgSuccess {
            get {
                return ResourceManager.GetString("MsgSuccess", resourceCulture);
            }
        }
        
        internal static string MsgValueCannotNull {
            get {
                return ResourceManager.GetString("MsgValueCannotNull", resourceCulture);
            }
        }
        
        internal static string MsgValueCannotNullOrEmpty {
            get {
                return ResourceManager.GetString("MsgValueCannotNullOrEmpty", resourceCulture);
            }
        }
        
        internal static string MultipleMatchingNodesFoundForPathExpression {
            get {
                return ResourceManager.GetString("MultipleMatchingNodesFoundForPathExpression", resourceCulture);
            }
        }
        
        internal static string NoMatchingNodesFoundForPathExpression {
            get {
                return ResourceManager.GetString("NoMatchingNodesFoundForPathExpression", resourceCulture);
            }
        }
        
        internal static string NoMatchingNodesFoundForXPathExpression {
            get {
                return ResourceManager.GetString("NoMatchingNodesFoundForXPathExpression", resourceCulture);
            }
        }
        
        internal static string NoPropertyFound {
            get {
                return ResourceManager.GetString("NoPropertyFound", resourceCulture);
            }
        }
        
        internal static string OperationFailed {
            get {
                return ResourceManager.GetString("OperationFailed", resourceCulture);
            }
        }
        
        internal static string OperationSucceeded {
            get {
                return ResourceManager.GetString("OperationSucceeded", resourceCulture);
            }
        }
        
        internal static string PackageCanNotBeSetCurrentProgram {
            get {
                return ResourceManager.GetString("PackageCanNotBeSetCurrentProgram", resourceCulture);
            }
        }
        
        internal static string PackageExistsInWorkingDirectory {
            get {
                return ResourceManager.GetString("PackageExistsInWorkingDirectory", resourceCulture);
            }
        }
        
        internal static string PackageRefExistsInWorkingDirectory {
            get {
                return ResourceManager.GetString("PackageRefExistsInWorkingDirectory", resourceCulture);
            }
        }
        
        internal static string PleaseCheckTheValueOfTheProperty {
            get {
                return ResourceManager.GetString("PleaseCheckTheValueOfTheProperty", resourceCulture);
            }
        }
        
        internal static string PleaseUpdateTheInnovatorDirectoryParameter {
            get {
                return ResourceManager.GetString("PleaseUpdateTheInnovatorDirectoryParameter", resourceCulture);
            }
        }
        
        internal static string PleaseUpdateTheInnovatorDirectoryParameterIncorrectPath {
            get {
                return ResourceManager.GetString("PleaseUpdateTheInnovatorDirectoryParameterIncorrectPath", resourceCulture);
            }
        }
        
        internal static string ProgramExecutionFinished {
            get {
                return ResourceManager.GetString("ProgramExecutionFinished", resourceCulture);
            }
        }
        
        internal static string ProgramExecutionStarted {
            get {
                return ResourceManager.GetString("ProgramExecutionStarted", resourceCulture);
            }
        }
        
        internal static string ProgramStarting {
            get {
                return ResourceManager.GetString("ProgramStarting", resourceCulture);
            }
        }
        
        internal static string ReferenceFileNotContainNeutralLanguage {
            get {
                return ResourceManager.GetString("ReferenceFileNotContainNeutralLanguage", resourceCulture);
            }
        }
        
        internal static string Request {
            get {
                return ResourceManager.GetString("Request", resourceCulture);
            }
        }
        
        internal static string RequiredVersionInnovator {
            get {
                return ResourceManager.GetString("RequiredVersionInnovator", resourceCulture);
            }
        }
        
        internal static string ResourceFileNotFound {
            get {
                return ResourceManager.GetString("ResourceFileNotFound", resourceCulture);
            }
        }
        
        internal static string ResourceFileNotFoundI18N {
            get {
                return ResourceManager.GetString("ResourceFileNotFoundI18N", resourceCulture);
            }
        }
        
        internal static string Response {
            get {
                return ResourceManager.GetString("Response", resourceCulture);
            }
        }
        
        internal static string ThePackageContainsLanguagePacksThatRequireNonExistentLanguages {
            get {
                return ResourceManager.GetString("ThePackageContainsLanguagePacksThatRequireNonExistentLanguages", resourceCulture);
            }
        }
        
        internal static string ThePackageContainsLanguagePacksThatRequireProperties {
            get {
                return ResourceManager.GetString("ThePackageContainsLanguagePacksThatRequireProperties", resourceCulture);
            }
        }
        
        internal static string ThereIsNothingToValidate {
            get {
                return ResourceManager.GetString("ThereIsNothingToValidate", resourceCulture);
            }
        }
        
        internal static string ValidationsFinished {
            get {
                return ResourceManager.GetString("ValidationsFinished", resourceCulture);
            }
        }
        
        internal static string ValidationsStarted {
            get {
                return ResourceManager.GetString("ValidationsStarted", resourceCulture);
            }
        }
        
        internal static string VariableIsFoundInDB {
            get {
                return ResourceManager.GetString("VariableIsFoundInDB", resourceCulture);
            }
        }
        
        internal static string VariableNotFound {
            get {
                return ResourceManager.GetString("VariableNotFound", resourceCulture);
            }
        }
        
        internal static string VariableNotFoundOrNotEquals {
            get {
                return ResourceManager.GetString("VariableNotFoundOrNotEquals", resourceCulture);
            }
        }
        
        internal static string VariableShouldNotEqualValue {
            get {
                return ResourceManager.GetString("VariableShouldNotEqualValue", resourceCulture);
            }
        }
        
        internal static string VariableShouldNotExistInDb {
            get {
                return ResourceManager.GetString("VariableShouldNotExistInDb", resourceCulture);
            }
        }
        
        internal static string VersionInnovatorNotDefinedDataBase {
            get {
                return ResourceManager.GetString("VersionInnovatorNotDefinedDataBase", resourceCulture);
            }
        }
        
        internal static string XmlPeekContentShouldBeSetOnlyByOneAttribute {
            get {
                return ResourceManager.GetString("XmlPeekContentShouldBeSetOnlyByOneAttribute", resourceCulture);
            }
        }
        
        internal static string XmlPeekFinished {
            get {
                return ResourceManager.GetString("XmlPeekFinished", resourceCulture);
            }
        }
        
        internal static string XmlPeekOneOfTwoAttributesIsRequired {
            get {
                return ResourceManager.GetString("XmlPeekOneOfTwoAttributesIsRequired", resourceCulture);
            }
        }
        
        internal static string XmlPeekStarted {
            get {
                return ResourceManager.GetString("XmlPeekStarted", resourceCulture);
            }
        }
        
        internal static string XmlPokeAppendNodeFail {
            get {
                return ResourceManager.GetString("XmlPokeAppendNodeFail", resourceCulture);
            }
        }
        
        internal static string XmlPokeAttributeRequired {
            get {
                return ResourceManager.GetString("XmlPokeAttributeRequired", resourceCulture);
            }
        }
        
        internal static string XmlPokeContentShouldBeSetOnlyByOneAttribute {
            get {
                return ResourceManager.GetString("XmlPokeContentShouldBeSetOnlyByOneAttribute", resourceCulture);
            }
        }
        
        internal static string XmlPokeFinished {
            get {
                return ResourceManager.GetString("XmlPokeFinished", resourceCulture);
            }
        }
        
        internal static string XmlPokeOneOfTwoAttributesIsRequired {
            get {
                return ResourceManager.GetString("XmlPokeOneOfTwoAttributesIsRequired", resourceCulture);
            }
        }
        
        internal static string XmlPokeSetAttributeNameMissing {
            get {
                return ResourceManager.GetString("XmlPokeSetAttributeNameMissing", resourceCulture);
            }
        }
        
        internal static string XmlPokeSetAttributeTargetIsNotNode {
            get {
                return ResourceManager.GetString("XmlPokeSetAttributeTargetIsNotNode", resourceCulture);
            }
        }
        
        internal static string XmlPokeStarted {
            get {
                return ResourceManager.GetString("XmlPokeStarted", resourceCulture);
            }
        }
        
        internal static string XmlPokeTargetIsNotNode {
            get {
                return ResourceManager.GetString("XmlPokeTargetIsNotNode", resourceCulture);
            }
        }
        
        internal static string XmlPokeUnexpectedValueNode {
            get {
                return ResourceManager.GetString("XmlPokeUnexpectedValueNode", resourceCulture);
            }
        }
        
        internal static string XmlPokeValueIsInvalid {
            get {
                return ResourceManager.GetString("XmlPokeValueIsInvalid", resourceCulture);
            }
        }
        
        internal static string XmlPokeValueNotSpecified {
            get {
                return ResourceManager.GetString("XmlPokeValueNotSpecified", resourceCulture);
            }
        }
        
        internal static string XmlPokeValueSpecifiedTwice {
            get {
                return ResourceManager.GetString("XmlPokeValueSpecifiedTwice", resourceCulture);
            }
        }
        
        internal static string СonfigurationFileFailsVerification {
            get {
                return ResourceManager.GetString("СonfigurationFileFailsVerification", resourceCulture);
            }
        }
    }
}
