/*
 * Holds a user name and password as plain string attributes of the user element, readable and
 * writable through the ConfigurationElement indexer.
 */
using System.Configuration;

namespace Aras.Net.Configuration;

/// <summary>
/// User name and password.
/// </summary>
public class UserElement : ConfigurationElement, IUserSection
{
    [ConfigurationProperty("name")]
    public string Name
    {
        get => (string)this["name"];
        set => this["name"] = value;
    }

    [ConfigurationProperty("password")]
    public string Password
    {
        get => (string)this["password"];
        set => this["password"] = value;
    }
}
