/*
 * Holds the nested user element of a credentials block and exposes it as IUserSection; the
 * interface setter casts, so only a UserElement or null can be assigned.
 */
using System.Configuration;

namespace Aras.Net.Configuration;

/// <summary>
/// Wraps the user name and password.
/// </summary>
public class CredentialsElement : ConfigurationElement, ICredentialsSection
{
    [ConfigurationProperty("user")]
    public UserElement User
    {
        get => (UserElement)this["user"];
        set => this["user"] = value;
    }

    IUserSection ICredentialsSection.User
    {
        get => User;
        set => User = (UserElement)value;
    }
}
