using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using System.Text.RegularExpressions;
using Aras.Net.Configuration;

namespace Aras.Net;

/// <summary>
/// Provides handling for pairs of contexts in the config which determine which implementation <see cref="IRequestProvider"/> should be used for a URI.
/// </summary>
public class ApplicationRequestProvider
: 
    IRequestProviderFactory,
    IHttpMessageHandlerProvider,
    IHttpClientProvider,
    IDisposable
{
    /// <summary>
    /// Compiles constructors for the configured provider types and orders the providers for URI
    /// matching.
    /// </summary>
    private static class DataProvider
    {
        /// <summary>
        /// Builds a delegate that calls the constructor with each element of args cast to the
        /// matching parameter type. A wrong count or type fails when the delegate runs, not when it
        /// is compiled.
        /// </summary>
        private static ObjectActivator<T> GetActivator<T>(ConstructorInfo constructor)
        {
            var paramsInfo = constructor.GetParameters();
            var param = Expression.Parameter(typeof(object[]), "args");
            var argsExp = new Expression[paramsInfo.Length];

            for (var i = 0; i < paramsInfo.Length; i++)
            {
                var index = Expression.Constant(i);

                var paramType = paramsInfo[i].ParameterType;

                var paramAccessorExp = Expression.ArrayIndex(param, index);

                var paramCastExp = Expression.Convert(paramAccessorExp, paramType);

                argsExp[i] = paramCastExp;
            }

            var newExp = Expression.New(constructor, argsExp);

            var lambda = Expression.Lambda(typeof(ObjectActivator<T>), newExp, param);

            return (ObjectActivator<T>)lambda.Compile();
        }

        /// <summary>
        /// The catch-all pattern ".*" sorts last, so more specific patterns are tried before it.
        /// OrderBy is stable, so the other patterns keep their configured order.
        /// </summary>
        private static int OrderByComparer(string uriPattern) => uriPattern == ".*" ? 2 : 1;

        /// <summary>
        /// This is static, so every ApplicationRequestProvider instance shares the activators
        /// compiled most recently.
        /// </summary>
        internal static Dictionary<string, ObjectActivator<IRequestProvider>> DictCompiledInstance { get; private set; }

        internal static IList<IProvider> GetProviders(IRequestProviderSection sectionReqProvider)
        {
            // A missing section gives an empty list. The fallback provider is then the only entry.
            var orderedProviders = sectionReqProvider?.Providers.OrderBy(x => OrderByComparer(x.Pattern)) ?? Enumerable.Empty<IProvider>();
            var mandatoryProvider = IoC.Resolve<IProvider>();
            // The fallback provider is always appended last, so GetProviderForUri tries it only
            // after all configured patterns fail.
            var providers = orderedProviders.Append(mandatoryProvider).ToList();
            Dictionary<string, ObjectActivator<IRequestProvider>> dictCompiledCtr = new();

            foreach (var typeToInstantiate in providers.Select(provider => provider.TypeProvider).Distinct())
            {
                if (dictCompiledCtr.ContainsKey(typeToInstantiate))
                {
                    continue;
                }

                // Type.GetType needs a resolvable type name. An unknown name returns null, and
                // GetConstructors then throws.
                var constructors = Type.GetType(typeToInstantiate).GetConstructors();
                foreach (var construct in constructors)
                {
                    var parameters = construct.GetParameters();
                    // A constructor qualifies only if its first parameter type is named
                    // IRequestProviderContext. Other constructors are ignored.
                    if (parameters.Length == 0 || parameters[0].ParameterType.Name != nameof(IRequestProviderContext))
                    {
                        continue;
                    }

                    var compiledCtr = GetActivator<IRequestProvider>(construct);

                    // If a type has two qualifying constructors, the second Add throws on the
                    // duplicate key.
                    dictCompiledCtr.Add(typeToInstantiate, compiledCtr);
                }
            }

            // This only fails when no type at all has a qualifying constructor. Types without one
            // are detected later, in CreateInstanceForProvider.
            if (dictCompiledCtr.Count == 0)
            {
                throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, "Constructor with parameter type Provider is not set"));
            }

            DictCompiledInstance = dictCompiledCtr;

            return providers;
        }
    }

    /// <summary>
    /// Delegate for <see cref="ObjectActivator{T}"/>.
    /// </summary>
    /// <typeparam name="T"/>
    private delegate T ObjectActivator<out T>(params object[] args);

    /// <summary>
    /// Provides authentication requests.
    /// </summary>
    private class AuthenticationSettingsProvider : IAuthenticationSettingsProvider
    {
        private readonly IProvider _provider;
        internal AuthenticationSettingsProvider(IProvider provider)
        {
            _provider = provider;
        }
        public string AuthenticationType => _provider.Authentication.ModeAuthentication;
    }

    /// <summary>
    /// Provides proxy authentication requests.
    /// </summary>
    private class ProxyAuthenticationSettingsProvider : IProxyAuthenticationSettingsProvider
    {
        private readonly IProvider _provider;
        internal ProxyAuthenticationSettingsProvider(IProvider provider)
        {
            _provider = provider;
        }
        public string AuthenticationType => _provider.Proxy.ModeProxy;
        public string Uri => _provider.Proxy.Uri;
    }

    /// <summary>
    /// Provides credentials for basic authentication.
    /// </summary>
    private class BasicAuthenticationSettingsProvider : IBasicAuthenticationSettingsProvider
    {
        private readonly IProvider _provider;
        internal BasicAuthenticationSettingsProvider(IProvider provider)
        {
            _provider = provider;
        }
        public string UserName => _provider.Authentication.BasicAuthentication.Credentials.User.Name;
        public string UserPassword => _provider.Authentication.BasicAuthentication.Credentials.User.Password;
    }

    /// <summary>
    /// Provides client certificate for application requests.
    /// </summary>
    private class ClientCertificateSettingsProvider : IClientCertificateSettingsProvider
    {
        private readonly IProvider _provider;
        internal ClientCertificateSettingsProvider(IProvider provider)
        {
            _provider = provider;
        }
        public CertificateSourceType? SourceType => _provider.ClientCertificate.Certificate.SourceType;
        public string AbsoluteFilePath => _provider.ClientCertificate.Certificate.AbsoluteFilePath;
        public string Password => _provider.ClientCertificate.Certificate.Password;
        public StoreLocation? StoreLocation => _provider.ClientCertificate.Certificate.StoreLocation;
        public StoreName? StoreName => _provider.ClientCertificate.Certificate.StoreName;
        public X509FindType? FindType => _provider.ClientCertificate.Certificate.FindType;
        public string FindValue => _provider.ClientCertificate.Certificate.FindValue;
        public bool ValidOnly => _provider.ClientCertificate.Certificate.ValidOnly;
    }

    /// <summary>
    /// Provides credentials for basic proxy authentication.
    /// </summary>
    private class ProxyBasicAuthenticationSettingsProvider : IProxyBasicAuthenticationSettingsProvider
    {
        private readonly IProvider _provider;
        internal ProxyBasicAuthenticationSettingsProvider(IProvider provider)
        {
            _provider = provider;
        }
        public string UserName => _provider.Proxy.BasicProxyAuthentication.Credentials.User.Name;
        public string UserPassword => _provider.Proxy.BasicProxyAuthentication.Credentials.User.Password;
    }

    /// <summary>
    /// Provides timeout for application requests.
    /// </summary>
    private class TimeoutSettingsProvider : ITimeoutSettingsProvider
    {
        private readonly IProvider _providerElement;
        internal TimeoutSettingsProvider(IProvider providerElement)
        {
            _providerElement = providerElement;
        }
        public int Timeout => _providerElement.Timeout.Value;
    }

    /// <summary>
    /// Provides timeout for read/write operations for application requests.
    /// </summary>
    private class ReadWriteTimeoutSettingsProvider : IReadWriteTimeoutSettingsProvider
    {
        private readonly IProvider _providerElement;
        internal ReadWriteTimeoutSettingsProvider(IProvider providerElement)
        {
            _providerElement = providerElement;
        }
        public int ReadWriteTimeout => _providerElement.ReadWriteTimeout.Value;
    }

    /// <summary>
    /// Provides parameters for TCP keep-alive options.
    /// </summary>
    private class TcpKeepAliveSettingsProvider : ITcpKeepAliveSettingsProvider
    {
        private readonly IRequestProviderSection _requestProviderSection;
        internal TcpKeepAliveSettingsProvider(IRequestProviderSection requestProviderSection)
        {
            _requestProviderSection = requestProviderSection;
        }
        public bool KeepAlive => _requestProviderSection?.TcpKeepAlive.Enabled ?? false;
        /// <summary>
        /// Configured values are divided by 1000. For example, a StartTime of 30000 gives 30, so
        /// the configured values are taken to be milliseconds. A missing section gives 0.
        /// </summary>
        public int TcpKeepAliveTime => _requestProviderSection?.TcpKeepAlive.StartTime / 1000 ?? 0;
        public int TcpKeepAliveInterval => _requestProviderSection?.TcpKeepAlive.PacketsInterval / 1000 ?? 0;
    }

    /// <summary>
    /// Provides paramenters for headers.
    /// </summary>
    private class HeadersSettingsProvider : IHeadersSettingsProvider
    {
        private readonly IProvider _provider;
        internal HeadersSettingsProvider(IProvider provider)
        {
            _provider = provider;
        }
        public IList<KeyValuePair<string, string>> Headers => _provider.HeadersSection.Headers;
    }

    private bool _disposedValue;
    private const RegexOptions Options = RegexOptions.IgnoreCase;
    private readonly IList<IProvider> _providers;
    private readonly IRequestProviderFactory _requestProviderFactory;
    private readonly ClientCertificateProvider _clientCertificateProvider;
    private IRequestProviderSection _sectionReqProvider;

    /// <summary>
    /// Initializes a new instance of the <see cref="ApplicationRequestProvider"/> class.
    /// </summary>
    /// <remarks>
    /// Performance tweak: this constructor should be run once.
    /// </remarks>
    /// <param name="configurationManager">
    /// The <see cref="IConfigurationManager"/> that manages configuration file.
    /// </param>
    public ApplicationRequestProvider(IConfigurationManager configurationManager)
    {
        _disposedValue = false;
        _clientCertificateProvider = new ClientCertificateProvider();
        // A missing section gives null. GetProviders and the keep-alive settings both accept null.
        _sectionReqProvider = (IRequestProviderSection)configurationManager.GetSection("Aras/Net/RequestProvider");
        // This list is kept for the life of the object. UseConfig refills it in place rather than
        // replacing it.
        _providers = DataProvider.GetProviders(_sectionReqProvider);
        // Calls go through the interface field so that the explicit interface implementations
        // below can be reached.
        _requestProviderFactory = this;
        SetupTcpKeepAliveBehavior(_sectionReqProvider);
    }

    /// <summary>
    /// Reinitializes a <see cref="ApplicationRequestProvider"/> object with a connection settings.
    /// </summary>
    /// <param name="configurationManager">
    /// The <see cref="IConfigurationManager"/> that manages configuration file.
    /// </param>
    public void UseConfig(IConfigurationManager configurationManager)
    {
        _sectionReqProvider = (IRequestProviderSection)configurationManager.GetSection("Aras/Net/RequestProvider");
        // The list is cleared before GetProviders runs. If GetProviders then throws, the instance
        // is left with no providers, and every lookup throws.
        lock (_providers)
        {
            _providers.Clear();
            // Cached certificates are keyed by pattern, so they are dropped and disposed because the
            // patterns may now point to different settings.
            _clientCertificateProvider.ClearClientCertificateCache();
            foreach (var provider in DataProvider.GetProviders(_sectionReqProvider))
            {
                _providers.Add(provider);
            }
        }
        SetupTcpKeepAliveBehavior(_sectionReqProvider);
    }

    /// <summary>
    /// Sets the <see cref="X509Certificate2"/> that will be used for all applicable connections.
    /// This overrides any <see cref="X509Certificate2"/> that may be configured by connection settings.
    /// </summary>
    /// <param name="certificate"> X509Certificate2.</param>
    public void SetClientCertificate(X509Certificate2 certificate)
    {
        // The setter disposes any certificate set before. A caller must not keep using a
        // certificate after replacing it.
        _clientCertificateProvider.ExternalClientCertificate = certificate;
    }

    /// <summary>
    /// Gets an X509Certificate2 associated with a connection by URI.
    /// </summary>
    /// <param name="requestUri">A URI pattern.</param>
    /// <returns>
    /// It returns the <see cref="X509Certificate2"/> object, if it is configured, otherwise <see cref="CryptographicException"/>.
    /// </returns>
    public X509Certificate2 GetClientCertificate(Uri requestUri)
    {
        var provider = _requestProviderFactory.GetProviderForUri(requestUri);
        var certificateProvider = new ClientCertificateSettingsProvider(provider);
        // Certificates are cached per provider pattern, so every URI that matches the same pattern
        // shares one certificate.
        return _clientCertificateProvider.GetClientCertificate(provider.Pattern, certificateProvider);
    }

    private static void SetupTcpKeepAliveBehavior(IRequestProviderSection sectionReqProvider)
    {
        if (sectionReqProvider?.TcpKeepAlive.Enabled == true)
            ServicePointManager.SetTcpKeepAlive(true, sectionReqProvider.TcpKeepAlive.StartTime, sectionReqProvider.TcpKeepAlive.PacketsInterval);
    }

    /// <summary>
    /// Gets a static instance <see cref="ApplicationRequestProvider"/> class.
    /// </summary>
    public static ApplicationRequestProvider Instance { get; } = new(new ConfigurationManagerWrapper());

    /// <summary>
    /// Returns a <see cref="WebRequest"/> object for the specified URI.
    /// </summary>
    /// <param name="requestUri">The <see cref="Uri"/> of the requested resource.</param>
    /// <param name="cookieContainerProvider">Cookie contrainer provider.</param>
    /// <returns>
    /// It returns the <see cref="WebRequest"/> object. If the URI uses the HTTP protocol, an <see cref="HttpWebRequest"/> object is returned.
    /// </returns>
    public WebRequest GetWebRequest(Uri requestUri, ICookieContainerProvider cookieContainerProvider)
    {
        if (requestUri == null) throw new ArgumentNullException(nameof(requestUri));
        if (cookieContainerProvider == null)
            throw new ArgumentNullException(nameof(cookieContainerProvider));

        var provider = _requestProviderFactory.GetProviderForUri(requestUri);
        return _requestProviderFactory.CreateInstanceForProvider(provider, cookieContainerProvider).GetWebRequest(requestUri);
    }

    /// <summary>
    /// Returns a <see cref="WebRequest" /> object based on the specified WebRequest.
    /// </summary>
    /// <param name="origin">A <see cref="WebRequest"/> that is used to initialize a new <see cref="WebRequest"/>.</param>
    /// <param name="cookieContainerProvider">Cookie contrainer provider.</param>
    /// <returns>
    /// A <see cref="WebRequest" /> object based on the specified <see cref="WebRequest"/>.
    /// </returns>
    public WebRequest GetWebRequest(WebRequest origin, ICookieContainerProvider cookieContainerProvider)
    {
        if (origin == null) throw new ArgumentNullException(nameof(origin));
        if (cookieContainerProvider == null)
            throw new ArgumentNullException(nameof(cookieContainerProvider));

        var provider = _requestProviderFactory.GetProviderForUri(origin.RequestUri);
        return _requestProviderFactory.CreateInstanceForProvider(provider, cookieContainerProvider).GetWebRequest(origin);
    }

    /// <summary>
    /// Returns a <see cref="HttpClientHandler" /> object.
    /// </summary>
    /// <param name="requestUri">The <see cref="Uri"/> of the requested resource.</param>
    /// <param name="cookieContainerProvider">Cookie contrainer provider.</param>
    /// <returns>
    /// A <see cref="HttpClientHandler" /> object.
    /// </returns>
    public HttpClientHandler GetWebRequestHandler(Uri requestUri, ICookieContainerProvider cookieContainerProvider)
    {
        if (requestUri == null) throw new ArgumentNullException(nameof(requestUri));
        if (cookieContainerProvider == null)
            throw new ArgumentNullException(nameof(cookieContainerProvider));

        var provider = _requestProviderFactory.GetProviderForUri(requestUri);
        return _requestProviderFactory.CreateInstanceForProvider(provider, cookieContainerProvider).GetWebRequestHandler(requestUri);
    }

    /// <summary>
    /// Returns a <see cref="ArasNetHttpHandler" /> object.
    /// </summary>
    /// <returns>
    /// A <see cref="ArasNetHttpHandler" /> object.
    /// </returns>
    public HttpMessageHandler GetHttpMessageHandler()
    {
        return new Handlers.ArasNetHttpHandler(_requestProviderFactory);
    }

    /// <summary>
    /// Returns a <see cref="ArasNetHttpHandler" /> object.
    /// </summary>
    /// <param name="factory">SocketsHttpHandlerFactory.</param>
    /// <returns>
    /// A <see cref="ArasNetHttpHandler" /> object.
    /// </returns>
    public HttpMessageHandler GetHttpMessageHandler(Func<HttpMessageHandler> factory)
    {
        return new Handlers.ArasNetHttpHandler(_requestProviderFactory, factory);
    }

    /// <summary>
    /// Returns a <see cref="HttpClient" /> object.
    /// </summary>
    /// <returns>
    /// A <see cref="HttpClient" /> object.
    /// </returns>
    public HttpClient GetHttpClient()
    {
        return new HttpClient(GetHttpMessageHandler());
    }

    /// <summary>
    /// Returns a <see cref="HttpClient" /> object.
    /// </summary>
    /// <param name="handler">HttpMessageHandler.</param>
    /// <returns>
    /// A <see cref="HttpClient" /> object.
    /// </returns>
    public HttpClient GetHttpClient(HttpMessageHandler handler)
    {
        return new HttpClient(handler);
    }

    /// <summary>
    /// Returns a <see cref="HttpClient" /> object.
    /// </summary>
    /// <param name="handler">HttpMessageHandler.</param>
    /// <param name="disposeHandler">Flag of disposing with handler.</param>
    /// <returns>
    /// A <see cref="HttpClient" /> object.
    /// </returns>
    public HttpClient GetHttpClient(HttpMessageHandler handler, bool disposeHandler)
    {
        return new HttpClient(handler, disposeHandler);
    }

    IRequestProvider IRequestProviderFactory.CreateInstanceForProvider(IProvider provider, ICookieContainerProvider cookieContainerProvider)
    {
        IBasicAuthenticationSettingsProvider basicAuthenticationSettings = new BasicAuthenticationSettingsProvider(provider);
        IProxyBasicAuthenticationSettingsProvider basicProxyAuthenticationSettings = new ProxyBasicAuthenticationSettingsProvider(provider);
        IAuthenticationSettingsProvider authenticationSettings = new AuthenticationSettingsProvider(provider);
        IProxyAuthenticationSettingsProvider proxyAuthenticationSettings = new ProxyAuthenticationSettingsProvider(provider);
        ITimeoutSettingsProvider timeoutSettings = new TimeoutSettingsProvider(provider);
        IReadWriteTimeoutSettingsProvider readWriteTimeoutSettings = new ReadWriteTimeoutSettingsProvider(provider);
        IClientCertificateSettingsProvider clientCertificateSettings = new ClientCertificateSettingsProvider(provider);
        ITcpKeepAliveSettingsProvider tcpKeepAliveProvider = new TcpKeepAliveSettingsProvider(_sectionReqProvider);
        IHeadersSettingsProvider headersSettings = new HeadersSettingsProvider(provider);

        IRequestProviderContext requestProviderContext = new RequestProviderContext(
            provider.Pattern,
            _clientCertificateProvider,
            basicAuthenticationSettings,
            basicProxyAuthenticationSettings,
            authenticationSettings,
            proxyAuthenticationSettings,
            cookieContainerProvider,
            timeoutSettings,
            readWriteTimeoutSettings,
            clientCertificateSettings: clientCertificateSettings,
            tcpKeepAliveSettings: tcpKeepAliveProvider,
            headersSettings: headersSettings);

        // The delegate is kept in a local, so concurrent calls on one instance each use their own.
        var createdActivator = DataProvider.DictCompiledInstance.TryGetValue(provider.TypeProvider, out var activator) ? activator : null;

        if (createdActivator != null)
        {
            return createdActivator(requestProviderContext);
        }

        // This is reached when the matched provider's type had no constructor taking
        // IRequestProviderContext as its first parameter.
        throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, "Providers are not set "));
    }

    IProvider IRequestProviderFactory.GetProviderForUri(Uri requestUri)
    {
        lock (_providers)
        {
            foreach (var provider in _providers)
            {
                var pattern = provider.Pattern;

                // The first provider in list order whose pattern matches wins. Matching ignores case
                // and is not anchored. A null URI is matched as an empty string.
                if (Regex.Match(requestUri?.ToString() ?? string.Empty, pattern, Options).Success)
                {
                    return provider;
                }
            }
        }

        // This is reached only if even the fallback provider's pattern fails to match.
        throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, "Providers are not set "));
    }

    /// <summary>
    /// Releases the allocated resources by the certificates.
    /// </summary>
    /// <param name="disposing">Flag for disposing.</param>
    protected virtual void Dispose(bool disposing)
    {
        if (!_disposedValue)
        {
            if (disposing)
            {
                // This disposes both the externally set certificate and the cached certificates.
                _clientCertificateProvider?.Dispose();
            }

            _disposedValue = true;
        }
    }

    /// <summary>
    /// Releases the allocated resources by the caller.
    /// </summary>
    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }
}
