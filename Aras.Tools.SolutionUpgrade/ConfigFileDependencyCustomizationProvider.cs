/*
 * Reads dependency overrides from an XML document, loaded once at construction from a file path or
 * a stream, and flattens them into a list. Every element named item anywhere in the document is a
 * source, identified by its id and type attributes. Each child element of it names one dependency
 * by its own id and type, and the child's element name decides whether that dependency is added or
 * removed.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;

namespace Aras.Tools.SolutionUpgrade
{
  public class ConfigFileDependencyCustomizationProvider : IDependencyCustomizationProvider
  {
    private readonly XmlDocument configuration;

    public ConfigFileDependencyCustomizationProvider(string configFilePath)
    {
      configuration = new XmlDocument();
      configuration.Load(configFilePath);
    }

    public ConfigFileDependencyCustomizationProvider(Stream embeddedConfig)
    {
      configuration = new XmlDocument();
      configuration.Load(embeddedConfig);
    }

    public IList<DependencyCustomization> GetDependencyCustomizations()
    {
      var result = new List<DependencyCustomization>();

      // A missing id or type attribute on any matched element throws a NullReferenceException, so
      // a partly valid file yields an exception rather than a partial list.
      var parentNodes = configuration.SelectNodes("//item").Cast<XmlElement>();
      foreach (var parentNode in parentNodes)
      {
        var parentId = parentNode.Attributes["id"].Value;
        var parentType = parentNode.Attributes["type"].Value;

        var dependencyNodes = parentNode.SelectNodes("*").Cast<XmlElement>();
        foreach (var dependencyNode in dependencyNodes)
        {
          var action = ParseAction(dependencyNode.Name);
          var dependencyId = dependencyNode.Attributes["id"].Value;
          var dependencyType = dependencyNode.Attributes["type"].Value;
          result.Add(new DependencyCustomization(parentType, parentId, dependencyType, dependencyId, action));
        }
      }

      return result;
    }

    private static CustomizationAction ParseAction(string action)
    {
      // Matching ignores case, so depends_on also counts; any other element name is treated as
      // Add.
      switch (action.ToUpperInvariant())
      {
        case "DEPENDS_ON": return CustomizationAction.Add;
        case "NOT_DEPENDS_ON": return CustomizationAction.Remove;
      default: return CustomizationAction.Add;
      }
    }
  }
}
