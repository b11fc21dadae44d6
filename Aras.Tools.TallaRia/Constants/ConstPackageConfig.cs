/*
 * Vocabulary for package.config files: file names, the text markers used for references, element
 * names, and per-action lists of the elements allowed in each action. The lists reuse the element
 * constants, so renaming a constant updates every list. TypeExtensions, however, keys its type
 * lookup on literal strings, and those strings must stay equal to these names.
 */
namespace Aras.Tools.TallaRia.Constants
{
	internal static class ConstPackageConfig
	{
		#region Files
		internal const string FileName = "package.config";
		internal const string FileRefName = "package.ref";
		/// <summary>
		/// {0} receives the reference value, giving a one-element XML document such as &lt;package
		/// ref="x" /&gt;.
		/// </summary>
		internal const string TemplateContentPackageRef = @"<?xml version=""1.0"" encoding=""utf-8"" ?><package ref=""{0}"" />";
		#endregion Files

		#region Strings
		/// <summary>
		/// Marker pieces; @{ together with } is the wrapper that WrapInResourceTags puts around a
		/// string.
		/// </summary>
		internal const string DollarAndStartBrace = @"${";
		internal const string Dollar = @"$";
		internal const string StartBrace = "{";
		internal const string EndBrace = "}";
		internal const string AtAndStartBrace = "@{";
		internal const string DoubleQuotes = "\"";
		internal const string SingleQuote = "'";
		#endregion Strings

		#region Elements
		internal const string ElementInstallation = "installation";
		internal const string ElementProperty = "property";
		internal const string ElementDependencies = "dependencies";
		internal const string ElementLoadFile = "loadfile";
		internal const string ElementCopy = "copy";
		internal const string ElementDelete = "delete";
		internal const string ElementXmlPeek = "xmlpeek";
		internal const string ElementXmlPoke = "xmlpoke";
		internal const string ElementImport = "import";
		internal const string ElementImportLanguagePack = "import_language_pack";
		internal const string ElementImportDBPatchUpdate = "import_db_patch";
		internal const string ElementExec = "exec";
		internal const string ElementModule = "module";
		internal const string ElementIf = "if";
		internal const string ElementCustom = "custom";
		internal const string ElementApplication = "application";
		internal const string ElementInnovator = "innovator";
		internal const string ElementValidations = "validations";
		internal const string ElementEcho = "echo";
		internal const string ElementJsonPeek = "jsonpeek";
		internal const string ElementJsonPoke = "jsonpoke";
		internal const string ElementEncrypt = "encrypt";
		#endregion

		#region Symbols

		/// <summary>
		/// Characters allowed directly before and after a property name. The two sets differ only
		/// in brackets: '{' or '(' may precede a name, and '}' or ')' may follow it.
		/// </summary>
		internal static char[] AllowedSymbolBeforeProperty = new[] { ' ', ',', '<', '>', '=', '!', '+', '-', '/', '*', '{', '(' };
		internal static char[] AllowedSymbolAfterProperty = new[] { ' ', ',', '<', '>', '=', '!', '+', '-', '/', '*', '}', ')' };
		#endregion
 
		#region Functionality by element
		/// <summary>
		/// Install steps may use the file, XML, JSON, import, exec, if, echo and encrypt elements,
		/// but not custom or application.
		/// </summary>
		internal static readonly string[] ElementsForInstallModule = new[]
		{
			ElementLoadFile,
			ElementCopy,
			ElementDelete,
			ElementXmlPeek,
			ElementXmlPoke,
			ElementImport,
			ElementImportLanguagePack,
			ElementImportDBPatchUpdate,
			ElementExec,
			ElementIf,
			ElementEcho,
			ElementJsonPeek,
			ElementJsonPoke,
			ElementEncrypt
		};

		/// <summary>
		/// Custom-check elements are custom plus the peek, loadfile, exec, if, echo and encrypt
		/// elements; copy, delete, the pokes and the imports are absent.
		/// </summary>
		internal static readonly string[] ElementsForCustomCheck = new[]
		{
			ElementCustom,
			ElementLoadFile,
			ElementXmlPeek,
			ElementExec,
			ElementIf,
			ElementEcho,
			ElementJsonPeek,
			ElementEncrypt
		};

		/// <summary>
		/// The custom-check list with application added and echo removed.
		/// </summary>
		internal static readonly string[] ElementsForValidations = new[]
		{
			ElementApplication,
			ElementCustom,
			ElementLoadFile,
			ElementXmlPeek,
			ElementExec,
			ElementIf,
			ElementJsonPeek,
			ElementEncrypt
		};

		/// <summary>
		/// Only the peeks, if, loadfile and encrypt; exec is not included.
		/// </summary>
		internal static readonly string[] ElementsForUpdatePropertiesBeforeGitCommit = new[]
		{
			ElementXmlPeek,
			ElementIf,
			ElementLoadFile,
			ElementJsonPeek,
			ElementEncrypt
		};

		/// <summary>
		/// Only if plus xmlpoke, copy, delete and jsonpoke; no peeks and no exec.
		/// </summary>
		internal static readonly string[] ElementsForGetChangedFilesDuringInstallation = new[]
		{
			ElementIf,
			ElementXmlPoke,
			ElementCopy,
			ElementDelete,
			ElementJsonPoke
		};
		#endregion
	}
}
