namespace Aras.Net;

/// <summary>
/// Supplies the authentication mode for requests.
/// </summary>
public interface IAuthenticationSettingsProvider
{
    string AuthenticationType { get; }
}
