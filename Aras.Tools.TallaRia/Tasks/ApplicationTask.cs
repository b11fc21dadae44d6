/*
 * Checks whether an Innovator installation meets an application's prerequisites. It tests whether
 * a named package definition is present or absent as required, whether files exist or hold a given
 * value, and whether database variables exist or hold a given value. Every failed check appends a
 * line to _errorCompatibility, while passed checks are only logged. ExecuteTask runs the name
 * check first, then both checks for each condition, and turns any collected text into a false
 * result with a warning. The Innovator connection and directory are resolved lazily on first need
 * and reused for the rest of the run.
 */
using System;
using System.IO;
using System.Text;
using System.Threading;
using Aras.Tools.TallaRia.Extensions;
using Aras.Tools.TallaRia.Resources;
using Aras.Tools.TallaRia.Implementations;
using Aras.Tools.TallaRia.Interfaces;
using Aras.Tools.TallaRia.Models;
using Aras.Tools.TallaRia.Tasks.Common;
using Aras.Tools.TallaRia.Exceptions;
using Aras.Tools.TallaRia.Helpers;

namespace Aras.Tools.TallaRia.Tasks
{
    internal class ApplicationTask : BaseTaskGeneric<bool>
    {
        private readonly ArasApplication _arasApplication;
        private readonly InputParameters _inputParameters;
        /// <summary>
        /// Collects one line per failed check across the whole run; an empty buffer after all
        /// checks means success.
        /// </summary>
        private readonly StringBuilder _errorCompatibility = new StringBuilder();
        /// <summary>
        /// Created on first access through InnovatorWrapperModel and then reused, so one wrapper
        /// serves the name check and every variable check.
        /// </summary>
        private IInnovatorWrapper _innovatroWrapper;
        private string _innovatorDirectory;

        /// <summary>
        /// FailOnError and Warning come from the application definition and are handed to the base
        /// task.
        /// </summary>
        internal ApplicationTask(ArasApplication arasApplication, InputParameters inputParameters)
            : base(arasApplication.FailOnError, arasApplication.Warning)
        {
            _arasApplication = arasApplication;
            _inputParameters = inputParameters;
        }

        protected override void ExecuteTask(CancellationToken cancellationToken)
        {
            if (!string.IsNullOrEmpty(_arasApplication.NameApplication))
            {
                // Queried only when a name is configured; with no name, the package-definition
                // check is skipped entirely and no connection is made for it.
                bool amlPackageExists = InnovatorWrapperModel.NameExistsInPackageDefinition(_arasApplication.NameApplication);

                // Exists states what the definition requires. Required but missing is an error,
                // and forbidden but found is an error. Required and found is only logged, and
                // forbidden and not found produces nothing.
                if (_arasApplication.Exists && !amlPackageExists)
                {
                    _errorCompatibility.AppendLine(CommonResources.ApplicationNotExist.GetStringByFormat(_arasApplication.NameApplication));
                }

                if (!_arasApplication.Exists & amlPackageExists)
                {
                    _errorCompatibility.AppendLine(CommonResources.ApplicationShouldNotExist.GetStringByFormat(_arasApplication.NameApplication));
                }

                if (_arasApplication.Exists & amlPackageExists)
                {
                    Logger.Instance.WriteLog.Info(CommonResources.InnovatorDBContainsAMLPackage.GetStringByFormat(_arasApplication.NameApplication));
                }
            }

            // A condition may carry a Path, a DbVar or both. Each check returns at once when its
            // own field is empty, so a condition with neither adds nothing.
            foreach (ConditionApplication condition in _arasApplication.Conditions)
            {
                CheckConditionsPathCompatibility(condition);
                CheckConditionsDbVarCompatibility(condition);
            }

            // Trimming means a buffer holding only line breaks would count as success. Any real
            // message makes the result false and is also passed on as a warning.
            if (_errorCompatibility.ToString().Trim().Length > 0)
            {
                SetOperationResult(false);
                OperationResult.GetWarningFromString(_errorCompatibility.ToString().Trim());
            }
            else
            {
                SetOperationResult(true);
            }
        }

        private void CheckConditionsPathCompatibility(ConditionApplication condition)
        {
            if (string.IsNullOrEmpty(condition.Path))
            {
                // Nothing to do
                return;
            }

            // A rooted path is used as is. Only a relative path reads InnovatorDirectory, which
            // throws when no Innovator directory is configured.
            string path = Path.IsPathRooted(condition.Path) ?
                condition.Path :
                Path.Combine(InnovatorDirectory, condition.Path);

            var fileExists = FileManager.FileExists(path);

            // With no Value (null, empty or whitespace), the condition is a pure existence test:
            // ExpectedResult true requires the file and false forbids it.
            if (string.IsNullOrEmpty(condition.Value?.Trim()))
            {
                if (condition.ExpectedResult)
                {
                    if (!fileExists)
                    {
                        _errorCompatibility.AppendLine(CommonResources.FileNotExist.GetStringByFormat(path));
                    }
                    else
                    {
                        Logger.Instance.WriteLog.Info(CommonResources.FileExist.GetStringByFormat(path));
                    }
                }
                else
                {
                    if (fileExists)
                    {
                        _errorCompatibility.AppendLine(CommonResources.FileShouldNotExist.GetStringByFormat(path));
                    }
                }
            }
            else
            {
                // A missing file is read as null, which normalizes to an empty string and never
                // matches the non-blank Value this branch requires. A missing file therefore fails
                // when ExpectedResult is true and passes silently when it is false.
                var contentFile = fileExists ? FileManager.GetContentFileByPath(path) : null;

                // When the values match, only ExpectedResult false is a failure; when they differ,
                // only ExpectedResult true is a failure.
                if (AreConditionValuesEqual(condition.Value, contentFile))
                {
                    if (!condition.ExpectedResult)
                    {
                        _errorCompatibility.AppendLine(CommonResources.FileNotExistOrContentsFileEqualValue.GetStringByFormat(condition.Value, path));
                    }
                    else
                    {
                        Logger.Instance.WriteLog.Info(CommonResources.FileExist.GetStringByFormat(path) + CommonResources.ApplicationValue.GetStringByFormat(contentFile));
                    }
                }
                else
                {
                    if (condition.ExpectedResult)
                    {
                        _errorCompatibility.AppendLine(CommonResources.FileNotExistOrContentsFileNotEqualValue.GetStringByFormat(condition.Value, path));
                    }
                    else
                    {
                        if (fileExists)
                        {
                            Logger.Instance.WriteLog.Info(CommonResources.FileExist.GetStringByFormat(path) + CommonResources.ApplicationValue.GetStringByFormat(contentFile));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Compares first as normalized text and then, if that fails, as version numbers. Values
        /// that differ only in outer whitespace, line endings or a zero build part still match. For
        /// example, "12.0" and " 12.0.0\r\n" both become "12.0" and count as equal, while "12.0"
        /// and "12.1" do not.
        /// </summary>
        private static bool AreConditionValuesEqual(string expectedValue, string actualValue)
        {
            string normalizedExpectedValue = NormalizeConditionValue(expectedValue);
            string normalizedActualValue = NormalizeConditionValue(actualValue);

            if (string.Equals(normalizedExpectedValue, normalizedActualValue, StringComparison.Ordinal))
            {
                return true;
            }

            string normalizedExpectedVersion;
            string normalizedActualVersion;
            return TryNormalizeInnovatorVersion(normalizedExpectedValue, out normalizedExpectedVersion) &&
                TryNormalizeInnovatorVersion(normalizedActualValue, out normalizedActualVersion) &&
                string.Equals(normalizedExpectedVersion, normalizedActualVersion, StringComparison.Ordinal);
        }

        /// <summary>
        /// Null becomes an empty string, outer whitespace is removed, and both "\r\n" and a lone
        /// "\r" become "\n", so file contents compare equal whatever line endings they were saved
        /// with.
        /// </summary>
        private static string NormalizeConditionValue(string value)
        {
            return (value ?? string.Empty)
                .Trim()
                .Replace("\r\n", "\n")
                .Replace("\r", "\n");
        }

        private static bool TryNormalizeInnovatorVersion(string value, out string normalizedVersion)
        {
            normalizedVersion = null;

            if (string.IsNullOrWhiteSpace(value))
            {
                return false;
            }

            string[] versionParts = value.Split('.');
            if (versionParts.Length < 2 || versionParts.Length > 3)
            {
                return false;
            }

            int major;
            int minor;
            if (!int.TryParse(versionParts[0], out major) || !int.TryParse(versionParts[1], out minor))
            {
                return false;
            }

            // Defaults to zero, so a two-part version normalizes the same way as one whose third
            // part is 0.
            int build = 0;
            if (versionParts.Length == 3 && !int.TryParse(versionParts[2], out build))
            {
                return false;
            }

            normalizedVersion = build == 0
                ? $"{major}.{minor}"
                : $"{major}.{minor}.{build}";

            return true;
        }

        /// <summary>
        /// Unlike file contents, variable values are compared with plain string equality, with no
        /// trimming and no version matching, so "12.0" and "12.0.0" differ here.
        /// </summary>
        private void CheckConditionsDbVarCompatibility(ConditionApplication condition)
        {
            if (string.IsNullOrEmpty(condition.DbVar))
            {
                // Nothing to do
                return;
            }

            // A null result is treated as the variable not existing.
            string value = InnovatorWrapperModel.GetVariableValueByNameVariable(condition.DbVar);

            // With no Value, this is an existence test only: ExpectedResult true requires the
            // variable and false forbids it.
            if (string.IsNullOrEmpty(condition.Value?.Trim()))
            {
                if (condition.ExpectedResult)
                {
                    if (value == null)
                    {
                        _errorCompatibility.AppendLine(CommonResources.VariableNotFound.GetStringByFormat(condition.DbVar));
                    }
                    else
                    {
                        Logger.Instance.WriteLog.Info(CommonResources.VariableIsFoundInDB.GetStringByFormat(condition.DbVar));
                    }
                }
                else
                {
                    if (value != null)
                    {
                        _errorCompatibility.AppendLine(CommonResources.VariableShouldNotExistInDb.GetStringByFormat(condition.DbVar));
                    }
                }
            }
            else
            {
                // When a Value is given, a missing variable is an error whether ExpectedResult is
                // true or false.
                if (value == null)
                {
                    _errorCompatibility.AppendLine(CommonResources.VariableNotFound.GetStringByFormat(condition.DbVar));
                }
                else
                {
                    if (condition.ExpectedResult)
                    {
                        if (value != condition.Value)
                        {
                            _errorCompatibility.AppendLine(CommonResources.VariableNotFoundOrNotEquals.GetStringByFormat(condition.DbVar, condition.Value));
                        }
                        else
                        {
                            Logger.Instance.WriteLog.Info(CommonResources.VariableIsFoundInDB.GetStringByFormat(condition.DbVar) + CommonResources.ApplicationValue.GetStringByFormat(value));
                        }
                    }
                    else
                    {
                        if (value == condition.Value)
                        {
                            _errorCompatibility.AppendLine(CommonResources.VariableShouldNotEqualValue.GetStringByFormat(condition.DbVar, condition.Value));
                        }
                        else
                        {
                            Logger.Instance.WriteLog.Info(CommonResources.VariableIsFoundInDB.GetStringByFormat(condition.DbVar) + CommonResources.ApplicationValue.GetStringByFormat(value));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Read from the system properties and cached after the first successful read. An empty
        /// setting is never cached, so every access then throws QuameVanException.
        /// </summary>
        private string InnovatorDirectory
        {
            get
            {
                if (string.IsNullOrEmpty(_innovatorDirectory))
                {
                    if (string.IsNullOrEmpty(_inputParameters.SystemProperties.InnovatorDirectory.Value))
                    {
                        throw new QuameVanException(CommonResources.ErrorCheckDependencyApplicationNotExistInnovatorDir);
                    }

                    _innovatorDirectory = _inputParameters.SystemProperties.InnovatorDirectory.Value;
                }

                return _innovatorDirectory;
            }
        }

        /// <summary>
        /// Built on first use from the URL, database, user name and password in the system
        /// properties; the package-name check and the variable checks share this one instance.
        /// </summary>
        private IInnovatorWrapper InnovatorWrapperModel => _innovatroWrapper ??
            (_innovatroWrapper = new InnovatorWrapper(_inputParameters.SystemProperties.InnovatorUrl.Value, _inputParameters.SystemProperties.InnovatorDb.Value,
                _inputParameters.SystemProperties.InnovatorUserName.Value, _inputParameters.SystemProperties.InnovatorPassword.Value));
    }
}
