/*
 * Binds the proxy element of a provider entry: a mode string, the proxy address as an unparsed
 * string, and a nested basic-authentication element holding the proxy credentials. All three are
 * kept in the ConfigurationElement property bag.
 */
using System.Configuration;

namespace Aras.Net.Configuration;

/// <summary>
/// Proxy settings: the address, the mode (Basic or Windows) and the basic credentials.
/// </summary>
public class ProxyElement : ConfigurationElement, IProxySection
{
    [ConfigurationProperty("modeProxy")]
    public string ModeProxy
    {
        get => (string)this["modeProxy"];
        set => this["modeProxy"] = value;
    }

    /// <summary>
    /// The address is not validated here; it is parsed only when a proxy object is built from it.
    /// </summary>
    [ConfigurationProperty("uri")]
    public string Uri
    {
        get => (string)this["uri"];
        set => this["uri"] = value;
    }

    [ConfigurationProperty("basicProxyAuthentication")]
    public BasicAuthenticationElement BasicProxyAuthentication
    {
        get => (BasicAuthenticationElement)this["basicProxyAuthentication"];
        set => this["basicProxyAuthentication"] = value;
    }

    IBasicAuthenticationSection IProxySection.BasicProxyAuthentication
    {
        get => BasicProxyAuthentication;
        // Assigning any IBasicAuthenticationSection other than a BasicAuthenticationElement throws
        // InvalidCastException.
        set => BasicProxyAuthentication = (BasicAuthenticationElement)value;
    }
}
