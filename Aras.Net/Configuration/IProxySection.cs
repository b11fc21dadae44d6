/*
 * Proxy settings made of a mode string, a URI and nested basic-authentication settings.
 */
namespace Aras.Net.Configuration
{
	public interface IProxySection
    {
		string ModeProxy { get; set; }

        string Uri { get; set; }

        IBasicAuthenticationSection BasicProxyAuthentication { get; set; }
    }
}
