using System.Security.Cryptography.X509Certificates;

namespace Aras.Net;

/// <summary>
/// Gives the client certificate for an address pattern.
/// </summary>
public interface IClientCertificateProvider
{
    /// <summary>
    /// When set, it is used for every pattern instead of the configured certificates.
    /// </summary>
    X509Certificate2 ExternalClientCertificate { get; set; }

    X509Certificate2 GetClientCertificate(string pattern, IClientCertificateSettingsProvider settingsProvider);
}
