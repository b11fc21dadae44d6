/*
 * Says whether a file set is used for copying or for deletion.
 */
namespace Aras.Tools.TallaRia.Models
{
	internal enum FileSetType
	{
		CopyFileSet,
		DeleteFileSet
	}
}
