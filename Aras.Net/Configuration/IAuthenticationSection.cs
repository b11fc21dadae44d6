/*
 * Describes authentication settings as a mode string plus nested basic-authentication settings.
 */
namespace Aras.Net.Configuration
{
	public interface IAuthenticationSection
    {
        string ModeAuthentication { get; set; }

        IBasicAuthenticationSection BasicAuthentication { get; set; }
    }
}
