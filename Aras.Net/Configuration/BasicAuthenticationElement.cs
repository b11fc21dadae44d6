/*
 * Links the basic-authentication element to its nested credentials element, exposed both as the
 * concrete type for the configuration system and as ICredentialsSection.
 */
using System.Configuration;

namespace Aras.Net.Configuration;

/// <summary>
/// Holds the credentials used for basic authentication.
/// </summary>
public class BasicAuthenticationElement : ConfigurationElement, IBasicAuthenticationSection
{
    [ConfigurationProperty("credentials")]
    public CredentialsElement Credentials
    {
        get => (CredentialsElement)this["credentials"];
        set => this["credentials"] = value;
    }

    ICredentialsSection IBasicAuthenticationSection.Credentials
    {
        get => Credentials;
        // Assigning any other ICredentialsSection implementation throws InvalidCastException.
        set => Credentials = (CredentialsElement)value;
    }
}
