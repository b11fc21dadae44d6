/*
 * Reads a whole text file and stores its content as a named package property through the config
 * wrapper, replacing any earlier value of that property; a missing file or an unknown encoding
 * name throws from the framework, and BaseTask receives FailOnError when the task is built.
 */
using System.IO;
using System.Text;
using System.Threading;
using Aras.Tools.TallaRia.Extensions;
using Aras.Tools.TallaRia.Interfaces;
using Aras.Tools.TallaRia.Models;
using Aras.Tools.TallaRia.Resources;
using Aras.Tools.TallaRia.Tasks.Common;

namespace Aras.Tools.TallaRia.Tasks;

/// <summary>Loads a text file into a property.</summary>
internal class LoadFileTask(LoadFile loadFile, IPackageConfigWrapper packageConfigWrapper) : BaseTask(loadFile.FailOnError)
{
    #region Private fields

    private readonly LoadFile _loadFile = loadFile;

    private readonly IPackageConfigWrapper _packageConfigWrapper = packageConfigWrapper;

    #endregion

    #region Methods

    /// <summary>
    ///     Reads <see cref="LoadFile.FilePath" /> as given, in <see cref="LoadFile.Encoding" /> (UTF-8
    ///     when not set), into <see cref="LoadFile.Property" />.
    /// </summary>
    protected override void ExecuteTask(CancellationToken cancellationToken)
    {
        Logger.Instance.WriteLog.Info(CommonResources.LoadingFile.GetStringByFormat(_loadFile.FilePath, _loadFile.Property));
        // A relative FilePath is resolved against the process working directory, which this line
        // logs; File.ReadAllText below resolves it the same way.
        Logger.Instance.WriteLog.Debug(CommonResources.FilePathIs.GetStringByFormat(Path.GetFullPath(_loadFile.FilePath)));

        // Encoding.GetEncoding throws ArgumentException for a name it does not know; a byte order
        // mark in the file still overrides the chosen encoding inside ReadAllText.
        Encoding encoding = string.IsNullOrEmpty(_loadFile.Encoding) ? Encoding.UTF8 : Encoding.GetEncoding(_loadFile.Encoding);
        _packageConfigWrapper.AddOrUpdatePropertyConfig(_loadFile.Property, File.ReadAllText(_loadFile.FilePath, encoding));
    }

    #endregion
}
