/*
 * Exposes the section-wide TCP keep-alive switch and its two timing values as read-only
 * attributes.
 */
using System.Configuration;

namespace Aras.Net.Configuration;

/// <summary>
/// TCP keep-alive settings; times are in milliseconds.
/// </summary>
public class TcpKeepAliveElement : ConfigurationElement, ITcpKeepAliveSection
{
    [ConfigurationProperty("enabled", DefaultValue = false)]
    public bool Enabled => (bool)this["enabled"];

    /// <summary>
    /// Both times default to 0 when the attribute is absent, just as Enabled defaults to false.
    /// </summary>
    [ConfigurationProperty("startTime", DefaultValue = 0)]
    public int StartTime => (int)this["startTime"];

    [ConfigurationProperty("packetsInterval", DefaultValue = 0)]
    public int PacketsInterval => (int)this["packetsInterval"];
}
