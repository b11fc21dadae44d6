/*
 * Wraps the certificate element of a provider entry and exposes it both as CertificateElement and,
 * through the explicit interface member, as ICertificateSection.
 */
using System.Configuration;

namespace Aras.Net.Configuration;

/// <summary>
/// Client certificate settings for one provider entry.
/// </summary>
public class ClientCertificateElement : ConfigurationElement, IClientCertificateSection
{
    [ConfigurationProperty("certificate")]
    public CertificateElement Certificate
    {
        get => (CertificateElement)this["certificate"];
        set => this["certificate"] = value;
    }

    ICertificateSection IClientCertificateSection.Certificate
    {
        get => Certificate;
        // Only a CertificateElement or null can be assigned; other implementations fail the cast.
        set => Certificate = (CertificateElement)value;
    }
}
