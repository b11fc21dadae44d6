using System.Security.Cryptography.X509Certificates;
using Aras.Net.Configuration;

namespace Aras.Net;

/// <summary>
/// Supplies where the client certificate is loaded from.
/// </summary>
public interface IClientCertificateSettingsProvider
{
    CertificateSourceType? SourceType { get; }

    string AbsoluteFilePath { get; }

    string Password { get; }

    StoreLocation? StoreLocation { get; }

    StoreName? StoreName { get; }

    X509FindType? FindType { get; }

    string FindValue { get; }

    bool ValidOnly { get; }
}
