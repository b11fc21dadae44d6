/*
 * Reads a JSON file, selects tokens with a JSONPath expression and, when exactly one token
 * matches, stores its value as a string in the package configuration under the configured
 * property. No match only logs a message and leaves the property unchanged; several matches mark
 * the task as failed through its operation result rather than by throwing, and nothing is stored.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Aras.Tools.TallaRia.Extensions;
using Aras.Tools.TallaRia.Interfaces;
using Aras.Tools.TallaRia.Models;
using Aras.Tools.TallaRia.Resources;
using Aras.Tools.TallaRia.Tasks.Common;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Aras.Tools.TallaRia.Tasks;

/// <summary>Provide JSONPeek functionality</summary>
internal class JsonPeekTask(JsonPeek jsonPeek, string relativePath, IPackageConfigWrapper packageConfigWrapper) : BaseTask(jsonPeek.FailOnError)
{
    private readonly IPackageConfigWrapper _packageConfigWrapper = packageConfigWrapper;

    #region Private fields

    /// <summary>
    ///     Store setting for json peek
    /// </summary>
    private readonly JsonPeek _jsonPeek = jsonPeek;

    /// <summary>
    /// A null path becomes empty, so the file name below is then used as given.
    /// </summary>
    private readonly string _relativePath = relativePath ?? string.Empty;

    #endregion

    #region Methods

    /// <summary>
    ///     Applies jsonpath to a json property and put into property named <see cref="JsonPeek.Property" />.
    ///     If jsonpath isn't found, the <see cref="JsonPeek.Property" /> property is left unchanged.
    ///     In case when jsonpath has several matches task stops execution with error.
    /// </summary>
    protected override void ExecuteTask(CancellationToken cancellationToken)
    {
        string fullFileName = Path.Combine(_relativePath, _jsonPeek.File);
        string jsonString = File.ReadAllText(fullFileName);
        JObject? jObject = null;
        // Date parsing is turned off so date-like strings stay as the exact text in the file
        // instead of being converted.
        using (var stringReader = new StringReader(jsonString))
        {
            using JsonReader jsonReader = new JsonTextReader(stringReader)
            {
                DateParseHandling = DateParseHandling.None
            };
            jObject = JObject.Load(jsonReader);
        }

        // SelectTokens is lazy; the count and First below each run the query over the document.
        IEnumerable<JToken> tokenResults = jObject.SelectTokens(_jsonPeek.Path);
        int matchesCount = tokenResults.Count();
        if (matchesCount == 0)
        {
            Logger.Instance.WriteLog.Info(CommonResources.NoMatchingNodesFoundForPathExpression.GetStringByFormat(_jsonPeek.Path, fullFileName));
            return;
        }

        if (matchesCount == 1)
        {
            // Exactly one match: its value as a string is stored, adding the property or
            // overwriting an existing one.
            var jsonValue = tokenResults.First().Value<string>();
            Logger.Instance.WriteLog.Info(CommonResources.FoundNodeWithPathExpression.GetStringByFormat(_jsonPeek.Path, fullFileName));
            _packageConfigWrapper.AddOrUpdatePropertyConfig(_jsonPeek.Property, jsonValue);
        }
        else
        {
            // The status and message are set without throwing, so the method ends normally and the
            // property keeps its earlier value.
            OperationResult.Status = StatusResult.Fail;
            OperationResult.ErrorMessage = CommonResources.MultipleMatchingNodesFoundForPathExpression.GetStringByFormat(_jsonPeek.Path,
                fullFileName);
        }
    }

    #endregion
}
