using System;
using System.Collections.Specialized;
using System.Configuration;

namespace Aras.Net;

/// <summary>
/// Provides handling and accessing application configuration files.
/// </summary>
public class ConfigurationManagerWrapper : IConfigurationManager
{
    private readonly System.Configuration.Configuration _configurationByPath;

    /// <summary>
    /// Initializes a new instance of the <see cref="ConfigurationManagerWrapper"/> class.
    /// </summary>
    public ConfigurationManagerWrapper()
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="ConfigurationManagerWrapper"/> class.
    /// </summary>
    /// <param name="configPath">
    /// The path of file configuration.
    /// </param>
    public ConfigurationManagerWrapper(string configPath)
    {
        var configFile = new ExeConfigurationFileMap { ExeConfigFilename = configPath };

        _configurationByPath = ConfigurationManager.OpenMappedExeConfiguration(configFile, ConfigurationUserLevel.None);
    }

    /// <inheritdoc />
    public NameValueCollection AppSettings { get; private set; }

    /// <inheritdoc />
    public ConnectionStringSettingsCollection ConnectionStrings { get; private set; }

    /// <inheritdoc />
    public object GetSection(string sectionName)
    {
        return _configurationByPath == null ? ConfigurationManager.GetSection(sectionName) : _configurationByPath.GetSection(sectionName);
    }

    /// <inheritdoc />
    public System.Configuration.Configuration OpenExeConfiguration(ConfigurationUserLevel userLevel)
    {
        throw new NotImplementedException();
    }

    /// <inheritdoc />
    public System.Configuration.Configuration OpenExeConfiguration(string exePath)
    {
        throw new NotImplementedException();
    }

    /// <inheritdoc />
    public System.Configuration.Configuration OpenMachineConfiguration()
    {
        throw new NotImplementedException();
    }

    /// <inheritdoc />
    public System.Configuration.Configuration OpenMappedExeConfiguration(ExeConfigurationFileMap fileMap, ConfigurationUserLevel userLevel)
    {
        throw new NotImplementedException();
    }

    /// <inheritdoc />
    public System.Configuration.Configuration OpenMappedMachineConfiguration(ConfigurationFileMap fileMap)
    {
        throw new NotImplementedException();
    }

    /// <inheritdoc />
    public void RefreshSection(string sectionName)
    {
#if NETSTANDARD2_0 || NETFRAMEWORK || NET
        ConfigurationManager.RefreshSection(sectionName);
#else
        throw new NotImplementedException();
#endif
    }
}
