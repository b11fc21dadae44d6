using System.Security.Cryptography;
using System.Text;
using System.Xml;
using System.IO;

namespace Aras.Tools
{
	/// <summary>
	/// The private constructor keeps the class from being created; only its static members are
	/// used.
	/// </summary>
	class CommonMethods
	{
		private CommonMethods()
		{
		}
		
		/// <summary>
		/// Saves XML file.
		/// </summary>
		/// <param name="filePath">The path to the file.</param>
		/// <param name="xmlDoc">The XmlDocument the should be saved.</param>
		internal static void SaveToFile(string filePath, XmlDocument xmlDoc)
		{
			// Encoding.UTF8 writes a byte order mark, and false overwrites any existing file.
			using (var streamWriter = new StreamWriter(filePath, false, Encoding.UTF8))
			{
				// The XML declaration is omitted and each nesting level is indented by a single
				// space.
				var settings = new XmlWriterSettings {Indent = true, OmitXmlDeclaration = true, IndentChars = @" "};

				using (XmlWriter writer = XmlWriter.Create(streamWriter, settings))
				{
					xmlDoc.Save(writer);
				}
			}
		}
	}
}
