/*
 * Represents the whole request-provider configuration section. It holds a collection of provider
 * entries, each added with a "provider" element, plus one TCP keep-alive element at section level.
 */
using System.Collections.Generic;
using System.Configuration;
using System.Linq;

namespace Aras.Net.Configuration;

/// <summary>
/// The Aras/Net/RequestProvider section of a configuration file.
/// </summary>
public class RequestProviderSection : ConfigurationSection, IRequestProviderSection
{
    [ConfigurationProperty("providers")]
    [ConfigurationCollection(typeof(ProviderElement), AddItemName = "provider")]
    public ProviderElementCollection Providers => (ProviderElementCollection)this["providers"];

    [ConfigurationProperty("tcpKeepAlive")]
    public TcpKeepAliveElement TcpKeepAlive => (TcpKeepAliveElement)this["tcpKeepAlive"];

    /// <summary>
    /// Cast is lazy, so each enumeration walks the live collection in collection order.
    /// </summary>
    IEnumerable<IProvider> IRequestProviderSection.Providers => Providers.Cast<IProvider>();

    ITcpKeepAliveSection IRequestProviderSection.TcpKeepAlive => TcpKeepAlive;
}
