/*
 * Wraps a DefaultRequestProviderComponent in decorators, one for each settings provider the
 * context supplies plus one for a cookie container provider, and forwards every request call to
 * the outermost layer. The chain is built once in the constructor and never changes afterwards.
 * Each decorator receives the previous component, so layers added later sit further out: the
 * headers decorator, added last, receives a call first. ApplicationRequestProvider creates every
 * settings provider with new, so through it all seven settings-driven layers are present.
 */
using Aras.Net.Handlers;
using System;
using System.Net;
using System.Net.Http;

namespace Aras.Net;

/// <summary>
/// Provides handling for new implementations <see cref="IRequestProvider"/>.
/// </summary>
public class ConfigurableRequestProvider : IRequestProvider
{
    /// <summary>
    /// Outermost layer of the chain; all four request methods delegate to it.
    /// </summary>
    private readonly IRequestProvider _currentComponent;

    /// <summary>
    /// Initializes a new instance of the <see cref="ConfigurableRequestProvider"/> class.
    /// </summary>
    /// <param name="requestProviderContext">
    /// The <see cref="IRequestProviderContext"/> defines context for creating <see cref="IRequestProvider"/> object.
    /// </param>
    /// <exception cref="ArgumentNullException">
    /// <paramref name="requestProviderContext"/> is null.
    /// </exception>
    public ConfigurableRequestProvider(IRequestProviderContext requestProviderContext)
    {
        // Checked first because every later step reads properties of the context.
        if (requestProviderContext == null)
            throw new ArgumentNullException(nameof(requestProviderContext));

        // Innermost layer, which every decorator below wraps directly or indirectly.
        _currentComponent = new DefaultRequestProviderComponent();

        if (requestProviderContext.ClientCertificateSettingsProvider != null)
            _currentComponent = new ClientCertificateRequestProviderDecorator(_currentComponent, requestProviderContext);

        if (requestProviderContext.AuthenticationSettingsProvider != null)
            _currentComponent = new AuthenticationRequestProviderDecorator(_currentComponent, requestProviderContext);

        if (requestProviderContext.ProxyAuthenticationSettingsProvider != null)
            _currentComponent = new ProxyAuthenticationRequestProviderDecorator(_currentComponent, requestProviderContext);

        if (requestProviderContext.TimeoutSettingsProvider != null)
            _currentComponent = new TimeoutRequestProviderDecorator(_currentComponent, requestProviderContext);

        if (requestProviderContext.ReadWriteTimeoutSettingsProvider != null)
            _currentComponent = new ReadWriteTimeoutRequestProviderDecorator(_currentComponent, requestProviderContext);

        var cookieContainerProvider = requestProviderContext.CookieContainerProvider;
        // This layer alone is given a value instead of the context: the CookieContainer is read
        // once here and handed to the decorator.
        if (cookieContainerProvider != null)
            _currentComponent = new CookieContainerProviderDecorator(_currentComponent, cookieContainerProvider.CookieContainer);

        if (requestProviderContext.TcpKeepAliveSettingsProvider != null)
            _currentComponent = new TcpKeepAliveRequestProviderDecorator(_currentComponent, requestProviderContext);

        if (requestProviderContext.HeadersSettingsProvider != null)
            _currentComponent = new HeadersRequestProviderDecorator(_currentComponent, requestProviderContext);
    }

    /// <inheritdoc />
    public WebRequest GetWebRequest(Uri requestUri)
    {
        // Each call goes to the outermost layer, which passes it inward through the chain.
        return _currentComponent.GetWebRequest(requestUri);
    }

    /// <inheritdoc />
    public WebRequest GetWebRequest(WebRequest origin)
    {
        return _currentComponent.GetWebRequest(origin);
    }

    /// <inheritdoc />
    public HttpClientHandler GetWebRequestHandler(Uri requestUri)
    {
        return _currentComponent.GetWebRequestHandler(requestUri);
    }

    /// <inheritdoc />
    public HttpMessageHandler GetHttpMessageHandler(HttpMessageHandler handler)
    {
        return _currentComponent.GetHttpMessageHandler(handler);
    }
}
