/*
 * Declares instance counterparts of the static System.Configuration.ConfigurationManager members,
 * with the same names and signatures, so configuration access goes through an object.
 */
using System.Collections.Specialized;
using System.Configuration;

namespace Aras.Net;

/// <summary>
/// Gives access to application configuration files.
/// </summary>
public interface IConfigurationManager
{
    NameValueCollection AppSettings { get; }

    ConnectionStringSettingsCollection ConnectionStrings { get; }

    /// <summary>
    /// GetSection returns object; callers cast it to the section type they expect.
    /// </summary>
    object GetSection(string sectionName);

    System.Configuration.Configuration OpenExeConfiguration(ConfigurationUserLevel userLevel);

    System.Configuration.Configuration OpenExeConfiguration(string exePath);

    System.Configuration.Configuration OpenMachineConfiguration();

    System.Configuration.Configuration OpenMappedExeConfiguration(ExeConfigurationFileMap fileMap, ConfigurationUserLevel userLevel);

    System.Configuration.Configuration OpenMappedMachineConfiguration(ConfigurationFileMap fileMap);

    void RefreshSection(string sectionName);
}
