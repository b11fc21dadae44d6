using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Aras.Tools.TallaRia.Extensions;
using Aras.Tools.TallaRia.Models;
using Aras.Tools.TallaRia.Resources;
using Aras.Tools.TallaRia.Tasks.Common;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Aras.Tools.TallaRia.Tasks;

/// <summary>Provide JSONPoke functionality</summary>
internal class JsonPokeTask(JsonPoke jsonPoke, string relativePath) : BaseTask(jsonPoke.FailOnError)
{
    #region Constants

    private const string ReplaceAction = "replace";

    private const string AddAction = "add";

    private const string RemoveAction = "remove";

    #endregion

    #region Private fields

    private readonly JsonPoke _jsonPoke = jsonPoke;

    private readonly string _relativePath = relativePath ?? string.Empty;

    #endregion

    #region Methods

    /// <summary>
    ///     Applies <see cref="JsonPoke.Action" /> with <see cref="JsonPoke.Value" /> to every token the
    ///     JSONPath selects and writes the file back: replace (the default) sets the value, add
    ///     appends it to an array or merges it into an object, remove deletes the token. A value
    ///     replacing a string stays a string; otherwise JSON text is read as JSON.
    /// </summary>
    protected override void ExecuteTask(CancellationToken cancellationToken)
    {
        string fullFileName = Path.Combine(_relativePath, _jsonPoke.File);
        JObject jObject;
        using (var jsonReader = new JsonTextReader(new StringReader(File.ReadAllText(fullFileName))) { DateParseHandling = DateParseHandling.None })
        {
            jObject = JObject.Load(jsonReader);
        }

        IList<JToken> tokens = jObject.SelectTokens(_jsonPoke.Path).ToList();
        if (tokens.Count == 0)
        {
            Logger.Instance.WriteLog.Info(CommonResources.NoMatchingNodesFoundForPathExpression.GetStringByFormat(_jsonPoke.Path, fullFileName));
            return;
        }

        Logger.Instance.WriteLog.Info(CommonResources.FoundNodesMatchingPathExpression.GetStringByFormat(tokens.Count, _jsonPoke.Path, fullFileName));
        foreach (JToken token in tokens)
        {
            switch (string.IsNullOrEmpty(_jsonPoke.Action) ? ReplaceAction : _jsonPoke.Action.ToLowerInvariant())
            {
                case ReplaceAction:
                    token.Replace(token.Type == JTokenType.String ? new JValue(_jsonPoke.Value) : ParseValue(_jsonPoke.Value));
                    break;
                case AddAction when token is JArray array:
                    array.Add(ParseValue(_jsonPoke.Value));
                    break;
                case AddAction when token is JObject jsonObject:
                    jsonObject.Merge(ParseValue(_jsonPoke.Value));
                    break;
                case RemoveAction:
                    (token.Parent is JProperty ? token.Parent : token).Remove();
                    break;
                default:
                    throw new NotSupportedException(_jsonPoke.Action);
            }
        }

        File.WriteAllText(fullFileName, jObject.ToString(Formatting.Indented));
    }

    /// <summary>
    ///     JSON text becomes its token; anything else a string.
    /// </summary>
    private static JToken ParseValue(string value)
    {
        try
        {
            return JToken.Parse(value);
        }
        catch (JsonReaderException)
        {
            return new JValue(value);
        }
    }

    #endregion
}
