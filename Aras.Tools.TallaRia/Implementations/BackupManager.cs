/*
 * Backs up and restores code trees either through git or through a zip archive. The git methods
 * turn absolute changed paths into paths relative to the repository before handing them to
 * GitWrapper. Every method returns an OperationResult that carries the logged error. Only
 * LibGit2Sharp exceptions are caught on the git route, and only IO and access exceptions on the
 * archive route.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Aras.Tools.TallaRia.Extensions;
using Aras.Tools.TallaRia.Interfaces;
using Aras.Tools.TallaRia.Models;
using LibGit2Sharp;

namespace Aras.Tools.TallaRia.Implementations
{
	/// <summary>
	/// The git route commits the changed paths as they are before the install; the restore commits
	/// them as the install left them and reverts that commit. The archive route zips whole
	/// directories, each under its own folder name.
	/// </summary>
	internal class BackupManager : IBackupManager
	{
		public OperationResult BackUpChangedCodeTreeToGit(string gitDirectoryPath, IList<string> changedPaths)
		{
			var result = new OperationResult();
			try
			{
				IGitWrapper gitWrapper = new GitWrapper(gitDirectoryPath);
				// The commit id is used only in the log line.
				var sha = gitWrapper.CommitChangesSelectively(GetRelativePaths(gitDirectoryPath, changedPaths));
				Logger.Instance.WriteLog.Info("Code tree {0} backed up to git, commit {1}".GetStringByFormat(gitDirectoryPath, sha));
			}
			catch (LibGit2SharpException ex)
			{
				Logger.Instance.WriteLog.Error(ex.Message);
				result.GetErrorFromException(ex);
			}

			return result;
		}

		public OperationResult RestoreCodeTreeFromGit(string gitDirectoryPath, IList<string> changedFiles)
		{
			var result = new OperationResult();
			try
			{
				IGitWrapper gitWrapper = new GitWrapper(gitDirectoryPath);
				// The revert acts on the commit made just before it, so these two calls must stay
				// in this order with nothing committing in between.
				gitWrapper.CommitChangesSelectively(GetRelativePaths(gitDirectoryPath, changedFiles));
				gitWrapper.RevertLastCommit();
				Logger.Instance.WriteLog.Info("Code tree {0} restored from git".GetStringByFormat(gitDirectoryPath));
			}
			catch (LibGit2SharpException ex)
			{
				Logger.Instance.WriteLog.Error(ex.Message);
				result.GetErrorFromException(ex);
			}

			return result;
		}

		public OperationResult BackupCodeTreeToArchive(IList<string> backupDirectories, string backupArchivePath)
		{
			var result = new OperationResult();
			try
			{
				FileManager.CreateDirectoryIfNotExists(Path.GetDirectoryName(backupArchivePath));
				// Create mode opens a new file, so an archive already at this path makes the open
				// fail with an IOException, which the catch below reports.
				using (ZipArchive archive = ZipFile.Open(backupArchivePath, ZipArchiveMode.Create))
				{
					// Directories that do not exist are skipped without a warning.
					foreach (var directory in backupDirectories.Where(FileManager.DirectroryExists))
					{
						var directoryName = new DirectoryInfo(directory).Name;
						foreach (var file in Directory.GetFiles(directory, "*", SearchOption.AllDirectories))
						{
							// For example, directory C:\Inst\Innovator and file
							// C:\Inst\Innovator\Client\a.js give the entry
							// "Innovator/Client/a.js"; backslashes become forward slashes for zip
							// entry names.
							archive.CreateEntryFromFile(file, Path.Combine(directoryName, Path.GetRelativePath(directory, file)).Replace('\\', '/'));
						}
					}
				}

				Logger.Instance.WriteLog.Info("Code tree backed up to {0}".GetStringByFormat(backupArchivePath));
			}
			catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
			{
				Logger.Instance.WriteLog.Error(ex.Message);
				result.GetErrorFromException(ex);
			}

			return result;
		}

		private static IList<string> GetRelativePaths(string gitDirectoryPath, IList<string> paths)
		{
			// Each path is made relative to the repository root, the form that
			// CommitChangesSelectively receives.
			return paths.Select(path => Path.GetRelativePath(gitDirectoryPath, path)).ToList();
		}
	}
}
