/*
 * Supplies a read/write timeout as one integer, read-only.
 */
namespace Aras.Net
{
	public interface IReadWriteTimeoutSettingsProvider
	{
		int ReadWriteTimeout { get; }
	}
}
