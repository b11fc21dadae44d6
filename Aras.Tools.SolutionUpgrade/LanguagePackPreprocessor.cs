/*
 * Turns a language pack into a one-package import set inside a fresh temporary folder. The
 * constructor reads the pack's config file and asks the server which Language items apply. For
 * each XML file in the "xml" folder beside the config, it builds an AML document of edit items
 * that set translated property values, each item located by a where clause made from its source
 * node's attributes. These documents go into a Fixes folder under the package path, and the
 * manifest, with the package added, is saved beside them. Callers then read the manifest path,
 * manifest and package names, and Dispose removes the folder unless debug mode was requested.
 */
using Aras.Tools.SolutionUpgrade.Extensions;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;
using Aras.IOM;

namespace Aras.Tools.SolutionUpgrade
{
  public sealed class LanguagePackPreprocessor : IDisposable
  {
    private readonly IIOWrapper iOWrapper;
    private readonly ICItemHelper cItemHelper;
    /// <summary>
    /// Stays empty until CopyToTempDirectory runs, which happens only when a language pack path is
    /// given; Dispose and TempManifestFilePath both build on it.
    /// </summary>
    private string tempManifestDirectoryPath = String.Empty;
    /// <summary>
    /// Gains the package name only after its files were copied, so it stays empty when no pack path
    /// is given or copying fails.
    /// </summary>
    private List<string> tempPackagesNames = new List<string>();
    private const string manifestFileName = "imports.mf";
    /// <summary>
    /// Set only when a pack path is given; when true, Dispose leaves the temporary folder on disk.
    /// </summary>
    private bool LPDebug;
    /// <summary>
    /// The caller's manifest object, which gains the language pack package and is saved into the
    /// temporary folder; TempManifestFile exposes this same instance.
    /// </summary>
    private IManifestFile tempManifestFile;
    private const string packagePrefix = "LanguagePack_";
    /// <summary>
    /// Derived from the server's Innovator version; when true, edits of Property items also carry
    /// the current default_value, data_source and data_type values along with the translations.
    /// </summary>
    private readonly bool _needToHandleNullPropertyValues;

    /// <summary>
    /// Does all the work up front: with a non-empty pack path the temporary package is built at
    /// once, so a constructed instance is either empty or complete. The three dependencies are
    /// required even when no path is given.
    /// </summary>
    public LanguagePackPreprocessor(IIOWrapper iOWrapper, ICItemHelper cItemHelper, IManifestFile manifestFile,
        string LPPath, string LPPackage, bool LPDebug)
    {
      this.iOWrapper = iOWrapper ?? throw new ArgumentNullException(nameof(iOWrapper));
      this.cItemHelper = cItemHelper ?? throw new ArgumentNullException(nameof(cItemHelper));
      tempManifestFile = manifestFile ?? throw new ArgumentNullException(nameof(manifestFile));
      _needToHandleNullPropertyValues = cItemHelper.InnovatorVersion.NeedToHandleNullPropertyValues();

      // Without a path nothing is copied: no folder is created, the package list stays empty and
      // LPDebug stays false.
      if (string.IsNullOrEmpty(LPPath))
      {
        return;
      }

      this.LPDebug = LPDebug;
      try
      {
        CopyToTempDirectory(LPPath, LPPackage);
      }
      catch
      {
        // No instance reaches the caller, so the temporary folder is removed here.
        Dispose();
        throw;
      }
    }

    public string TempManifestFilePath =>
        iOWrapper.PathCombine(tempManifestDirectoryPath, manifestFileName);

    public IManifestFile TempManifestFile => tempManifestFile;

    public List<string> TempPackagesNames => tempPackagesNames;

    public void Dispose()
    {
      if (LPDebug)
        return;
      // The recursive delete removes the manifest and the package folders together.
      if (iOWrapper.DirectoryExists(tempManifestDirectoryPath))
        iOWrapper.DirectoryDelete(tempManifestDirectoryPath, true);
    }

    /// <summary>
    /// Picks a random "LanguagePack_"-prefixed name under the system temp path and retries until
    /// that name is not taken. It then creates the folder and returns its path.
    /// </summary>
    private string GetTemporaryDirectory()
    {
      string tempDirectory = String.Empty;
      do
      {
        tempDirectory = iOWrapper.PathCombine(
            iOWrapper.PathGetTempPath(), packagePrefix + iOWrapper.PathGetRandomFileName());
      } while (iOWrapper.DirectoryExists(tempDirectory));

      iOWrapper.DirectoryCreateDirectory(tempDirectory);
      return tempDirectory;
    }

    private void CopyToTempDirectory(string lpPath, string lpPackage)
    {
      // The folder must exist before the package path is derived from it and before anything is
      // written into it.
      tempManifestDirectoryPath = GetTemporaryDirectory();
      // The package folder is the Fixes folder under the path the manifest records for the
      // package, which is where the import looks for its files.
      string packageFolderPath = iOWrapper.PathCombine(
          ExportImportBase.GetPackagePath(tempManifestFile.AddPackage(lpPackage), tempManifestDirectoryPath), "Fixes");
      iOWrapper.DirectoryCreateDirectory(packageFolderPath);
      CopyLanguagePack(packageFolderPath, lpPath);
      // Recorded only after CopyLanguagePack succeeded; a failure throws before this point, and
      // the constructor's catch then removes the folder.
      tempPackagesNames.Add(lpPackage);
      tempManifestFile.AddPackage(lpPackage);
      // Saved last and into the temporary folder, so TempManifestFilePath names a manifest that
      // lists the new package.
      tempManifestFile.Save(TempManifestFilePath);
    }

    /// <summary>
    /// The config's itemtype elements choose which files and properties are used, and its languages
    /// element chooses which language attributes are read. Each chosen file becomes at most one AML
    /// file in packageFolderPath.
    /// </summary>
    private void CopyLanguagePack(string packageFolderPath, string languageConfigPath)
    {
      // A missing config throws FileNotFoundException with the resource text, e.g. "File not found
      // : lp.xml.".
      if (!iOWrapper.FileExists(languageConfigPath))
      {
        throw new FileNotFoundException(
            ResourceManager.ResourceManagerInstance.GetMessage("FileNotFound", languageConfigPath));
      }
      XmlDocument config = iOWrapper.XmlDocumentLoad(languageConfigPath);
      Dictionary<string, ArrayList> itemTypes = GetItemTypes(config.DocumentElement);
      Hashtable requestedLanguages = GetRequestedLanguages(config.DocumentElement);
      Dictionary<string, string> supportedLanguages = GetSupportedLanguages(requestedLanguages);

      string langFolder = iOWrapper.PathCombine(
          iOWrapper.PathGetDirectoryName(languageConfigPath), "xml");
      string[] langFilePathes = iOWrapper.DirectoryGetFiles(langFolder, "*.xml");
      foreach (string filePath in langFilePathes)
      {
        // The file name without extension is the item type, e.g. "Property.xml" gives "Property".
        string itemType = Path.GetFileNameWithoutExtension(filePath);
        // With no itemtype elements in the config, every file is processed; otherwise files for
        // unlisted types are skipped.
        if (itemTypes.Keys.Count > 0 && !itemTypes.ContainsKey(itemType))
        {
          continue;
        }

        // requestedProps is null when the type is not listed, which can happen only when no types
        // are listed; GetUpdateParameters treats null as every property.
        itemTypes.TryGetValue(itemType, out ArrayList requestedProps);

        XmlDocument langDoc = iOWrapper.XmlDocumentLoad(filePath);

        XmlDocument finalDoc = cItemHelper.Inn.newXMLDocument();
        finalDoc.LoadXml("<AML></AML>");
        int itemsCount = 0;

        foreach (XmlNode itemOfTypeNode in langDoc.SelectNodes("export/Item"))
        {
          var updateParamsLst = GetUpdateParameters(itemOfTypeNode, requestedProps, supportedLanguages);
          Dictionary<string, string> whereParameters = GetWhereParameters(itemOfTypeNode);
          Item item = cItemHelper.Inn.newItem(itemType, "edit");
          item.setAttribute("doGetItem", "0");
          string itemServerType = item.getType();
          // For Property items on versions that need it, the edit is marked with context_action
          // "lpimport". It is also given the server's current non-null values of three properties,
          // looked up with the same where parameters, so they are sent together with the
          // translations.
          if (_needToHandleNullPropertyValues && string.Equals("Property", itemServerType, StringComparison.Ordinal))
          {
            var criticalProperties = new string[] { "default_value", "data_source", "data_type" };
            item.setAttribute("context_action", "lpimport");
            var itemSpecialProperties = GetSystemPropertiesValueIfHave(
                itemOfTypeNode, whereParameters, criticalProperties);
            foreach (var property in criticalProperties)
            {
              var value = itemSpecialProperties.getProperty(property);
              // Only values the query returned are copied; a missing one is left unset on the
              // edit.
              if (value != null)
              {
                item.setProperty(property, value);
              }
            }
          }
          // An item is kept only when at least one language value is non-empty; empty attribute
          // values are skipped.
          bool itemHasPropertiesToBeUpdated = false;
          foreach (var updateParams in updateParamsLst)
          {
            foreach (var langProperty in updateParams.Value)
            {
              if (!string.IsNullOrEmpty(langProperty.Value))
              {
                // The third argument is the language code, so each translation is set as that
                // language's value of the property.
                item.setProperty(updateParams.Key, langProperty.Value, langProperty.Key);
                itemHasPropertiesToBeUpdated = true;
              }
            }
          }

          if (itemHasPropertiesToBeUpdated)
          {
            string where = string.Empty;

            // Joins the where parameters with AND in dictionary order. E.g. type "Life Cycle Map"
            // with {id: A1, name: A'B} gives [Life_Cycle_Map].id='A1' AND
            // [Life_Cycle_Map].name='A''B', because spaces in the type become underscores and
            // single quotes are doubled.
            foreach (KeyValuePair<string, string> pair in whereParameters)
            {
              if (!string.IsNullOrEmpty(where))
              {
                where += " AND ";
              }

              where += string.Format(CultureInfo.InvariantCulture, "[{0}].{1}='{2}'", itemType.Replace(' ', '_'), pair.Key, pair.Value.Replace("'", "''"));
            }

            item.setAttribute("where", where);
            // item.node belongs to another document, so it is deep-copied into finalDoc with
            // ImportNode before being appended.
            finalDoc.DocumentElement.AppendChild(finalDoc.ImportNode(item.node, true));
            itemsCount++;
          }
        }

        // A type whose items yielded no translations produces no output file.
        if (itemsCount >= 1)
        {
          string newPath = iOWrapper.PathCombine(packageFolderPath, itemType + ".xml");
          iOWrapper.FileWriteAllText(newPath, finalDoc.GetOuterXmlOsAgnostic());
        }
      }
    }

    /// <summary>
    /// Queries the server for the Property that matches whereParams, selecting only the listed
    /// properties that are not null. An error with faultcode 0 is swallowed and the error item
    /// itself is returned; any other fault is rethrown. The caller copies only the non-null values
    /// it finds in the result.
    /// </summary>
    private Item GetSystemPropertiesValueIfHave(XmlNode propertyNode, Dictionary<string, string> whereParams, string[] systemProperties)
    {
      Item res = cItemHelper.Inn.newItem("Property", "get");
      // With the three critical names this gives "default_value[is_not_null()],
      // data_source[is_not_null()], data_type[is_not_null()]".
      res.setAttribute("select", string.Join(", ", systemProperties.Select(propName => propName + "[is_not_null()]")));
      foreach (var kvp in whereParams)
      {
        res.setProperty(kvp.Key, kvp.Value);
      }

      try
      {
        res = res.apply();
        if (res.isError())
        {
          throw new CItemException(res);
        }
      }
      catch (CItemException ex)
      {
        if (ex.faultcode != 0)
        {
          throw;
        }
      }

      return res;
    }

    /// <summary>
    /// Lowercases the languages element's list attribute and maps each trimmed code to "_" plus
    /// that code, e.g. list="DE, fr" gives de to _de and fr to _fr. GetAttribute returns an empty
    /// string for a missing attribute, so a missing element or list yields an empty table, which
    /// GetSupportedLanguages reads as all languages.
    /// </summary>
    private static Hashtable GetRequestedLanguages(XmlNode config)
    {
      Hashtable requestedLanguages = new Hashtable();
      XmlElement langElem = (XmlElement)config.SelectSingleNode("languages");
      if (langElem != null)
      {
        string list = langElem.GetAttribute("list").ToLower(CultureInfo.InvariantCulture);
        if (!string.IsNullOrEmpty(list))
        {
          string[] suff = list.Split(',');
          foreach (string s in suff)
          {
            string lang = s.Trim();
            requestedLanguages[lang] = "_" + lang;
          }
        }
      }

      return requestedLanguages;
    }

    /// <summary>
    /// Fetches every Language item's code and suffix and keeps those whose code was requested, or
    /// all of them when none were requested. The result maps code to suffix, with an empty suffix
    /// when the item has none.
    /// </summary>
    private Dictionary<string, string> GetSupportedLanguages(Hashtable requestedLanguages)
    {
      Dictionary<string, string> supportedLanguages = new Dictionary<string, string>();
      var langq = cItemHelper.Inn.newItem("Language", "get");
      langq.setAttribute("select", "code,suffix");

      Item langItems = langq.apply();
      int count = langItems.getItemCount();
      for (int i = 0; i < count; i++)
      {
        Item lang = langItems.getItemByIndex(i);
        string code = lang.getProperty("code");
        if (requestedLanguages.ContainsKey(code) || requestedLanguages.Keys.Count == 0)
        {
          string suffix = lang.getProperty("suffix", String.Empty);
          supportedLanguages.Add(code, suffix);
        }
      }

      // Writes the server suffix back into the caller's table, replacing the "_" plus code value
      // for each kept code.
      foreach (string key in supportedLanguages.Keys)
      {
        requestedLanguages[key] = supportedLanguages[key];
      }

      return supportedLanguages;
    }

    /// <summary>
    /// Maps each itemtype element's name to its properties list, lowercased and split on commas,
    /// e.g. name="Property" with list="label" gives Property to [label]. A missing properties
    /// element or an empty list gives an empty list, read later as all properties, and a repeated
    /// name keeps the last element's list.
    /// </summary>
    private static Dictionary<string, ArrayList> GetItemTypes(XmlNode config)
    {
      Dictionary<string, ArrayList> itemTypes = new Dictionary<string, ArrayList>();
      foreach (XmlElement itemTypeElem in config.SelectNodes("itemtype"))
      {
        string itemTypeName = itemTypeElem.GetAttribute("name");
        XmlElement propertiesElem = (XmlElement)itemTypeElem.SelectSingleNode("properties");
        ArrayList itemTypeProperties = new ArrayList();
        if (propertiesElem != null)
        {
          string list = propertiesElem.GetAttribute("list").Trim().ToLower(CultureInfo.InvariantCulture);
          if (!string.IsNullOrEmpty(list))
          {
            itemTypeProperties = new ArrayList(list.Split(','));
          }
        }

        itemTypes[itemTypeName] = itemTypeProperties;
      }

      return itemTypes;
    }

    /// <summary>
    /// Builds property name to (language code to value) for one Item node. Each property child
    /// names its property in "__name" and is taken when there is no filter or the filter contains
    /// that name. Only attributes named after a supported code other than "en", in any case, are
    /// read, and properties with none are dropped. E.g. &lt;property __name="label" en="Part"
    /// de="Teil"/&gt; with en and de supported gives label to {de: Teil}.
    /// </summary>
    private static Dictionary<string, Dictionary<string, string>> GetUpdateParameters(
        XmlNode itemNode, IList requestedProps, Dictionary<string, string> supportedLanguages)
    {
      var updateParams = new Dictionary<string, Dictionary<string, string>>();
      foreach (XmlElement propertyNode in itemNode.SelectNodes("property"))
      {
        string propertyName = propertyNode.GetAttribute("__name");
        if (requestedProps == null ||
            requestedProps.Count <= 0 ||
            requestedProps.Contains(propertyName))
        {
          var langParams = new Dictionary<string, string>();
          foreach (string lang in supportedLanguages.Keys)
          {
            if (propertyNode.HasAttribute(lang) && !string.Equals(lang, "en", StringComparison.OrdinalIgnoreCase))
            {
              string propValue = propertyNode.GetAttribute(lang);
              langParams.Add(lang, propValue);
            }
          }

          if (langParams.Any())
          {
            updateParams.Add(propertyName, langParams);
          }
        }
      }

      return updateParams;
    }

    /// <summary>
    /// Every attribute of the Item node except keyed_name and type becomes a where condition keyed
    /// by attribute name, e.g. &lt;Item type="Property" id="A1" keyed_name="x"&gt; gives {id: A1}.
    /// </summary>
    private static Dictionary<string, string> GetWhereParameters(XmlNode itemNode)
    {
      var whereParameters = new Dictionary<string, string>();
      foreach (XmlAttribute attr in itemNode.Attributes)
      {
        string name = attr.Name;
        if (name != "keyed_name" && name != "type")
        {
          whereParameters.Add(name, attr.Value);
        }
      }
      return whereParameters;
    }
  }
}
