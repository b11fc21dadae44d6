/*
 * Fixed Git values: a backup author name and email, the '.git' name, and a commit message.
 */
namespace Aras.Tools.TallaRia.Constants
{
	internal static class ConstGit
	{
		internal const string NameBackupGit = @"Backup Service";
		internal const string EmailBackupGit = @"backup@vendor.example";
		internal const string NameTypeFile = @".git";
		internal const string CommitMessage = @"Backup commit";
	}
}
