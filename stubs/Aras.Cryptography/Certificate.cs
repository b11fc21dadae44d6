// Stand-in for the maker's Aras.Cryptography.Certificates.Certificate, for running here.
// Only the members Aras.Net calls; the work is done by .NET's own X509 classes.
using System;
using System.Globalization;
using System.Security.Cryptography.X509Certificates;

namespace Aras.Cryptography.Certificates;

/// <summary>
/// Loads certificates from a PKCS#12 file or from a certificate store.
/// </summary>
public static class Certificate
{
    public static X509Certificate2 Load(string filePath)
    {
        return Load(filePath, null);
    }

    public static X509Certificate2 Load(string filePath, string password)
    {
        return X509CertificateLoader.LoadPkcs12FromFile(filePath, password);
    }

    /// <summary>
    /// Exactly one certificate must match; none or several throw.
    /// </summary>
    public static X509Certificate2 Load(StoreName storeName, StoreLocation storeLocation, X509FindType findType, string findValue, bool validOnly)
    {
        if (findType == X509FindType.FindByThumbprint)
        {
            findValue = string.Concat(findValue.Split(':', '-'));
        }

        using var store = new X509Store(storeName, storeLocation);
        store.Open(OpenFlags.ReadOnly);
        var certificates = store.Certificates.Find(findType, findValue, validOnly);
        if (certificates.Count != 1)
        {
            throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture,
                "Finding certificate in {0}:{1} matched {2} certificates. A single match is required.", storeLocation, storeName, certificates.Count));
        }

        return certificates[0];
    }
}
