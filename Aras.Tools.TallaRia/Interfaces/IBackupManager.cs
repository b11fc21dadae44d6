using System.Collections.Generic;
using Aras.Tools.TallaRia.Models;

namespace Aras.Tools.TallaRia.Interfaces
{
	/// <summary>
	/// Two backup routes. The Git repository records only the listed changed paths and can restore
	/// them. The zip archive stores whole directories and has no restore declared here.
	/// </summary>
	internal interface IBackupManager
	{
		/// <summary>
		/// Back up code tree changes to Git repository.
		/// </summary>
		/// <param name="gitDirectoryPath">Path to directory with Git repository</param>
		/// <param name="changedPaths">List of paths to changed files and directories</param>
		OperationResult BackUpChangedCodeTreeToGit(string gitDirectoryPath, IList<string> changedPaths);
		
		/// <summary>
		/// Restore code tree changes from Git repository.
		/// </summary>
		/// <param name="gitDirectoryPath">Path to directory with Git repository</param>
		/// <param name="changedFiles">List of paths to changed files</param>
		OperationResult RestoreCodeTreeFromGit(string gitDirectoryPath, IList<string> changedFiles);

		/// <summary>
		/// Back up code tree to zip archive.
		/// </summary>
		/// <param name="backupDirectories">List of paths to codetree directories</param>
		/// <param name="backupArchivePath">Path to zip archive</param>
		OperationResult BackupCodeTreeToArchive(IList<string> backupDirectories, string backupArchivePath);
	}
}
