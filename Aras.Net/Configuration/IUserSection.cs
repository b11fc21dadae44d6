/*
 * User credentials held as a name and password pair, both settable.
 */
namespace Aras.Net.Configuration
{
	public interface IUserSection
    {
        string Name { get; set; }

        string Password { get; set; }
    }
}
