using System.Net.Http;

namespace Aras.Net;

/// <summary>
/// Creates <see cref="HttpClient"/> objects.
/// </summary>
public interface IHttpClientProvider
{
    HttpClient GetHttpClient();

    HttpClient GetHttpClient(HttpMessageHandler handler);

    HttpClient GetHttpClient(HttpMessageHandler handler, bool disposeHandler);
}
