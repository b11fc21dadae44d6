using System.Collections.Generic;

namespace Aras.Net;

/// <summary>
/// Supplies the headers added to requests.
/// </summary>
public interface IHeadersSettingsProvider
{
    IList<KeyValuePair<string, string>> Headers { get; }
}
