/*
 * Credentials settings, which wrap a single user section holding a name and password.
 */
namespace Aras.Net.Configuration
{
	public interface ICredentialsSection
    {
        IUserSection User { get; set; }
    }
}
