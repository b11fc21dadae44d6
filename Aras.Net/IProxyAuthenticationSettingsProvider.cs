namespace Aras.Net;

/// <summary>
/// Supplies the proxy address and its authentication mode.
/// </summary>
public interface IProxyAuthenticationSettingsProvider
{
    string AuthenticationType { get; }

    string Uri { get; }
}
