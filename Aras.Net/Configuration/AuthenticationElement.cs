/*
 * Maps the authentication element of a provider entry onto two configuration properties. One is a
 * free-text mode string and the other is a nested basic-authentication element, and both are
 * stored and read through the ConfigurationElement indexer under their attribute names.
 */
using System.Configuration;

namespace Aras.Net.Configuration;

/// <summary>
/// Authentication settings: the mode (Basic or Windows) and the basic credentials.
/// </summary>
public class AuthenticationElement : ConfigurationElement, IAuthenticationSection
{
    [ConfigurationProperty("modeAuthentication")]
    public string ModeAuthentication
    {
        get => (string)this["modeAuthentication"];
        set => this["modeAuthentication"] = value;
    }

    [ConfigurationProperty("basicAuthentication")]
    public BasicAuthenticationElement BasicAuthentication
    {
        get => (BasicAuthenticationElement)this["basicAuthentication"];
        set => this["basicAuthentication"] = value;
    }

    IBasicAuthenticationSection IAuthenticationSection.BasicAuthentication
    {
        get => BasicAuthentication;
        // The cast lets through only a BasicAuthenticationElement or null; any other
        // IBasicAuthenticationSection throws InvalidCastException.
        set => BasicAuthentication = (BasicAuthenticationElement)value;
    }
}
