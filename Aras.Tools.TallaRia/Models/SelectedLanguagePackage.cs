namespace Aras.Tools.TallaRia.Models
{
    /// <summary>
    /// A language pack of a module chosen for the installation; LanguagePackPath is a full path.
    /// </summary>
    public class SelectedLanguagePackage
    {
        public SelectedLanguagePackage(string moduleId, string languagePackPath, string code)
        {
            ModuleId = moduleId;
            LanguagePackPath = languagePackPath;
            Code = code;
        }

        public string ModuleId { get; }

        public string LanguagePackPath { get; }

        public string Code { get; }
    }
}
