using System;
using System.Collections.Generic;
using System.IO;
using Aras.Tools.TallaRia.Extensions;
using Aras.Tools.TallaRia.Interfaces;
using Aras.Tools.TallaRia.Models;

namespace Aras.Tools.TallaRia.Implementations
{
	/// <summary>
	/// Creates the listed folders in order and stops at the first one that can't be made.
	/// </summary>
	internal class DirectoryCreator : IDirectoryCreator
	{
		public OperationResult CreateDirectories(IList<string> directoriesList)
		{
			var result = new OperationResult();
			try
			{
				foreach (var directory in directoriesList)
				{
					FileManager.CreateDirectoryIfNotExists(directory);
				}
			}
			catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException || ex is ArgumentException || ex is NotSupportedException)
			{
				Logger.Instance.WriteLog.Error(ex.Message);
				result.GetErrorFromException(ex);
			}

			return result;
		}
	}
}
