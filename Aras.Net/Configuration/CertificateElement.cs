/*
 * Describes where the client certificate comes from, as read-only configuration attributes: either
 * a file path with its password, or a store location, store name, find type and find value for a
 * store search. Nothing here opens a file or a store; the properties only return what the
 * configuration holds.
 */
using System.Configuration;
using System.Security.Cryptography.X509Certificates;

namespace Aras.Net.Configuration;

/// <summary>
/// Where the client certificate is: a file (with its password) or a store search.
/// </summary>
public class CertificateElement : ConfigurationElement, ICertificateSection
{
    [ConfigurationProperty("sourceType")]
    public CertificateSourceType? SourceType => (CertificateSourceType?)this["sourceType"];

    [ConfigurationProperty("absoluteFilePath")]
    public string AbsoluteFilePath => (string)this["absoluteFilePath"];

    [ConfigurationProperty("password")]
    public string Password => (string)this["password"];

    [ConfigurationProperty("storeLocation")]
    public StoreLocation? StoreLocation => (StoreLocation?)this["storeLocation"];

    [ConfigurationProperty("storeName")]
    public StoreName? StoreName => (StoreName?)this["storeName"];

    [ConfigurationProperty("findType")]
    public X509FindType? FindType => (X509FindType?)this["findType"];

    [ConfigurationProperty("findValue")]
    public string FindValue => (string)this["findValue"];

    /// <summary>
    /// Without the attribute, ValidOnly reads as false.
    /// </summary>
    [ConfigurationProperty("validOnly", DefaultValue = false)]
    public bool ValidOnly => (bool)this["validOnly"];
}
