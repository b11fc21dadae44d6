/*
 * Returns WebRequests or HTTP handlers for a URI, an existing request or an inner handler.
 */
namespace Aras.Net
{
	using System;
	using System.Net;
	using System.Net.Http;

	public interface IRequestProvider
	{
		WebRequest GetWebRequest(Uri requestUri);

		WebRequest GetWebRequest(WebRequest origin);

		HttpClientHandler GetWebRequestHandler(Uri requestUri);

		HttpMessageHandler GetHttpMessageHandler(HttpMessageHandler handler);
	}

	/// <summary>
	/// Finds provider settings for a URI and builds a request provider from them.
	/// </summary>
	internal interface IRequestProviderFactory
	{
		IRequestProvider CreateInstanceForProvider(Configuration.IProvider provider, ICookieContainerProvider cookieContainerProvider);

		Configuration.IProvider GetProviderForUri(Uri requestUri);
	}
}
