/*
 * Binds one provider entry of the request-provider section: an address pattern, the name of the
 * provider type to build, and nested elements for the client certificate, authentication, proxy,
 * two timeouts and headers. The concrete properties serve the configuration system, while the
 * explicit IProvider members hand out the same objects through interfaces. Timeout, read/write
 * timeout and headers are read-only. The other three also have setters that cast back to the
 * concrete element types and throw InvalidCastException for any other implementation.
 */
using System.Configuration;

namespace Aras.Net.Configuration;

/// <summary>
/// One provider entry: the pattern, the provider type and the settings for matching requests.
/// </summary>
public class ProviderElement : ConfigurationElement, IProvider
{
    /// <summary>
    /// An entry with no pattern attribute gets ".*".
    /// </summary>
    [ConfigurationProperty("pattern", DefaultValue = ".*")]
    public string Pattern
    {
        get => (string)this["pattern"];
        set => this["pattern"] = value;
    }

    /// <summary>
    /// The provider type is a type-name string; without the attribute it names
    /// Aras.Net.ConfigurableRequestProvider.
    /// </summary>
    [ConfigurationProperty("typeProvider", DefaultValue = "Aras.Net.ConfigurableRequestProvider")]
    public string TypeProvider
    {
        get => (string)this["typeProvider"];
        set => this["typeProvider"] = value;
    }

    [ConfigurationProperty("clientCertificate")]
    public ClientCertificateElement ClientCertificate
    {
        get => (ClientCertificateElement)this["clientCertificate"];
        set => this["clientCertificate"] = value;
    }

    [ConfigurationProperty("authentication")]
    public AuthenticationElement Authentication
    {
        get => (AuthenticationElement)this["authentication"];
        set => this["authentication"] = value;
    }

    [ConfigurationProperty("proxy")]
    public ProxyElement Proxy
    {
        get => (ProxyElement)this["proxy"];
        set => this["proxy"] = value;
    }

    [ConfigurationProperty("timeout")]
    public TimeoutElement Timeout => (TimeoutElement)this["timeout"];

    [ConfigurationProperty("readWriteTimeout")]
    public TimeoutElement ReadWriteTimeout => (TimeoutElement)this["readWriteTimeout"];

    [ConfigurationProperty("headers")]
    public HeadersElement HeadersSection => (HeadersElement)this["headers"];

    ITimeoutSection IProvider.Timeout => Timeout;

    /// <summary>
    /// The same TimeoutElement class backs both timeouts, so it must implement both ITimeoutSection
    /// and IReadWriteTimeoutSection.
    /// </summary>
    IReadWriteTimeoutSection IProvider.ReadWriteTimeout => ReadWriteTimeout;

    IHeadersSection IProvider.HeadersSection => HeadersSection;

    IClientCertificateSection IProvider.ClientCertificate
    {
        get => ClientCertificate;
        set => ClientCertificate = (ClientCertificateElement)value;
    }

    IAuthenticationSection IProvider.Authentication
    {
        get => Authentication;
        set => Authentication = (AuthenticationElement)value;
    }

    IProxySection IProvider.Proxy
    {
        get => Proxy;
        set => Proxy = (ProxyElement)value;
    }
}
