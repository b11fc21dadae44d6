/*
 * Resolves the macros in a package configuration and keeps the property values that feed them.
 * ModifyConfigByProperty walks the XML element tree and, for each element, runs its start tag (or
 * the whole element when it holds only text) through resource substitution, operator lexemes,
 * ${name} values, bare property names inside macros, function lexemes and finally C# evaluation of
 * whatever ${...} is left. The result is parsed back and its text and attributes are copied onto
 * the original node. A <property> element can update the shared property dictionary, so later
 * elements see its value, and an <if> element decides whether its children are visited.
 * PackageConfigWrapper builds that dictionary lazily from several sources and reloads the
 * configuration from disk whenever a task has changed a property.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Xml;
using Aras.Tools.TallaRia.Constants;
using Aras.Tools.TallaRia.Extensions;
using Aras.Tools.TallaRia.Exceptions;
using Aras.Tools.TallaRia.Helpers;
using Aras.Tools.TallaRia.Models;
using Aras.Tools.TallaRia.Resources;
using TaskExecutor = Aras.Tools.TallaRia.Helpers.TaskExecutor;
using Aras.Tools.TallaRia.Interfaces;

#endregion

namespace Aras.Tools.TallaRia.Implementations
{
    internal class PackageConfigModificator
    {
        /// <summary>
        /// Serves only as a presence test: with the greedy ".*" and Singleline it matches from the
        /// first "${" to the last "}" anywhere in the text, so any open-then-close pair counts as a
        /// remaining macro.
        /// </summary>
        private static readonly Regex RxMacro = new("\\$\\{.*\\}", RegexOptions.IgnoreCase | RegexOptions.Singleline | RegexOptions.IgnorePatternWhitespace);

        internal static XmlDocument ModifyConfigByProperty(XmlDocument doc, IDictionary<string, PropertyModel> properties, IList<ContentResource> resources)
        {
            // Enumerating an XmlDocument yields its top-level child nodes, such as the
            // declaration, comments and the root element; non-element nodes are skipped by the
            // callee. The document is changed in place and the same instance is returned.
            foreach (XmlNode element in doc)
            {
                ReplacePropertiesInXmlElement(element, properties, resources);
            }

            return doc;
        }

        private static void ReplacePropertiesInXmlElement(XmlNode element, IDictionary<string, PropertyModel> properties, IList<ContentResource> resources)
        {
            if (element is not XmlElement xmlElement)
            {
                return;
            }

            // A lone text child is kept so the text is substituted too, e.g. <a x="${p}">${q}</a>.
            // Otherwise the inner XML is cut out, e.g. <a x="1"><b/></a> becomes <a x="1"></a>, so
            // only this element's own attributes are processed here and the children are left to
            // the recursion below.
            var oldValue = xmlElement.ChildNodes.Count == 1 && xmlElement.FirstChild.NodeType == XmlNodeType.Text
                ? xmlElement.OuterXml
                : xmlElement.InnerXml.Length > 0
                    ? xmlElement.OuterXml.Replace(xmlElement.InnerXml, string.Empty)
                    : xmlElement.OuterXml;
            // The substituted string is parsed as a separate document whose root mirrors this
            // element; nothing is written back until the steps below copy it over.
            var docRoot = XmlService.GetDocumentFromXmlString(ReplacePropertiesInString(oldValue, properties, resources));

            if (docRoot.DocumentElement != null)
            {
                if (docRoot.DocumentElement.Name == "property")
                {
                    var packageProperty = XmlService.XmlDeserializeFromString<PropertyPackage>(docRoot.DocumentElement.OuterXml);

                    // A value that a task, the user or read-only status has fixed wins over the
                    // configuration's own <property> element; otherwise the substituted value is
                    // stored, so elements visited later resolve against it.
                    if (properties.ContainsKey(packageProperty.Name) && !properties[packageProperty.Name].ValueIsSetByTask &&
                        !properties[packageProperty.Name].ReadOnly && !properties[packageProperty.Name].SetByUser)
                    {
                        properties[packageProperty.Name].Value = packageProperty.Value;
                    }
                }

                if (xmlElement.Value != docRoot.DocumentElement.Value)
                {
                    xmlElement.Value = docRoot.DocumentElement.Value;
                }
                else if (xmlElement.ChildNodes.Count == 1 && xmlElement.FirstChild.NodeType == XmlNodeType.Text &&
                         xmlElement.FirstChild.Value != docRoot.DocumentElement.FirstChild.Value)
                {
                    xmlElement.FirstChild.Value = docRoot.DocumentElement.FirstChild.Value;
                }

                // Attributes are copied onto the original by name, which overwrites the ones
                // already there; none are removed.
                foreach (XmlAttribute attr in docRoot.DocumentElement.Attributes)
                {
                    xmlElement.SetAttribute(attr.Name, attr.Value);
                }
            }

            // Attributes of an <if> are already substituted when its condition runs. When the
            // condition is false, the children keep their unresolved macros and any <property>
            // elements among them leave the dictionary unchanged.
            if (xmlElement.HasChildNodes && CheckForIfValue(xmlElement))
            {
                foreach (var childNode in xmlElement.Cast<XmlNode>().Where(childNode => childNode.NodeType == XmlNodeType.Element))
                {
                    ReplacePropertiesInXmlElement(childNode, properties, resources);
                }
            }
        }

        /// <summary>
        /// Every element other than &lt;if&gt; passes. For an &lt;if&gt;, the node is turned into a
        /// task and executed with no context and no cancellation, and the task's result must be an
        /// OperationResult&lt;bool&gt;, or the cast throws.
        /// </summary>
        private static bool CheckForIfValue(XmlElement element)
        {
            if (element.Name != "if")
            {
                return true;
            }

            var packageIf = XmlService.GetTaskFromXmlNode(element);
            var operationResultIf = (OperationResult<bool>)TaskExecutor.ExecuteTask(packageIf, null, null, null, null, CancellationToken.None);
            return operationResultIf.Result;
        }

        /// <summary>
        /// Resources are always substituted. The macro steps run only when a "${...}" remains.
        /// Operators go first, so operator words that a property value brings in are not rewritten.
        /// Whole ${name} placeholders are filled next, then bare names still inside a macro become
        /// quoted literals, and then functions and code evaluation run.
        /// </summary>
        private static string ReplacePropertiesInString(string str, IDictionary<string, PropertyModel> properties, IList<ContentResource> resources)
        {
            string line = str;
            line = ReplaceResourceIntoLine(line, resources);
            if (RxMacro.Matches(line).Count > 0)
            {
                line = ReplecaValueByLexemOperator(line);
                line = ReplaceValueIntoLine(line, properties.ToList());
                line = ReplacePropertyInLine(line, properties.ToList());
                line = ReplecaValueByLexemFuncion(line, properties.ToList());
            }

            return line;
        }

        /// <summary>
        /// Splitting only on '\n' leaves any '\r' on each line, so CRLF input keeps its line
        /// endings. An empty string splits into one empty line, builds "\n" and returns "".
        /// </summary>
        internal static string ModifyConfigByResources(string configString, IList<ContentResource> resources)
        {
            StringBuilder resultString = new StringBuilder();

            foreach (string lineInConfig in configString.Split('\n'))
            {
                resultString.Append(ReplaceResourceIntoLine(lineInConfig, resources)).Append('\n');
            }

            // Drops the line break added after the last line.
            return resultString.ToString(0, resultString.Length - 1);
        }

        private static string ReplaceValueIntoLine(string lineResult, IList<KeyValuePair<string, PropertyModel>> properties)
        {
            // After every replacement i is set to -1, so the scan restarts from the first property
            // and placeholders brought in by a value get expanded too. For example, with a =
            // "${b}" and b = "x", "${a}" becomes "${b}" and then "x".
            for (var i = 0; i < properties.Count; i++)
            {
                var property = properties[i];
                var variableName = property.Key.WrapStringInTags("${", "}");

                // A value that holds its own placeholder would bring it back on every pass.
                if (!lineResult.Contains(variableName) || property.Value.Value?.Contains(variableName) == true)
                {
                    continue;
                }

                // Values are XML-escaped because the line is parsed back as XML afterwards.
                lineResult = lineResult.Replace(variableName, property.Value.Value.EscapeXmlCodes());
                // The loop ends as soon as no "${...}" at all remains, even if some properties
                // were never checked.
                if (RxMacro.Matches(lineResult).Count == 0)
                {
                    break;
                }

                i = -1;
            }

            return lineResult;
        }

        private static string ReplaceResourceIntoLine(string lineResult, IList<ContentResource> contentResources)
        {
            // Keys are replaced in list order, so a resource value that contains a later key is
            // expanded as well, but one that contains an earlier key is not. Unlike property
            // values, resource values are inserted without XML escaping.
            foreach (var resources in contentResources)
            {
                var keyResource = resources.Key.WrapInResourceTags();
                if (lineResult.Contains(keyResource))
                {
                    lineResult = lineResult.Replace(keyResource, resources.Value);
                }
            }

            return lineResult;
        }

        private static string ReplacePropertyInLine(string lineResult, IList<KeyValuePair<string, PropertyModel>> properties)
        {
            if (lineResult == null || !properties.Any())
            {
                return lineResult;
            }

            // The filter captures lineResult, which the loop reassigns, so each later property is
            // tested against the text as it stands after the earlier replacements.
            foreach (var property in properties.Where(x => x.Value.Value != null && lineResult.Contains(x.Key)))
            {
                // Removing "${" and "}" keeps an inserted value from opening or closing a macro
                // and so from upsetting the brace count in ReplaceSubStringByPropertyName.
                var preparedPropertyValue = property.Value.Value.Replace("${", string.Empty).Replace("}", string.Empty);
                lineResult = ReplaceSubStringByPropertyName(lineResult, property.Key, preparedPropertyValue.EscapeXmlCodes());
            }

            return lineResult;
        }

        /// <summary>
        /// Replaces every case-insensitive occurrence of the name that sits between allowed
        /// boundary characters and inside an unclosed macro with the value in single quotes. For
        /// example, with Count = 5 and both neighbours allowed, "${Count + 1}" becomes "${'5' +
        /// 1}".
        /// </summary>
        private static string ReplaceSubStringByPropertyName(string source, string propertyName, string propertyValue)
        {
            int fromIdx = 0;
            while (true)
            {
                var resultBuilder = new StringBuilder();
                var insertPropertyIdx = source.IndexOf(propertyName, fromIdx, StringComparison.OrdinalIgnoreCase);
                // The name must be followed by at least one character, since the character after
                // it is read below.
                if (insertPropertyIdx == -1 || insertPropertyIdx + propertyName.Length == source.Length)
                {
                    break;
                }

                var propertyLength = propertyName.Length;
                var lastCharPosition = insertPropertyIdx + propertyLength;

                char charBefore = source[insertPropertyIdx - 1];
                char charAfter = source[lastCharPosition];

                if (!ConstPackageConfig.AllowedSymbolBeforeProperty.Contains(charBefore) ||
                    !ConstPackageConfig.AllowedSymbolAfterProperty.Contains(charAfter))
                {
                    fromIdx = insertPropertyIdx + propertyLength;
                    continue;
                }

                string substring = source.Substring(0, insertPropertyIdx);

                // Splitting on a separator yields one more piece than there are separators, hence
                // the minus one. More "${" than "}" before the match means the match is inside an
                // open macro.
                int countOpenMacrosTag = substring.Split(new[] { "${" }, StringSplitOptions.None).Count() - 1;
                int countClosedMacrosTag = substring.Split(new[] { "}" }, StringSplitOptions.None).Count() - 1;

                if (countOpenMacrosTag <= countClosedMacrosTag || countOpenMacrosTag <= 0)
                {
                    fromIdx = insertPropertyIdx + propertyLength;
                    continue;
                }

                resultBuilder.Append(substring);
                resultBuilder.Append("'");
                resultBuilder.Append(propertyValue);
                resultBuilder.Append("'");
                resultBuilder.Append(source.Substring(lastCharPosition, source.Length - lastCharPosition));
                source = resultBuilder.ToString();
                // The resume point moves past the inserted literal, two quotes included, so the
                // value is never searched again.
                propertyLength = propertyValue.Length + 2;
                fromIdx = insertPropertyIdx + propertyLength;
            }

            return source;
        }

        private static string ReplecaValueByLexemOperator(string lineResult)
        {
            foreach (var lexem in LexemDefinition.ListOperators)
            {
                if (!lineResult.Contains(lexem.LexemName))
                {
                    continue;
                }

                // The lexeme is replaced only inside each "${...}" that holds no inner "}";
                // matching text outside macros is left alone.
                lineResult = Regex.Replace(lineResult, "\\$\\{[^}]*\\}", macro => macro.Value.Replace(lexem.LexemName, lexem.ReplaceDefault));
            }

            return lineResult;
        }

        private static string ReplecaValueByLexemFuncion(string lineResult, IList<KeyValuePair<string, PropertyModel>> properties)
        {
            if (lineResult == null)
            {
                return null;
            }

            // The filter reads the captured lineResult as it changes, so a lexeme removed while an
            // earlier one was being resolved is skipped.
            foreach (var lexem in LexemDefinition.ListFunctions.Where(x => lineResult.Contains(x.LexemName)))
            {
                // Each pass resolves one call and replaces every identical copy of it. If no value
                // can be produced, the QuameVanException reports the lexeme and the line.
                while (lineResult.Contains(lexem.LexemName))
                {
                    var repString = GetValueStringAndLexemFunction(lineResult, lexem, properties);

                    if (repString != null)
                    {
                        var replaceString = lineResult.ExtractFullValueBetweenTagsFunction(lexem.LexemName, lexem.StartTag, lexem.EndTag, false);
                        lineResult = lineResult.Replace(replaceString, repString);
                    }
                    else
                    {
                        throw new QuameVanException(CommonResources.ErrorParsingFunctionConfigFile.GetStringByFormat(lexem.LexemName, lineResult));
                    }
                }
            }

            // Runs on every call, including the recursive calls made for function arguments, so
            // macros inside an argument are evaluated before the function sees it.
            lineResult = ExecuteStringInCodeGenerator(lineResult);

            return lineResult;
        }

        private static string ExecuteStringInCodeGenerator(string source)
        {
            // One macro is evaluated and replaced per pass, until RxMacro no longer matches.
            while (RxMacro.Matches(source).Count > 0)
            {
                string valueBetweenTags = source.ExtractValueBetweenTagsFunction("$", "{", "}", true);
                var preparedStringForExecute = PreparationStringToPerform(valueBetweenTags);
                preparedStringForExecute = preparedStringForExecute.ReplaceQuotesToDoubleQuotes();

                try
                {
                    // A null result stands as an empty string, so the macro is still replaced and the loop moves on.
                    var operationResult = CodeGenerator.ExecuteCode<object>("return {0};".GetStringByFormat(preparedStringForExecute)) ?? string.Empty;

                    if (operationResult != null)
                    {
                        var operationResultString = ReorganizationStringAfterPerform(operationResult.ToString());
                        var replaceString = "{0}{1}{2}".GetStringByFormat("${", valueBetweenTags, "}");
                        source = source.Replace(replaceString, operationResultString);
                    }
                }
                catch (Exception exception)
                {
                    // The original exception goes only to the log; the QuameVanException that is
                    // thrown carries just the message with the line.
                    Logger.Instance.WriteLog.Error(
                        CommonResources.ErrorProcessingLinesInCodeGenerator.GetStringByFormat(source), exception);
                    throw new QuameVanException(CommonResources.ErrorProcessingLinesInCodeGenerator.GetStringByFormat(source));
                }
            }

            return source;
        }

        private static string PreparationStringToPerform(string str)
        {
            if (string.IsNullOrEmpty(str))
            {
                return str;
            }

            // Quoted text becomes a C# string literal with its quotes escaped, so a quote that a value
            // brings in cannot end the literal; the text between literals is code.
            return Regex.Replace(str, "'[^']*'|\"[^\"]*\"|[^'\"]+|.", part =>
            {
                var isLiteral = part.Length > 1 && (part.Value[0] == '\'' || part.Value[0] == '"');
                var text = isLiteral ? part.Value.Substring(1, part.Length - 2) : part.Value;
                text = text.UnescapeXmlCodes();
                text = isLiteral ? text : text.ReplaceQuotesToDoubleQuotes();
                text = text.ReplaceBackSlashToForwardSlash();
                text = text.ReplaceLineBreaks();
                return isLiteral ? "\"" + text.Replace("'", "\\u0027").Replace("\"", "\\u0022") + "\"" : text;
            });
        }

        /// <summary>
        /// Turns an evaluation result back into XML-safe text before it replaces the macro.
        /// </summary>
        private static string ReorganizationStringAfterPerform(string str)
        {
            if (string.IsNullOrEmpty(str))
            {
                return str;
            }

            str = str.RetrieveLineBreaks();
            str = str.EscapeXmlCodes();

            return str;
        }

        /// <summary>
        /// The argument between the lexeme's start and end tags is first resolved recursively, so
        /// nested functions and macros are evaluated from the inside out. DateTimeNow ignores it,
        /// and PropertyExists also gets the list of known property names. An unhandled type returns
        /// null, which the caller turns into an exception.
        /// </summary>
        private static string GetValueStringAndLexemFunction(string source, LexemFunction lexemFunction, IList<KeyValuePair<string, PropertyModel>> properties)
        {
            if (!source.Contains(lexemFunction.LexemName))
            {
                return null;
            }

            var value = source.ExtractValueBetweenTagsFunction(lexemFunction.LexemName, lexemFunction.StartTag, lexemFunction.EndTag, false);
            value = ReplecaValueByLexemFuncion(value, properties);

            switch (lexemFunction.LexemType)
            {
                case LexemType.IntParse:
                    return ImplementerConfigFunctions.FnIntParse(value);
                case LexemType.LongParse:
                    return ImplementerConfigFunctions.FnLongParse(value);
                case LexemType.DoubleParse:
                    return ImplementerConfigFunctions.FnDoubleParse(value);
                case LexemType.DateTimeParse:
                    return ImplementerConfigFunctions.FnDateTimeParse(value);
                case LexemType.DateTimeNow:
                    return ImplementerConfigFunctions.FnDateTimeNow();
                case LexemType.AssemblyGetVersion:
                    return ImplementerConfigFunctions.FnAssemblyGetVersion(value);
                case LexemType.EnvironmentGetVariable:
                    return ImplementerConfigFunctions.FnEnvironmentGetVariable(value);
                case LexemType.PropertyExists:
                    return ImplementerConfigFunctions.FnPropertyExists(value, properties.Select(x => x.Key).ToList());
                case LexemType.FileGetLength:
                    return ImplementerConfigFunctions.FnFileGetLength(value);
                case LexemType.StringGetLength:
                    return ImplementerConfigFunctions.FnStringGetLength(value);
                case LexemType.DirectoryExists:
                    return ImplementerConfigFunctions.FnDirectoryExists(value);
                case LexemType.FileExists:
                    return ImplementerConfigFunctions.FnFileExists(value);
                case LexemType.StringContains:
                    return ImplementerConfigFunctions.FnStringContains(value);
                case LexemType.StringReplace:
                    return ImplementerConfigFunctions.FnStringReplace(value);
                case LexemType.StringSubstring:
                    return ImplementerConfigFunctions.FnStringSubstring(value);
            }

            return null;
        }
    }

    /// <summary>
    /// Holds one package configuration path and caches both the parsed configuration and the merged
    /// property model; both are built on first use.
    /// </summary>
    public class PackageConfigWrapper : IPackageConfigWrapper
    {
        private readonly IPackageConfigManager _packageConfigManager;
        private readonly string _packageConfigPath;
        private readonly SystemProperties _systemProperties;
        private PackageConfig _packageConfig;
        private PropertyConfigModel _propertyConfigModel;

        public PackageConfigWrapper(string packageConfigPath, SystemProperties systemProperties)
        {
            // An empty path is rejected with the same exception as a null one.
            if (string.IsNullOrEmpty(packageConfigPath))
            {
                throw new ArgumentNullException(nameof(packageConfigPath));
            }

            _packageConfigManager = new PackageConfigManager(packageConfigPath);
            _packageConfigPath = packageConfigPath;
            _systemProperties = systemProperties;
        }

        public PackageConfigWrapper(string packageConfigPath) : this(packageConfigPath, new SystemProperties()) { }

        /// <summary>
        /// Read-only properties are left untouched. ValueIsSetByTask is what
        /// ReplacePropertiesInXmlElement checks before letting a &lt;property&gt; element overwrite
        /// a value, and WasChanged makes the next PackageConfig read rebuild the configuration.
        /// </summary>
        public void AddOrUpdatePropertyConfig(string key, string newValue)
        {
            if (PropertyConfigModel.PropertyConfigDictionary.TryGetValue(key, out var oldValue) && oldValue.ReadOnly)
            {
                return;
            }

            PropertyConfigModel[key].Value = newValue;
            PropertyConfigModel[key].ValueIsSetByTask = true;
            PropertyConfigModel.WasChanged = true;
        }

        public bool GetPropertyConfig(string key, out string value)
        {
            if (PropertyConfigModel.PropertyConfigDictionary.TryGetValue(key, out var result))
            {
                value = result.Value;
                return true;
            }

            value = null;
            return false;
        }

        public PackageConfig PackageConfig
        {
            get
            {
                if (_packageConfig == null)
                {
                    // This load must come before the WasChanged check: reading PropertyConfigModel
                    // may run InitializationProperties, which reads WithoutReloadedPackageConfig
                    // and then finds the configuration already cached instead of loading it again.
                    _packageConfig = XmlService.GetObjectFromXml<PackageConfig>(_packageConfigPath);
                }

                if (PropertyConfigModel.WasChanged)
                {
                    // A fresh copy is read from disk because the cached one already has its
                    // placeholders replaced and could not pick up new values.
                    var copyOfPackageConfig = XmlService.GetObjectFromXml<PackageConfig>(_packageConfigPath);
                    _packageConfig = _packageConfigManager.ModifyConfigByProperty(copyOfPackageConfig, PropertyConfigModel.PropertyConfigDictionary);
                    PropertyConfigModel.WasChanged = false;
                }

                return _packageConfig;
            }
        }

        /// <summary>
        /// Returns the cached configuration without applying pending property changes; only the
        /// first access loads it through PackageConfig.
        /// </summary>
        public PackageConfig WithoutReloadedPackageConfig
        {
            get
            {
                if (_packageConfig == null)
                {
                    _packageConfig = PackageConfig;
                }

                return _packageConfig;
            }
        }

        public bool PackageConfigContainsSystemProperties
        {
            get
            {
                // Checks the configuration's own property dictionary, not the merged model, so
                // system properties that come only from SystemProperties do not count.
                IDictionary<string, PropertyModel> dictionaty = _packageConfigManager.GetPropertyDictionary();
                return ConstSystemProperties.ConstSystemPropertyNames.Any(systemProperty => dictionaty.ContainsKey(systemProperty));
            }
        }

        public IList<ModuleForInstall> GetModulesFromPackageConfigByConfigPath => _packageConfigManager.GetModulesFromPackageConfig(
            WithoutReloadedPackageConfig, PropertyConfigDictionary);

        public ModuleInstallation GetUpdatedModule(string moduleId)
        {
            // No action name is passed, so the reader works on the module as a whole with the
            // current property values. First throws when the module id is absent.
            IReadOrderPackageConfig readOrderPackageConfig = new ReadOrderPackageConfig(_packageConfigPath, PropertyConfigDictionary, null);
            var packageScript = readOrderPackageConfig.GetModificationConfigByIdModule(moduleId);
            var copyOfSelectedModulePackageConfig = XmlService.XmlDeserializeFromString<PackageConfig>(packageScript.OuterXml);

            return copyOfSelectedModulePackageConfig.Installation.Modules.First(x => x.Id == moduleId);
        }

        public IDictionary<string, PropertyModel> PropertyConfigDictionary => PropertyConfigModel.PropertyConfigDictionary;

        public TreeNode<object> GetTasksTree(string moduleId, string actionName)
        {
            IReadOrderPackageConfig readOrderPackageConfig = new ReadOrderPackageConfig(_packageConfigPath, PropertyConfigModel.PropertyConfigDictionary, actionName);
            return readOrderPackageConfig.GetTasksTreeByIdModule(moduleId);
        }

        /// <summary>
        /// The first access merges all property sources and then substitutes resources into the
        /// values; later accesses return the same model.
        /// </summary>
        private PropertyConfigModel PropertyConfigModel
        {
            get
            {
                if (_propertyConfigModel == null)
                {
                    InitializationProperties();
                    _packageConfigManager.ModifyPropertiesByResource(_propertyConfigModel.PropertyConfigDictionary);
                }

                return _propertyConfigModel;
            }
        }

        private void InitializationProperties()
        {
            IDictionary<string, PropertyModel> propertyPackageConfig = _packageConfigManager.GetPropertyDictionary();
            // The model is assigned before WithoutReloadedPackageConfig is read below, so a
            // reentrant PropertyConfigModel access from PackageConfig sees it as non-null and does
            // not start a second initialization.
            _propertyConfigModel = new PropertyConfigModel(propertyPackageConfig);

            // Each source overwrites the keys of the ones before it: package properties, then
            // XmlPeek, JsonPeek, Encrypt, Exec and LoadFile entries, then system properties.
            foreach (var propertyPair in _packageConfigManager.GeXmlPeektPropertyDictionary())
            {
                _propertyConfigModel[propertyPair.Key] = propertyPair.Value;
            }

            foreach (var propertyPair in _packageConfigManager.GeJsonPeektPropertyDictionary())
            {
                _propertyConfigModel[propertyPair.Key] = propertyPair.Value;
            }

            foreach (var propertyPair in _packageConfigManager.GetEncryptPropertyDictionary())
            {
                _propertyConfigModel[propertyPair.Key] = propertyPair.Value;
            }

            foreach (var propertyPair in _packageConfigManager.GetExecPropertyDictionary())
            {
                _propertyConfigModel[propertyPair.Key] = propertyPair.Value;
            }

            foreach (var propertyPair in _packageConfigManager.GetLoadFilePropertyDictionary())
            {
                _propertyConfigModel[propertyPair.Key] = propertyPair.Value;
            }

            foreach (var property in _systemProperties.PropertyConfigFromDictionary)
            {
                if (_propertyConfigModel.PropertyConfigDictionary.TryGetValue(property.Key, out var propertyByPackage))
                {
                    // A system property the package also defines takes the package's type and
                    // system flag. Unless the user set it, it also takes the package value, and
                    // the package's own entry stays in the model.
                    property.Value.TypeProperty = propertyByPackage.TypeProperty;
                    property.Value.SystemProperty = propertyByPackage.SystemProperty;
                    if (!property.Value.SetByUser)
                    {
                        property.Value.Value = propertyByPackage.Value;
                    }
                    else
                    {
                        _propertyConfigModel[property.Key] = property.Value;
                    }
                }
                else
                {
                    _propertyConfigModel[property.Key] = property.Value;
                }
            }

            // These Package.* entries are always overwritten from the configuration path and
            // package info, whatever any earlier source supplied.
            _propertyConfigModel["Package.Dir"].Value = FileManager.GetParetnPathByPath(_packageConfigPath);
            _propertyConfigModel["Package.Description"].Value = WithoutReloadedPackageConfig.PackageInfo.Description;
            _propertyConfigModel["Package.Copyright"].Value = WithoutReloadedPackageConfig.PackageInfo.Copyright;
            _propertyConfigModel["Package.Type"].Value = WithoutReloadedPackageConfig.PackageInfo.TypePackage;
            _propertyConfigModel["Package.Owner"].Value = WithoutReloadedPackageConfig.PackageInfo.Owner;
        }
    }
}
