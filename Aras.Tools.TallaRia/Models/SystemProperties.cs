/*
 * Builds a dictionary holding every system property at construction. Component folder names get a
 * PropertyForBackupModel carrying their module id, and other names get a PropertyModel whose type
 * follows the name. The typed accessors read through the indexer, which adds an entry for a name
 * it does not find. After JSON deserialization, OnDeserialized turns plain component entries back
 * into backup models. UpdateSystemPropertiesStates copies type and system flag from the package
 * config's definitions onto matching entries.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using Aras.Tools.TallaRia.Constants;
using Newtonsoft.Json;

namespace Aras.Tools.TallaRia.Models
{
    /// <summary>
    /// The properties every package can use: Innovator connection, component folders and package
    /// information. They are merged into the properties of the package config.
    /// </summary>
    public class SystemProperties
    {
        /// <summary>
        /// Component folder properties with the id of the modules installed into that folder.
        /// </summary>
        private static readonly IDictionary<string, string> ComponentModuleIds = new Dictionary<string, string>
        {
            { ConstSystemProperties.InnovatorDirectory, ConstDefaultModuleId.InnovatorServerId },
            { ConstSystemProperties.ConversionDirectory, ConstDefaultModuleId.ConversionServerId },
            { ConstSystemProperties.AgentServiceDirectory, ConstDefaultModuleId.AgentServiceId },
            { ConstSystemProperties.VaultDirectory, ConstDefaultModuleId.VaultServerId },
            { ConstSystemProperties.OAuthDirectory, ConstDefaultModuleId.OAuthServerId },
            { ConstSystemProperties.SelfServiceReportingDirectory, ConstDefaultModuleId.SelfServiceReportingId }
        };

        /// <summary>
        /// Sub folders of the installation folder that hold the components.
        /// </summary>
        private static readonly IDictionary<string, string> ComponentFolders = new Dictionary<string, string>
        {
            { ConstSystemProperties.InnovatorDirectory, "Innovator" },
            { ConstSystemProperties.VaultDirectory, "VaultServer" },
            { ConstSystemProperties.ConversionDirectory, "ConversionServer" },
            { ConstSystemProperties.AgentServiceDirectory, "AgentService" },
            { ConstSystemProperties.SelfServiceReportingDirectory, "SelfServiceReporting" },
            { ConstSystemProperties.OAuthDirectory, "OAuthServer" }
        };

        /// <summary>
        /// A name listed twice in ConstSystemPropertyNames would make Add throw.
        /// </summary>
        public SystemProperties()
        {
            PropertyConfigFromDictionary = new Dictionary<string, PropertyModel>();
            foreach (var name in ConstSystemProperties.ConstSystemPropertyNames)
            {
                PropertyConfigFromDictionary.Add(name, CreateProperty(name));
            }
        }

        public IDictionary<string, PropertyModel> PropertyConfigFromDictionary { get; }

        /// <summary>
        /// Reading a name that is not a system property adds an empty property under it.
        /// </summary>
        public PropertyModel this[string name]
        {
            get
            {
                // Reading adds the entry, so the dictionary grows with reads, and later reads
                // return that same object, keeping changes made to it.
                if (!PropertyConfigFromDictionary.TryGetValue(name, out var property))
                {
                    property = new PropertyModel { Name = name };
                    PropertyConfigFromDictionary.Add(name, property);
                }

                return property;
            }
        }

        /// <summary>
        /// The shortcuts are left out of JSON, so each property appears there only once, inside
        /// PropertyConfigFromDictionary.
        /// </summary>
        [JsonIgnore]
        public PropertyModel InnovatorUrl => this[ConstSystemProperties.InnovatorUrl];

        [JsonIgnore]
        public PropertyModel InnovatorDb => this[ConstSystemProperties.InnovatorDb];

        [JsonIgnore]
        public PropertyModel DbUserName => this[ConstSystemProperties.DbUserName];

        [JsonIgnore]
        public PropertyModel DbPassword => this[ConstSystemProperties.DbPassword];

        [JsonIgnore]
        public PropertyModel InnovatorUserName => this[ConstSystemProperties.InnovatorUserName];

        [JsonIgnore]
        public PropertyModel InnovatorPassword => this[ConstSystemProperties.InnovatorPassword];

        [JsonIgnore]
        public PropertyModel InnovatorDirectory => this[ConstSystemProperties.InnovatorDirectory];

        [JsonIgnore]
        public PropertyModel PackageName => this[ConstSystemProperties.PackageName];

        [JsonIgnore]
        public PropertyModel PackageVersion => this[ConstSystemProperties.PackageVersion];

        [JsonIgnore]
        public PropertyModel DBVersion => this[ConstSystemProperties.DBVersion];

        /// <summary>
        /// Takes the type and the system flag of the properties the package config also defines.
        /// </summary>
        public void UpdateSystemPropertiesStates(IDictionary<string, PropertyModel> packageProperties)
        {
            // Only entries already present are updated; package properties missing here are not
            // added, and values and labels are kept.
            foreach (var property in PropertyConfigFromDictionary.Values)
            {
                if (packageProperties.TryGetValue(property.Name, out var packageProperty))
                {
                    property.TypeProperty = packageProperty.TypeProperty;
                    property.SystemProperty = packageProperty.SystemProperty;
                }
            }
        }

        /// <summary>
        /// The folder of an Innovator component under the installation folder; other properties
        /// get the installation folder itself.
        /// </summary>
        public static string ResolvePathForInnovatorComponentProperty(string installationDirectory, string propertyName)
        {
            // A null or empty installation folder is returned as it is, without calling
            // Path.Combine.
            if (string.IsNullOrEmpty(installationDirectory))
            {
                return installationDirectory;
            }

            // For example, "C:\Aras" with the InnovatorDirectory name gives "C:\Aras\Innovator",
            // and a name that is not a component gives "C:\Aras".
            return ComponentFolders.TryGetValue(propertyName, out var folder)
                ? Path.Combine(installationDirectory, folder)
                : installationDirectory;
        }

        /// <summary>
        /// JSON gives back plain properties; the component folders get their module id again.
        /// </summary>
        [OnDeserialized]
        internal void OnDeserialized(StreamingContext context)
        {
            // Only component names that are present in the dictionary are converted.
            foreach (var name in ComponentModuleIds.Keys.Where(x => PropertyConfigFromDictionary.ContainsKey(x)).ToList())
            {
                var property = PropertyConfigFromDictionary[name];
                // Entries that are already backup models keep their object.
                if (property is PropertyForBackupModel)
                {
                    continue;
                }

                // The cast holds because CreateProperty returns a PropertyForBackupModel for every
                // ComponentModuleIds key. Each field is copied by hand, so a field added to
                // PropertyModel must be added here or it is lost after deserialization.
                var backupProperty = (PropertyForBackupModel)CreateProperty(name);
                backupProperty.Value = property.Value;
                backupProperty.Label = property.Label;
                backupProperty.TypeProperty = property.TypeProperty;
                backupProperty.ReadOnly = property.ReadOnly;
                backupProperty.SystemProperty = property.SystemProperty;
                backupProperty.SetByUser = property.SetByUser;
                backupProperty.ValueIsSetByTask = property.ValueIsSetByTask;
                PropertyConfigFromDictionary[name] = backupProperty;
            }
        }

        private static PropertyModel CreateProperty(string name)
        {
            // Component names are tested first, so they become backup models whatever their
            // suffix.
            if (ComponentModuleIds.TryGetValue(name, out var moduleId))
            {
                return new PropertyForBackupModel(name, moduleId);
            }

            var typeProperty = TypeProperty.Text;
            // Ordinal suffix tests, with .Dir checked before .Password, e.g. "X.Dir" gives
            // Directory, "X.Password" gives Password, InnovatorUrl gives Url, and any other name
            // stays Text.
            if (name.EndsWith(".Dir", System.StringComparison.Ordinal))
            {
                typeProperty = TypeProperty.Directory;
            }
            else if (name.EndsWith(".Password", System.StringComparison.Ordinal))
            {
                typeProperty = TypeProperty.Password;
            }
            else if (name == ConstSystemProperties.InnovatorUrl)
            {
                typeProperty = TypeProperty.Url;
            }

            return new PropertyModel(name, typeProperty, null, false, true);
        }
    }
}
