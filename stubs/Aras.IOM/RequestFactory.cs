// Stand-in for the PLM client library's request settings (Aras.IOM), for running here:
// holds the client certificate that the connection presents on its requests.
using System.Security.Cryptography.X509Certificates;

namespace Aras.IOM
{
    public class RequestFactory
    {
        internal X509Certificate2 ClientCertificate { get; private set; }

        public void SetClientCertificate(X509Certificate2 certificate)
        {
            ClientCertificate = certificate;
        }
    }
}
