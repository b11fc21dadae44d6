/*
 * Holds client-certificate settings, which wrap a single nested certificate section.
 */
namespace Aras.Net.Configuration
{
	public interface IClientCertificateSection
    {
        ICertificateSection Certificate { get; set; }
    }
}
