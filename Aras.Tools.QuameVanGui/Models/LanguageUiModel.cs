/*
 * Mutable row for one language choice: label, code, path, a checked flag, and an enabled flag that
 * defaults to true.
 */
namespace Aras.Tools.QuameVanGui.Models
{
    public class LanguageUiModel
    {
        public string Label { get; set; }

        public string Code { get; set; }

        public string Path { get; set; }

        public bool IsChecked { get; set; }

        public bool IsEnabled { get; set; } = true;
    }
}
