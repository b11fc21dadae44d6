namespace Aras.Net;

/// <summary>
/// Supplies the credentials for basic authentication.
/// </summary>
public interface IBasicAuthenticationSettingsProvider
{
    string UserName { get; }

    string UserPassword { get; }
}
