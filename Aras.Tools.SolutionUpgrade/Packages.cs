/*
 * Builds a per-package cache of language codes used in XML files. ExtractLanguageCodesFromPackages
 * clears the cache, then scans each package folder recursively with files processed in parallel.
 * It collects the xml:lang values on child elements of Item elements, lowercases them and stores a
 * distinct array under the package name. The two GetUsed methods only read that cache, so they
 * return nothing until extraction has run.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Xml;

#nullable disable
#pragma warning disable 1591
namespace Aras.Tools.SolutionUpgrade
{
  public class LanguageCodesExtractor
  {
    private readonly IIOWrapper iOWrapper = new IOWrapper();
    private readonly Dictionary<string, string[]> languagesCache = new Dictionary<string, string[]>();

    public string[] GetUsedLanguagesByPackage(string packageName)
    {
      if (!this.languagesCache.TryGetValue(packageName, out string[] result))
      {
        // Unknown package names yield an empty array, not null.
        result = new string[] { };
      }
      return result;
    }

    public IEnumerable<string> GetUsedLanguagesByPackages(IEnumerable<string> packageNames)
    {
      // For example, packages with {en, de} and {de, fr} give de, en, fr.
      return packageNames.SelectMany(pkg => GetUsedLanguagesByPackage(pkg)).Distinct().OrderBy(x => x);
    }

    private static XmlNamespaceManager GetNamespaceManager(XmlDocument document)
    {
      var namespaceManager = new XmlNamespaceManager(document.NameTable);
      namespaceManager.AddNamespace("i18n", CConsts.I18NNameSpace);
      return namespaceManager;
    }

    public void ExtractLanguageCodesFromPackages(IEnumerable<Package> packages)
    {
      this.languagesCache.Clear();
      foreach (var package in packages)
      {
        // The ForEach body runs on several threads, so codes go into a ConcurrentBag rather than a
        // list.
        var languages = new ConcurrentBag<string>();
        Parallel.ForEach(this.iOWrapper.DirectoryGetFiles(package.FolderPath, "*.xml", SearchOption.AllDirectories), path =>
        {
          var document = this.iOWrapper.XmlDocumentLoad(path);
          foreach (var lang in document.SelectNodes("//Item/*/@xml:lang", GetNamespaceManager(document)).Cast<XmlNode>().Select(n => n.Value).Distinct())
          {
            // This check uses the raw value but the stored value is lowercased, so mixed-case
            // duplicates can pile up in the bag. The Distinct below removes them.
            if (!languages.Contains(lang))
            {
              languages.Add(lang.ToLowerInvariant());
            }
          }
        });

        // With duplicate package names, the first one's codes are kept; later scans of the same
        // name are discarded.
        if (!this.languagesCache.ContainsKey(package.Name))
        {
          this.languagesCache.Add(package.Name, languages.Distinct().ToArray());
        }
      }
    }
  }

  public class Package
  {
    public string Name { get; set; }
    public string FolderPath { get; set; }
  }
}
