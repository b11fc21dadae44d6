/*
 * Copies package files into a target directory built from the relative path and the Copy element's
 * ToDirect. Sources come from a file set resolved against the package path, from a single named
 * file, or from both. Each source is paired with a destination relative to the target, every pair
 * is copied in turn, and one summary line is logged afterwards.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Aras.Tools.TallaRia.Extensions;
using Aras.Tools.TallaRia.Resources;
using Aras.Tools.TallaRia.Implementations;
using Aras.Tools.TallaRia.Models;
using Aras.Tools.TallaRia.Tasks.Common;

namespace Aras.Tools.TallaRia.Tasks
{
    internal class CopyTask : BaseTask
    {
        private readonly Copy _copy;
        private readonly string _relativePath;
        private readonly string _packagePath;

        internal CopyTask(Copy copy, string relativePath, string packagePath)
            : base(copy.FailOnError)
        {
            _copy = copy;
            // A null relative path becomes empty, so the Path.Combine below yields just ToDirect.
            _relativePath = relativePath ?? string.Empty;
            _packagePath = packagePath;
        }

        protected override void ExecuteTask(CancellationToken cancellationToken)
        {
            IList<KeyValuePair<string, string>> files = new List<KeyValuePair<string, string>>();
            string targetPath = Path.Combine(_relativePath, _copy.ToDirect);

            if (_copy.FileSet != null)
            {
                // The file set is parsed only when at least one of its include or exclude lists is
                // non-empty; otherwise files stays empty.
                if ((_copy.FileSet.Include.Any() || _copy.FileSet.Exclude.Any())
                    || (_copy.FileSet.ExcludesFile.Any() || _copy.FileSet.IncludesFile.Any()))
                {
                    // Here will start the parsing of all includes, excludes and the includes file
                    var parsingFileSet = new Common.ParsingFileSet(_copy.FileSet, _packagePath);
                    files = parsingFileSet.GetFiles();
                }
            }

            if (!string.IsNullOrEmpty(_copy.File))
            {
                // A single File is copied straight into targetPath: its relative folder is empty, so
                // Path.Combine below yields the target path itself.
                string sourceDirectory = Path.Combine(_packagePath, _copy.File);
                files.Add(new KeyValuePair<string, string>(sourceDirectory, string.Empty));
            }

            // Key is the source path and Value the path relative to targetPath, so an entry from
            // the set keeps its subfolder under the target.
            foreach (var copyFile in files)
            {
                string targetFile = Path.Combine(targetPath, copyFile.Value);
                FileManager.CopyFileByPath(copyFile.Key, targetFile, true);
            }

            // The suffix makes the noun plural only for counts above one: 3 gives "s", while 1 and
            // 0 give none.
            Logger.Instance.WriteLog.Info(CommonResources.CopyingFileTo.GetStringByFormat(files.Count, files.Count > 1 ? "s" : string.Empty, targetPath));
        }
    }
}
