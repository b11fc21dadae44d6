using System.Net;

namespace Aras.Net;

/// <summary>
/// Supplies the cookie container used for requests.
/// </summary>
public interface ICookieContainerProvider
{
    CookieContainer CookieContainer { get; }
}
