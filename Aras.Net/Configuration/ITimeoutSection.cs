/*
 * Timeout setting exposed as a single read-only integer value.
 */
namespace Aras.Net.Configuration
{
	public interface ITimeoutSection
	{
		int Value { get; }
	}
}
