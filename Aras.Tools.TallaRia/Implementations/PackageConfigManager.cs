/*
 * Reads a package configuration file into property dictionaries and installable modules. Each
 * dictionary method runs an XPath query over the file at ConfigPath and keys PropertyModel entries
 * by name; the first occurrence in document order wins. GetModulesFromPackageConfig then resolves
 * each module's pipe-separated property names against such a dictionary.
 * ModifyPropertiesByResource applies the loaded resource entries to property labels and may add
 * typed properties. ModifyConfigByProperty applies the same resources to the whole config through
 * an XML round trip.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Aras.Tools.TallaRia.Constants;
using Aras.Tools.TallaRia.Extensions;
using Aras.Tools.TallaRia.Interfaces;
using Aras.Tools.TallaRia.Models;

namespace Aras.Tools.TallaRia.Implementations
{
    internal class PackageConfigManager : BasePackageConfig, IPackageConfigManager
    {
        internal PackageConfigManager(string configPath)
                : base(configPath)
        {
        }

        /// <summary>
        /// A null config, a missing Installation or an empty module list yields an empty list, not
        /// null. Otherwise there is one ModuleForInstall per module, in config order, and the label
        /// falls back to the module Id when empty.
        /// </summary>
        public IList<ModuleForInstall> GetModulesFromPackageConfig(PackageConfig configObject, IDictionary<string, PropertyModel> propertyDictionary)
        {
            IList<ModuleForInstall> modulesForInstall = new List<ModuleForInstall>();

            if (configObject == null || configObject.Installation == null ||
                !configObject.Installation.Modules.Any())
            {
                return modulesForInstall;
            }

            foreach (var module in configObject.Installation.Modules)
            {
                var moduleForInstall = new ModuleForInstall
                {
                    Id = module.Id,
                    LabelModule = string.IsNullOrEmpty(module.LabelModule) ? module.Id : module.LabelModule,
                    Description = module.Description, Optional = module.Optional
                };
                // Property names are separated by '|'. With StringSplitOptions.None, "a||b" gives
                // "a", "" and "b". The empty name is then dropped by GetProperties unless the
                // dictionary holds an empty key.
                var requiredProperties = !string.IsNullOrEmpty(module.RequiredProperties)
                        ? module.RequiredProperties.Split(new[] {'|'}, StringSplitOptions.None).ToList()
                        : new List<string>();
                var optionalProperties = !string.IsNullOrEmpty(module.OptionalProperties)
                        ? module.OptionalProperties.Split(new[] {'|'}, StringSplitOptions.None).ToList()
                        : new List<string>();

                moduleForInstall.SetProperties(GetProperties(requiredProperties, propertyDictionary),
                        GetProperties(optionalProperties, propertyDictionary));

                modulesForInstall.Add(moduleForInstall);
            }

            return modulesForInstall;
        }

        public IDictionary<string, PropertyModel> GetPropertyDictionary()
        {
            IDictionary<string, PropertyModel> propertiesModel = new Dictionary<string, PropertyModel>();

            // "/descendant-or-self::node()/property" selects every property element at any depth,
            // not only those under the root.
            XmlNodeList xmlList =
                    XmlService.GetNodeListByXPath(base.ConfigPath, "/descendant-or-self::node()/property");

            if (xmlList == null)
            {
                return propertiesModel;
            }

            foreach (XmlNode node in xmlList)
            {
                if (node.Attributes != null)
                {
                    var property = new PropertyModel();

                    // The name and value attributes must be present: the attribute indexer returns
                    // null for a missing attribute, and reading Value from it throws.
                    property.Name = node.Attributes["name"].Value;
                    property.Value = node.Attributes["value"].Value;
                    property.ValueIsSetByTask = false;
                    // Without a label attribute the property is shown under its name.
                    property.Label = node.Attributes["label"] != null
                            ? node.Attributes["label"].Value
                            : property.Name;

                    // The comparison is ordinal and case-sensitive, so only "true" marks a
                    // property read-only; "True" leaves it writable.
                    if (node.Attributes["readonly"] != null && string.Equals(
                                node.Attributes["readonly"].Value,
                                "true", StringComparison.Ordinal))
                    {
                        property.ReadOnly = true;
                    }

                    property.SystemProperty = false;
                    if (node.Attributes["type"] != null)
                    {
                        property.SetTypePropertyByString(node.Attributes["type"].Value);
                    }

                    // With duplicate names the first definition in the document wins, and later
                    // ones are ignored rather than causing an exception.
                    if (!propertiesModel.ContainsKey(property.Name))
                    {
                        propertiesModel.Add(property.Name, property);
                    }
                }
            }

            return propertiesModel;
        }

        /// <summary>
        /// Collects the names that xmlpeek elements write to, as placeholders with empty values.
        /// Each such element needs a property attribute, and for duplicate names the first one
        /// wins.
        /// </summary>
        public IDictionary<string, PropertyModel> GeXmlPeektPropertyDictionary()
        {
            IDictionary<string, PropertyModel> propertiesModel = new Dictionary<string, PropertyModel>();

            XmlNodeList xmlList =
                    XmlService.GetNodeListByXPath(base.ConfigPath, "/descendant-or-self::node()/xmlpeek");

            if (xmlList == null)
            {
                return propertiesModel;
            }

            foreach (XmlNode node in xmlList)
            {
                if (node.Attributes != null)
                {
                    var property = new PropertyModel();

                    property.Name = node.Attributes["property"].Value;
                    property.Value = string.Empty;

                    if (!propertiesModel.ContainsKey(property.Name))
                    {
                        propertiesModel.Add(property.Name, property);
                    }
                }
            }

            return propertiesModel;
        }

        /// <summary>
        /// Same placeholder collection as the xmlpeek variant, applied to jsonpeek elements.
        /// </summary>
        public IDictionary<string, PropertyModel> GeJsonPeektPropertyDictionary()
        {
            IDictionary<string, PropertyModel> propertiesModel = new Dictionary<string, PropertyModel>();

            XmlNodeList xmlList =
                    XmlService.GetNodeListByXPath(base.ConfigPath, "/descendant-or-self::node()/jsonpeek");

            if (xmlList == null)
            {
                return propertiesModel;
            }

            foreach (XmlNode node in xmlList)
            {
                if (node.Attributes != null)
                {
                    var property = new PropertyModel();

                    property.Name = node.Attributes["property"].Value;
                    property.Value = string.Empty;

                    if (!propertiesModel.ContainsKey(property.Name))
                    {
                        propertiesModel.Add(property.Name, property);
                    }
                }
            }

            return propertiesModel;
        }

        /// <summary>
        /// Same placeholder collection, applied to encrypt elements; only the target name is
        /// recorded, with an empty value.
        /// </summary>
        public IDictionary<string, PropertyModel> GetEncryptPropertyDictionary()
        {
            IDictionary<string, PropertyModel> propertiesModel = new Dictionary<string, PropertyModel>();

            XmlNodeList xmlList =
                    XmlService.GetNodeListByXPath(base.ConfigPath, "/descendant-or-self::node()/encrypt");

            if (xmlList == null)
            {
                return propertiesModel;
            }

            foreach (XmlNode node in xmlList)
            {
                if (node.Attributes != null)
                {
                    var property = new PropertyModel();

                    property.Name = node.Attributes["property"].Value;
                    property.Value = string.Empty;

                    if (!propertiesModel.ContainsKey(property.Name))
                    {
                        propertiesModel.Add(property.Name, property);
                    }
                }
            }

            return propertiesModel;
        }

        public IDictionary<string, PropertyModel> GetExecPropertyDictionary()
        {
            IDictionary<string, PropertyModel> propertiesModel = new Dictionary<string, PropertyModel>();

            // Here the property attribute is optional. Exec elements without it are skipped, not
            // read.
            XmlNodeList xmlList = XmlService.GetNodeListByXPath(ConfigPath, "/descendant-or-self::node()/exec");

            if (xmlList == null)
            {
                return propertiesModel;
            }

            foreach (XmlNode node in xmlList)
            {
                if (node.Attributes != null && node.Attributes["property"] != null)
                {
                    var property = new PropertyModel();

                    property.Name = node.Attributes["property"].Value;
                    property.Value = string.Empty;

                    if (!propertiesModel.ContainsKey(property.Name))
                    {
                        propertiesModel.Add(property.Name, property);
                    }
                }
            }

            return propertiesModel;
        }

        /// <summary>
        /// Same placeholder collection, applied to loadfile elements.
        /// </summary>
        public IDictionary<string, PropertyModel> GetLoadFilePropertyDictionary()
        {
            IDictionary<string, PropertyModel> propertiesModel = new Dictionary<string, PropertyModel>();

            XmlNodeList xmlList =
                    XmlService.GetNodeListByXPath(base.ConfigPath, "/descendant-or-self::node()/loadfile");

            if (xmlList == null)
            {
                return propertiesModel;
            }

            foreach (XmlNode node in xmlList)
            {
                if (node.Attributes != null)
                {
                    var property = new PropertyModel();

                    property.Name = node.Attributes["property"].Value;
                    property.Value = string.Empty;

                    if (!propertiesModel.ContainsKey(property.Name))
                    {
                        propertiesModel.Add(property.Name, property);
                    }
                }
            }

            return propertiesModel;
        }

        public PackageConfig ModifyConfigByProperty(PackageConfig configObject, IDictionary<string, PropertyModel> properties)
        {
            // An empty property set returns the same config object, unchanged.
            if (!properties.Any())
            {
                return configObject;
            }

            // Serializes the config to XML text, substitutes the resource entries of
            // ContentResourceFile.Resources, and deserializes the result into a new PackageConfig
            // object. The substitution uses the resources, not the property values.
            return XmlService.XmlDeserializeFromString<PackageConfig>(PackageConfigModificator.ModifyConfigByResources(XmlService.XmlSerializeToString(configObject), ContentResourceFile.Resources));
        }

        /// <summary>
        /// Mutates the given dictionary. For each resource entry, every label containing the tagged
        /// key has it replaced with the resource value. The entry is then added as a typed property
        /// if its TypeProperty names a known resource type.
        /// </summary>
        public void ModifyPropertiesByResource(IDictionary<string, PropertyModel> properties)
        {
            foreach (var resource in ContentResourceFile.Resources)
            {
                var valueOld = resource.Key.WrapInResourceTags();

                foreach (var property in properties.Where(property => property.Value.Label.Contains(valueOld)))
                {
                    property.Value.Label = property.Value.Label.Replace(valueOld, resource.Value);
                }

                // Enum.TryParse with ignoreCase true accepts any casing of a
                // ConstResourceTypeProperty name. The parsed value is then cast to TypeProperty by
                // its numeric value. Per the IDictionary contract, Add throws if a property with
                // the resource key already exists.
                if (resource.TypeProperty != null && Enum.TryParse(resource.TypeProperty, true, out ConstResourceFile.ConstResourceTypeProperty typeProperty))
                {
                    properties.Add(resource.Key,
                        new PropertyModel(resource.Key, (TypeProperty)typeProperty, resource.Value, false,
                            false));
                }
            }
        }

        /// <summary>
        /// Resolves names to models in the order given. Names missing from the dictionary are
        /// dropped silently, so the result can be shorter than the input.
        /// </summary>
        private static IList<PropertyModel> GetProperties(IList<string> propertiesAttributes,
                IDictionary<string, PropertyModel> propertyConfigDictionary)
        {
            IList<PropertyModel> properties = new List<PropertyModel>();

            foreach (var propertyAttribute in propertiesAttributes)
            {
                // FirstOrDefault on a dictionary yields a default KeyValuePair with a null Value
                // when nothing matches, which is why the check below tests Value rather than the
                // pair.
                var property =
                        propertyConfigDictionary.FirstOrDefault(n => n.Key == propertyAttribute);
                if (property.Value != null)
                {
                    properties.Add(property.Value);
                }
            }

            return properties;
        }
    }
}
