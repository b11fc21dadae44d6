/*
 * Loads the localized resource content of a package from its "resources" folder. An index file,
 * resources.config.xml, lists one file per language. A language file is chosen by a
 * case-insensitive match on the language name, with a fallback to the "neutral" entry. The chosen
 * file is then deserialized into a ContentResourceFile. If the index is absent, an empty
 * ContentResourceFile is returned instead of an error.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using Aras.Tools.TallaRia.Exceptions;
using Aras.Tools.TallaRia.Extensions;
using Aras.Tools.TallaRia.Interfaces;
using Aras.Tools.TallaRia.Models;
using Aras.Tools.TallaRia.Resources;

namespace Aras.Tools.TallaRia.Implementations
{
    internal class LanguageFileWrapper : ILanguageFileWrapper
    {
        private const string FileResourceName = "resources.config.xml";
        private const string DefaultLanguage = "neutral";
        private readonly string _packagePath;

        /// <summary>
        /// A null or empty package path is rejected at construction, so every later path built by
        /// GetFilePath has a root.
        /// </summary>
        internal LanguageFileWrapper(string packagePath)
        {
            if (string.IsNullOrEmpty(packagePath))
            {
                throw new ArgumentNullException(nameof(packagePath));
            }

            _packagePath = packagePath;
        }

        public ContentResourceFile GetContentResourceFile()
        {
            // Uses the current thread culture's two-letter name, e.g. "de" for German, as the
            // language key.
            var currentCulture = Thread.CurrentThread.CurrentCulture;
            return GetContentResourceFileByLanguage(currentCulture.TwoLetterISOLanguageName);
        }

        public ContentResourceFile GetContentResourceFileByLanguage(string language)
        {
            if (!ResourceExist(FileResourceName))
            {
                return new ContentResourceFile();
            }

            var languageFile = GetLanguageFileByLanguage(language);
            return XmlService.GetObjectFromXml<ContentResourceFile>(GetFilePath(languageFile.Path));
        }

        /// <summary>
        /// Both sides are upper-cased invariantly, so "DE" in the index matches a request for "de".
        /// An entry is skipped if its path is empty, and a matched entry whose file is missing also
        /// falls back to neutral.
        /// </summary>
        private LanguageFile GetLanguageFileByLanguage(string language)
        {
            var languageFiles = GetLanguageFiles();
            var languageFile = languageFiles.Files.FirstOrDefault(x =>
                x.Language.ToUpperInvariant() == language.ToUpperInvariant() && !string.IsNullOrEmpty(x.Path));

            if (languageFile == null || string.IsNullOrEmpty(languageFile.Path) ||
                !ResourceExist(languageFile.Path))
            {
                // This fallback cannot come back null: GetLanguageFiles has already thrown unless
                // this same first neutral entry exists and its file is present.
                languageFile =
                    languageFiles.Files.FirstOrDefault(x =>
                        x.Language.ToUpperInvariant() == DefaultLanguage.ToUpperInvariant());
            }

            return languageFile;
        }

        /// <summary>
        /// Throws when the index file is missing. It also throws when the index lacks a neutral
        /// entry or that entry's file does not exist, so every caller can rely on the neutral
        /// fallback.
        /// </summary>
        private LanguageFiles GetLanguageFiles()
        {
            LanguageFiles languageFiles;
            if (ResourceExist(FileResourceName))
            {
                languageFiles = XmlService.GetObjectFromXml<LanguageFiles>(GetFilePath(FileResourceName));

                var neutralLanguageFile =
                    languageFiles.Files.FirstOrDefault(x =>
                        x.Language.ToUpperInvariant() == DefaultLanguage.ToUpperInvariant());
                if (neutralLanguageFile == null || string.IsNullOrEmpty(neutralLanguageFile.Path) || !ResourceExist(neutralLanguageFile.Path))
                {
                    throw new QuameVanException(CommonResources.ReferenceFileNotContainNeutralLanguage);
                }
            }
            else
            {
                throw new QuameVanException(CommonResources.ResourceFileNotFoundI18N.GetStringByFormat(GetFilePath(FileResourceName)));
            }

            return languageFiles;
        }

        /// <summary>
        /// Every resource lives under &lt;packagePath&gt;/resources, e.g. "resources.config.xml"
        /// resolves to &lt;packagePath&gt;/resources/resources.config.xml.
        /// </summary>
        private string GetFilePath(string file)
        {
            return Path.Combine(this._packagePath, "resources", file);
        }

        private bool ResourceExist(string file)
        {
            return FileManager.FileExists(GetFilePath(file));
        }
    }
}
