namespace Aras.Tools.SolutionUpgrade
{
    public static class CConsts
    {
        /// <summary>
        /// Namespace bound to the i18n prefix when package files are searched for language codes.
        /// </summary>
        public const string I18NNameSpace = "urn:i18n";
    }
}
