/*
 * Sets server credentials on the web requests and on the HttpClientHandler and SocketsHttpHandler
 * instances passed to its Apply overrides. The credentials are built from the authentication mode
 * plus the basic user name and password held in the context.
 */
using System.Net;
using System.Net.Http;

namespace Aras.Net.Handlers;

/// <summary>
/// Sets the server credentials for the configured authentication mode.
/// </summary>
internal class AuthenticationRequestProviderDecorator : RequestProviderDecorator
{
    private readonly IRequestProviderContext _context;

    internal AuthenticationRequestProviderDecorator(IRequestProvider component, IRequestProviderContext context) : base(component)
    {
        _context = context;
    }

    /// <summary>
    /// Recomputed on every read. When there is no basic settings provider, the name and password
    /// passed to GetCredentials are null.
    /// </summary>
    private ICredentials Credentials => GetCredentials(
        _context.AuthenticationSettingsProvider.AuthenticationType,
        _context.BasicAuthenticationSettingsProvider?.UserName,
        _context.BasicAuthenticationSettingsProvider?.UserPassword);

    protected override void Apply(WebRequest request)
    {
        // A null result leaves in place whatever credentials the target already had.
        request.Credentials = Credentials ?? request.Credentials;
    }

    protected override void Apply(HttpClientHandler handler)
    {
        handler.Credentials = Credentials ?? handler.Credentials;
    }

    protected override void Apply(SocketsHttpHandler handler)
    {
        handler.Credentials = Credentials ?? handler.Credentials;
    }
}
