/*
 * Basic-authentication settings, carrying a single nested credentials section.
 */
namespace Aras.Net.Configuration
{
	public interface IBasicAuthenticationSection
    {
        ICredentialsSection Credentials { get; set; }
    }
}
