using System.Configuration;

namespace Aras.Net.Configuration;

/// <summary>
/// The provider entries of the section, keyed by pattern, in configured order.
/// </summary>
public class ProviderElementCollection : ConfigurationElementCollection
{
    protected override ConfigurationElement CreateNewElement() => new ProviderElement();

    protected override object GetElementKey(ConfigurationElement element) => ((ProviderElement)element).Pattern;
}
