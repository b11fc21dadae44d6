/*
 * Supplies the client certificate for a configured URI pattern. A certificate set through
 * ExternalClientCertificate takes precedence over all configuration. Otherwise a cache keyed by
 * pattern, ignoring case, returns a certificate loaded earlier; on a miss, the settings choose a
 * file, a store or no certificate. The provider owns every certificate it holds: replacing the
 * external one, clearing the cache and Dispose all dispose those instances, so a certificate
 * returned earlier may be disposed later.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Aras.Net.Configuration;

namespace Aras.Net;

/// <summary>
/// Loads <see cref="X509Certificate2"/>.
/// </summary>
internal sealed class ClientCertificateProvider : IClientCertificateProvider, IDisposable
{
    private readonly ICertificateLoader _certificateLoader;
    private X509Certificate2 _externalClientCertificate;

    internal ClientCertificateProvider() : this(new CertificateLoader())
    {
    }

    private Dictionary<string, X509Certificate2> _configurationClientCertificate = new(StringComparer.OrdinalIgnoreCase);

    internal ClientCertificateProvider(ICertificateLoader certificateLoader)
    {
        _certificateLoader = certificateLoader;
    }

    /// <inheritdoc />
    public X509Certificate2 ExternalClientCertificate
    {
        get => _externalClientCertificate;
        set
        {
            // The old certificate is disposed only when a different instance is assigned, so
            // assigning the same object again keeps it usable; assigning null disposes it and lets
            // the cached or configured certificates apply again.
            if (!ReferenceEquals(_externalClientCertificate, value)) _externalClientCertificate?.Dispose();

            _externalClientCertificate = value;
        }
    }

    /// <inheritdoc />
    public X509Certificate2 GetClientCertificate(string pattern, IClientCertificateSettingsProvider settingsProvider)
    {
        if (_externalClientCertificate != null)
        {
            return _externalClientCertificate;
        }

        if (_configurationClientCertificate.ContainsKey(pattern))
        {
            return _configurationClientCertificate[pattern];
        }

        X509Certificate2 certificate = null;

        switch (settingsProvider.SourceType)
        {
            // No source type means no certificate: null is returned and nothing is cached, so the
            // settings are read again on the next call.
            case null:
                break;
            case CertificateSourceType.File:
                certificate = _certificateLoader.LoadFromFile(settingsProvider.AbsoluteFilePath, settingsProvider.Password);
                break;
            case CertificateSourceType.CertificateStore:
                // Nullable.Value throws InvalidOperationException if the store name, location or
                // find type is unset.
                certificate = _certificateLoader.LoadFromStore(
                    settingsProvider.StoreName!.Value, settingsProvider.StoreLocation!.Value, settingsProvider.FindType!.Value, settingsProvider.FindValue,
                    settingsProvider.ValidOnly);
                break;
            default:
                throw new NotSupportedException($"{settingsProvider.SourceType} value for {settingsProvider.GetType()}.{nameof(settingsProvider.SourceType)} property is not supported.");
        }

        if (certificate != null)
        {
            SetClientCertificateToCache(pattern, certificate);
        }

        return certificate;
    }

    internal void ClearClientCertificateCache()
    {
        foreach (var pattern in _configurationClientCertificate.Keys)
        {
            _configurationClientCertificate[pattern].Dispose();
        }
        _configurationClientCertificate.Clear();
    }

    /// <summary>
    /// Stores the certificate under its pattern and disposes any certificate it replaces, leaving
    /// one live instance per pattern.
    /// </summary>
    private void SetClientCertificateToCache(string pattern, X509Certificate2 certificate)
    {
        if (_configurationClientCertificate.ContainsKey(pattern))
        {
            var oldCertificate = _configurationClientCertificate[pattern];
            _configurationClientCertificate.Remove(pattern);
            oldCertificate.Dispose();
        }
        _configurationClientCertificate.Add(pattern, certificate);
    }

    /// <summary>
    /// Releases the allocated resources.
    /// </summary>
    public void Dispose()
    {
        _externalClientCertificate?.Dispose();
        // The cache is cleared after the external certificate is disposed, so every certificate
        // this provider owns is released.
        ClearClientCertificateCache();
        GC.SuppressFinalize(this);
    }
}
