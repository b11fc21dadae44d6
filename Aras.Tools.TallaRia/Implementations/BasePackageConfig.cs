/*
 * Holds the path of a package config file and exposes the content resource file, read anew on each
 * access from the directory that contains that config.
 */
using System.IO;
using Aras.Tools.TallaRia.Models;

namespace Aras.Tools.TallaRia.Implementations
{
    internal class BasePackageConfig
    {
        protected readonly string ConfigPath;

        internal BasePackageConfig(string configPath)
        {
            ConfigPath = configPath;
        }

        protected ContentResourceFile ContentResourceFile =>
            new LanguageFileWrapper(PackagePath).GetContentResourceFile();

        private string PackagePath => Path.GetDirectoryName(ConfigPath);
    }
}
