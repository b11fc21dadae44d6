/*
 * Distinguishes loading a certificate from a certificate store versus from a file.
 */
namespace Aras.Net.Configuration
{
	public enum CertificateSourceType
	{
		CertificateStore = 0,

		File = 1,
	}
}
