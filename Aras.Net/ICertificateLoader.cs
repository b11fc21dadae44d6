using System.Security.Cryptography.X509Certificates;

namespace Aras.Net;

/// <summary>
/// Loads a certificate from a file or from a certificate store.
/// </summary>
internal interface ICertificateLoader
{
    X509Certificate2 LoadFromFile(string filePath, string password = null);

    X509Certificate2 LoadFromStore(StoreName storeName, StoreLocation storeLocation, X509FindType findType, string findValue, bool validOnly);
}
