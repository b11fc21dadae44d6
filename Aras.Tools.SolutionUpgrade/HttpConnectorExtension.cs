/*
 * Server connection that can log in with a client certificate. Store location, store name and find
 * type are kept as enum names, defaulting to CurrentUser, My and FindBySubjectName, and only the
 * certificate constructor sets a find value. Login checks that value: without it the base login
 * runs unchanged. With it, the names are parsed, the certificate is looked up and set on the
 * request factory, and then the base login runs.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using Aras.IOM;
using Aras.IOM.OAuth;

namespace Aras.Tools.SolutionUpgrade
{
  public class HttpConnectorExtension : HttpServerConnection
  {
    public string CertificateStoreLocation { get; } = System.Security.Cryptography.X509Certificates.StoreLocation.CurrentUser.ToString();
    public string CertificateStoreName { get; } = System.Security.Cryptography.X509Certificates.StoreName.My.ToString();
    public string CertificateFindType { get; } = X509FindType.FindBySubjectName.ToString();

    /// <summary>
    /// Neither this constructor nor the token constructor sets a find value, so Login runs the
    /// plain base login for both.
    /// </summary>
    public HttpConnectorExtension(string innovatorServerUrl, string database, string userName, string password) : base(innovatorServerUrl, database, userName, password)
    {
    }

    public HttpConnectorExtension(string innovatorServerUrl, ITokenProvider tokenProvider, Aras.IOM.OAuth.ProtocolType protocolType) : base(innovatorServerUrl, tokenProvider, protocolType)
    {
    }

    public HttpConnectorExtension(string innovatorServerUrl, string database, string userName, string password, string certificateStoreLocation, string certificateStoreName,
                                  string certificateFindType, string certificateFindValue, bool certificateValidOnly)
                                  : base(innovatorServerUrl, database, userName, password)
    {
      this.CertificateStoreLocation = certificateStoreLocation;
      this.CertificateStoreName = certificateStoreName;
      this.CertificateFindType = certificateFindType;
      this.CertificateFindValue = certificateFindValue;
      this.CertificateValidOnly = certificateValidOnly;
    }

    public string CertificateFindValue { get; }

    public bool CertificateValidOnly { get; }

    public override Item Login()
    {
      if (string.IsNullOrEmpty(this.CertificateFindValue))
      {
        return base.Login();
      }

      // Enum.Parse is case-sensitive here and throws ArgumentException for a name outside the
      // enum, such as currentuser.
      var storeName = (System.Security.Cryptography.X509Certificates.StoreName)Enum.Parse(typeof(System.Security.Cryptography.X509Certificates.StoreName), this.CertificateStoreName);
      var storeLocation = (System.Security.Cryptography.X509Certificates.StoreLocation)Enum.Parse(typeof(System.Security.Cryptography.X509Certificates.StoreLocation), this.CertificateStoreLocation);
      var findType = (System.Security.Cryptography.X509Certificates.X509FindType)Enum.Parse(typeof(System.Security.Cryptography.X509Certificates.X509FindType), this.CertificateFindType);

      // The certificate is set before base.Login so the login request already carries it;
      // CertificateValidOnly is passed through to the lookup.
      RequestFactory.SetClientCertificate(CertificateUtils.FindCertificate(storeName, storeLocation, findType, this.CertificateFindValue, this.CertificateValidOnly));

      return base.Login();
    }
  }
}
