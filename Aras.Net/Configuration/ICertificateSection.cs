/*
 * Describes how to locate one certificate, either as a file with a password or by searching a
 * store.
 */
namespace Aras.Net.Configuration
{
    using System.Security.Cryptography.X509Certificates;

    public interface ICertificateSection
    {
        /// <summary>
        /// Nullable, like the store fields, so a section may leave it unspecified.
        /// </summary>
        CertificateSourceType? SourceType { get; }

        string AbsoluteFilePath { get; }

        string Password { get; }

        StoreLocation? StoreLocation { get; }

        StoreName? StoreName { get; }

        X509FindType? FindType { get; }

        string FindValue { get; }

        bool ValidOnly { get; }
    }
}
