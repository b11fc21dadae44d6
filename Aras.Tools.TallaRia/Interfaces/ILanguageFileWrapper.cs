using Aras.Tools.TallaRia.Models;

namespace Aras.Tools.TallaRia.Interfaces
{
	/// <summary>
	/// Two lookups of the same resource content: one for the default language, one for a language
	/// the caller names.
	/// </summary>
	internal interface ILanguageFileWrapper
	{
		/// <summary>
		/// Gets <see cref="ContentResourceFile"/> by default language.
		/// </summary>
		/// <returns>Content of resource file.</returns>
		ContentResourceFile GetContentResourceFile();

		/// <summary>
		/// Gets <see cref="ContentResourceFile"/> by specified language.
		/// </summary>
		/// <returns>Content of resource file.</returns>
		ContentResourceFile GetContentResourceFileByLanguage(string language);
	}
}
