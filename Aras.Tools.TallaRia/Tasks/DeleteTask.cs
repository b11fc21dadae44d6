/*
 * Deletes files chosen by a file set and/or a single named file under the relative path, then
 * removes empty subfolders beneath the folders the file set reports, and finally deletes an
 * optional whole directory. Files go first so that folders emptied by those deletions are already
 * empty when tested. Counts of deleted files and folders are logged at the end.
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
    internal class DeleteTask : BaseTask
    {
        private readonly Delete _delete;
        private readonly string _relativePath;

        internal DeleteTask(Delete delete, string relativePath)
            : base(delete.FailOnError)
        {
            _delete = delete;
            // Null becomes empty, so Path.Combine returns the file name unchanged.
            _relativePath = relativePath ?? string.Empty;
        }

        protected override void ExecuteTask(CancellationToken cancellationToken)
        {
            IList<KeyValuePair<string, string>> files = new List<KeyValuePair<string, string>>();
            IList<string> directories = new List<string>();

            if (_delete.FileSet != null)
            {
                if ((_delete.FileSet.Include.Any() || _delete.FileSet.Exclude.Any())
                    || (_delete.FileSet.ExcludesFile.Any() || _delete.FileSet.IncludesFile.Any()))
                {
                    // Here will start the parsing of all includes and excludes
                    var parsingFileSet = new Common.ParsingFileSet(_delete.FileSet, _relativePath);
                    // Unlike CopyTask, the file set is resolved against the relative path. The
                    // folder list is filled only on this path, so a lone File never triggers
                    // folder cleanup.
                    files = parsingFileSet.GetFiles();
                    directories = parsingFileSet.GetDeletedFolders();
                }
            }

            if (!string.IsNullOrEmpty(_delete.File))
            {
                string file = Path.Combine(_relativePath, _delete.File);
                // Only the key is used when deleting, so the value is left null.
                files.Add(new KeyValuePair<string, string>(file, null));
            }

            foreach (KeyValuePair<string, string> kvpFile in files)
            {
                FileManager.DeleteFile(kvpFile.Key);
            }

            // Delete all empty directories under FileSet
            int numFoldersDeleted = 0;
            foreach (string folderPath in directories)
            {
                // GetDirectories returns only immediate children, so only those are tested; a
                // child holding nothing but an empty folder is not empty and stays.
                var subFolders = new DirectoryInfo(folderPath).GetDirectories();
                foreach (var subFolder in subFolders)
                {
                    if (FileManager.DeleteDirectoryIfEmpty(subFolder.FullName))
                    {
                        numFoldersDeleted++;
                    }
                }
            }

            Logger.Instance.WriteLog.Info(CommonResources.DeletingFile.GetStringByFormat(files.Count, files.Count > 1 ? "s" : string.Empty));

            // Dir is passed as given, not combined with the relative path. The pre-increment adds
            // it to the folder count, so two emptied subfolders plus Dir logs 3.
            if (!string.IsNullOrEmpty(_delete.Dir))
            {
                FileManager.DeleteDirectory(_delete.Dir);
                Logger.Instance.WriteLog.Info(CommonResources.DeletingDirectory.GetStringByFormat(++numFoldersDeleted));
            }
            else
            {
                Logger.Instance.WriteLog.Info(CommonResources.DeletingDirectory.GetStringByFormat(numFoldersDeleted));
            }
        }
    }
}
