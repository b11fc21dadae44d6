using System.Collections.Generic;
using Aras.Tools.TallaRia.Models;
using LibGit2Sharp;

namespace Aras.Tools.TallaRia.Interfaces
{
	/// <summary>
	/// Paths given to CommitChangesSelectively are relative. Reset takes a LibGit2Sharp ResetMode,
	/// and Hard also discards working-tree changes.
	/// </summary>
	internal interface IGitWrapper
	{
		/// <summary>
		/// Commit change on file system
		/// </summary>
		/// <param name="files">List of relative file path</param>
		string CommitChangesSelectively(IList<string> files);

		/// <summary>
		/// Revert last commit
		/// </summary>
		void RevertLastCommit();

		/// <summary>
		/// Revert commit
		/// </summary>
		/// <param name="commitSha">commit SHA</param>
		void RevertToCommit(string commitSha);

		/// <summary>
		/// Reset repository to a state
		/// </summary>
		/// <param name="mode">A value to select the reset action depending on what data must be updated</param>
		void Reset(ResetMode mode);

		/// <summary>
		/// Remove git repository
		/// </summary>
		/// <param name="shouldBeRemoved">Should be removed</param>
		OperationResult RemoveRepositoryIfNecessary(bool shouldBeRemoved);
	}
}
