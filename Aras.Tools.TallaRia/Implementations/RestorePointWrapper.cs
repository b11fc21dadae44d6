/*
 * Persists a single RestorePoint as a JSON file at the workspace's fixed restore-point path, and
 * lets callers create, read, test for and delete it. It also removes the Git repositories recorded
 * for the modules in a restore point.
 */
using System;
using Aras.Tools.TallaRia.Extensions;
using Aras.Tools.TallaRia.Helpers;
using Aras.Tools.TallaRia.Interfaces;
using Aras.Tools.TallaRia.Models;

namespace Aras.Tools.TallaRia.Implementations
{
	public static class RestorePointWrapper
	{
		public static void Create(RestorePoint restorePoint)
		{
			// Any existing file is deleted first, so only the new restore point is left at the
			// path.
			FileManager.DeleteFile(QuameVanWorkspace.RestorePointFilePath);
			FileManager.SerializeToJsonFile(QuameVanWorkspace.RestorePointFilePath, restorePoint);
		}
		
		public static RestorePoint Get()
		{
			return FileManager.DeserializeFromJsonFile<RestorePoint>(QuameVanWorkspace.RestorePointFilePath);
		} 

		public static bool IsExists()
		{
			return FileManager.FileExists(QuameVanWorkspace.RestorePointFilePath);
		}

		public static void Remove()
		{
			FileManager.DeleteFile(QuameVanWorkspace.RestorePointFilePath);
		}

		public static OperationResult RemoveRepositories(RestorePoint restorePoint)
		{
			if (restorePoint == null)
				throw new ArgumentNullException("restorePoint");
			
			var result = new OperationResult();
			// The loop does not stop on a failed module. Each module's outcome is combined into
			// one result, so every recorded repository is attempted.
			foreach (var dataForRestoreModule in restorePoint.DataForRestoreModules)
			{
				IGitWrapper gitWrapper = new GitWrapper(dataForRestoreModule.GitRepositoryPath);
				result.CombineResult(gitWrapper.RemoveRepositoryIfNecessary(dataForRestoreModule.UsingOfGit)); 
			}

			return result;
		}
	}
}
