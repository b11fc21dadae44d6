/*
 * Loads client certificates through Certificate.Load, either from a file or from a certificate
 * store; for files, a configured password first goes through ConfigDecryption.Decrypt.
 */
using System.Runtime.Versioning;
using System.Security.Cryptography.X509Certificates;
using Aras.Cryptography;
using Aras.Cryptography.Certificates;

namespace Aras.Net;

internal class CertificateLoader : ICertificateLoader
{
    [SupportedOSPlatform("windows")]
    public X509Certificate2 LoadFromFile(string filePath, string password = null)
    {
        // A null or empty password takes the overload without a password, so Decrypt is never
        // called.
        return string.IsNullOrEmpty(password)
            ? Certificate.Load(filePath)
            : Certificate.Load(filePath, ConfigDecryption.Decrypt(password));
    }

    public X509Certificate2 LoadFromStore(StoreName storeName, StoreLocation storeLocation, X509FindType findType, string findValue, bool validOnly)
    {
        return Certificate.Load(storeName, storeLocation, findType, findValue, validOnly);
    }
}
