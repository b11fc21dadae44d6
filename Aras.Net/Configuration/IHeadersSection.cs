/*
 * Configured headers kept as a list of name/value pairs, so repeated names are possible.
 */
namespace Aras.Net.Configuration
{
	using System.Collections.Generic;

	public interface IHeadersSection
    {
        IList<KeyValuePair<string, string>> Headers { get; }
    }
}
