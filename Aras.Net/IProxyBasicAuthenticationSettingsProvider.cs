namespace Aras.Net;

/// <summary>
/// Supplies the credentials for basic proxy authentication.
/// </summary>
public interface IProxyBasicAuthenticationSettingsProvider
{
    string UserName { get; }

    string UserPassword { get; }
}
