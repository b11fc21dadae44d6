/*
 * Pairs a language code with a name; Label gives "Name (Code)".
 */
namespace Aras.Tools.SolutionUpgrade.Interfaces
{
    public class LanguageInfo
    {
        public string Code { get; set; }
        public string Name { get; set; }
        public string Label => $"{Name} ({Code})";
    }
}
