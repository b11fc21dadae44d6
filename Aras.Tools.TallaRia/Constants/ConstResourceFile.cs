/*
 * The kinds a resource property may have, given twice: as lowercase strings ('string', 'file',
 * 'directory', 'url', 'password') and as an enum in the same order.
 */
namespace Aras.Tools.TallaRia.Constants
{
	public static class ConstResourceFile
	{
		#region Types
		internal const string TypeText = "string";
		internal const string TypeFile = "file";
		internal const string TypeDirectory = "directory";
		internal const string TypeUrl = "url";
		internal const string TypePassword = "password";

		public enum ConstResourceTypeProperty
		{
			String,
			File,
			Directory,
			Url,
			Password
		}
		#endregion Types
	}
}
