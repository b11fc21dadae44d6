using System.Configuration;

namespace Aras.Net.Configuration;

/// <summary>
/// One header: name and value.
/// </summary>
public class HeaderElement : ConfigurationElement
{
    [ConfigurationProperty("name", IsRequired = true)]
    public string Name => (string)this["name"];

    [ConfigurationProperty("value")]
    public string Value => (string)this["value"];
}
