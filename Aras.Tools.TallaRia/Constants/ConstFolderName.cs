/*
 * Fixed folder names. Backup and Logs are capitalized and the others are lowercase, which matters
 * on case-sensitive file systems.
 */
namespace Aras.Tools.TallaRia.Constants
{
	internal static class ConstFolderName
	{
		internal const string FolderBackup = @"Backup";
		internal const string FolderLogs = @"Logs";
		internal const string FolderFiles = @"files";
		internal const string FolderImports = @"imports";
		internal const string FolderScripts = @"scripts";
		internal const string FolderResources = @"resources";
	}
}
