/*
 * Supplies a timeout as one read-only integer value.
 */
namespace Aras.Net
{
	public interface ITimeoutSettingsProvider
	{	
		int Timeout { get; }
	}
}
