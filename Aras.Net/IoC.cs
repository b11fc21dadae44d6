using System;
using System.Collections.Generic;
using System.Linq;
using Aras.Net.Configuration;

namespace Aras.Net;

/// <summary>
/// Represents a container for services.
/// </summary>
internal static class IoC
{
    /// <summary>
    /// The fallback provider is built with every nested section already created. The settings
    /// wrappers read chains like Proxy.BasicProxyAuthentication.Credentials.User without null
    /// checks, so these chains must not be null.
    /// </summary>
    private static readonly Dictionary<Type, Func<object>> container = new()
    {
        { typeof(IProvider), () => new ProviderElement
        {
            ClientCertificate = new(){Certificate = new()},
            Proxy = new() { BasicProxyAuthentication = new() { Credentials = new() { User = new() } } },
            Authentication = new() { BasicAuthentication = new() { Credentials = new() { User = new() } } }
        } }
    };

    /// <summary>
    /// Resolves a service object.
    /// </summary>
    /// <typeparam name="T"/>
    /// The implementation of this type is returned. If the implementation is not registered in the container, an KeyNotFoundException is thrown.
    public static T Resolve<T>() where T : class
    {
        // An unregistered type throws KeyNotFoundException with the type name. It does not return
        // null.
        if (container.All(x => typeof(T) != x.Key))
        {
            throw new KeyNotFoundException(typeof(T).Name);
        }

        // The factory runs on every call, so each Resolve returns a new instance.
        return (T)container.Single(x => typeof(T) == x.Key).Value();
    }
}
