using LibGit2Sharp;
using Aras.Tools.TallaRia.Implementations;

namespace Aras.Tools.TallaRia.Helpers
{
	/// <summary>
	/// Decides whether the tool may keep its own backup repository at a code tree folder: only when
	/// the folder exists and no repository (the user's own) already holds it.
	/// </summary>
	internal static class GitHelper
	{
		internal static bool UsingOfGitRepository(string path)
		{
			return FileManager.DirectroryExists(path) && Repository.Discover(path) == null;
		}
	}
}
