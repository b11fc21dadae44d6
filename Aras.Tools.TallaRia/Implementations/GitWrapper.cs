using System;
using System.Collections.Generic;
using System.IO;
using Aras.Tools.TallaRia.Constants;
using Aras.Tools.TallaRia.Extensions;
using Aras.Tools.TallaRia.Interfaces;
using Aras.Tools.TallaRia.Models;
using LibGit2Sharp;

namespace Aras.Tools.TallaRia.Implementations
{
	/// <summary>
	/// Backup repository in a code tree folder. The repository is created by the first commit, so
	/// building a wrapper only to remove a repository never creates one.
	/// </summary>
	internal class GitWrapper : IGitWrapper
	{
		private readonly string _repoPath;

		internal GitWrapper(string repoPath)
		{
			_repoPath = repoPath;
		}

		public string CommitChangesSelectively(IList<string> files)
		{
			if (!Repository.IsValid(_repoPath))
			{
				Repository.Init(_repoPath);
			}

			using (var repository = new Repository(_repoPath))
			{
				// Ignore rules of the code tree must not keep a changed file out of the backup.
				LibGit2Sharp.Commands.Stage(repository, files, new StageOptions { IncludeIgnored = true });
				// The first commit may be empty when every listed file is still to be created.
				Commit commit = repository.Commit(ConstGit.CommitMessage, Signature, Signature, new CommitOptions { AllowEmptyCommit = true });
				return commit.Sha;
			}
		}

		public void RevertLastCommit()
		{
			using (var repository = new Repository(_repoPath))
			{
				Revert(repository, repository.Head.Tip);
			}
		}

		public void RevertToCommit(string commitSha)
		{
			using (var repository = new Repository(_repoPath))
			{
				Revert(repository, repository.Lookup<Commit>(commitSha));
			}
		}

		public void Reset(ResetMode mode)
		{
			using (var repository = new Repository(_repoPath))
			{
				repository.Reset(mode, repository.Head.Tip);
			}
		}

		public OperationResult RemoveRepositoryIfNecessary(bool shouldBeRemoved)
		{
			var result = new OperationResult();
			if (!shouldBeRemoved)
			{
				return result;
			}

			var gitDirectory = new DirectoryInfo(Path.Combine(_repoPath, ConstGit.NameTypeFile));
			try
			{
				if (gitDirectory.Exists)
				{
					// Object files are written read-only, which blocks the delete on Windows.
					foreach (var file in gitDirectory.GetFiles("*", SearchOption.AllDirectories))
					{
						file.Attributes = FileAttributes.Normal;
					}

					gitDirectory.Delete(true);
				}
			}
			catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
			{
				Logger.Instance.WriteLog.Error(ex.Message);
				result.GetErrorFromException(ex);
			}

			return result;
		}

		private static Signature Signature => new Signature(ConstGit.NameBackupGit, ConstGit.EmailBackupGit, DateTimeOffset.Now);

		/// <summary>
		/// Applies the reverse of the commit to the working tree and index without committing it,
		/// so files the commit added are deleted and the others get their earlier content back.
		/// </summary>
		private static void Revert(Repository repository, Commit commit)
		{
			repository.Revert(commit, Signature, new RevertOptions { CommitOnSuccess = false });
		}
	}
}
