/*
 * Attaches a client certificate to web requests and to both kinds of HTTP handler. The certificate
 * is looked up through the context's certificate provider by pattern and certificate settings.
 * Each Apply reads the certificate once and does nothing when the lookup returns null.
 */
using System.Net;
using System.Net.Http;
using System.Security.Cryptography.X509Certificates;

namespace Aras.Net.Handlers;

/// <summary>
/// Adds the client certificate configured (or set) for the pattern.
/// </summary>
internal class ClientCertificateRequestProviderDecorator : RequestProviderDecorator
{
    private readonly IRequestProviderContext _context;

    internal ClientCertificateRequestProviderDecorator(IRequestProvider component, IRequestProviderContext context) : base(component)
    {
        _context = context;
    }

    private X509Certificate2 Certificate =>
        _context.ClientCertificateProvider.GetClientCertificate(_context.Pattern, _context.ClientCertificateSettingsProvider);

    protected override void Apply(WebRequest request)
    {
        var certificate = Certificate;
        // Only HttpWebRequest has a ClientCertificates collection, so other WebRequest kinds are
        // left untouched.
        if (certificate != null && request is HttpWebRequest httpWebRequest)
        {
            httpWebRequest.ClientCertificates.Add(certificate);
        }
    }

    protected override void Apply(HttpClientHandler handler)
    {
        var certificate = Certificate;
        if (certificate != null)
        {
            handler.ClientCertificates.Add(certificate);
        }
    }

    protected override void Apply(SocketsHttpHandler handler)
    {
        var certificate = Certificate;
        if (certificate != null)
        {
            // The HttpClientHandler path adds to the existing collection, but this path replaces
            // SslOptions.ClientCertificates with a collection holding just this certificate.
            handler.SslOptions.ClientCertificates = new X509CertificateCollection { certificate };
        }
    }
}
