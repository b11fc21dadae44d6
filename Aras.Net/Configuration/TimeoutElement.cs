using System.Configuration;

namespace Aras.Net.Configuration;

/// <summary>
/// A timeout in milliseconds; 0 leaves the default.
/// </summary>
public class TimeoutElement : ConfigurationElement, ITimeoutSection, IReadWriteTimeoutSection
{
    [ConfigurationProperty("value", DefaultValue = 0)]
    public int Value => (int)this["value"];
}
