/*
 * Thin wrappers over DirectoryInfo and FileInfo that expose a few members and return wrapped
 * objects for related entries, so callers such as IOWrapper hand out these types instead of the
 * framework ones.
 */
using System.IO;
using System.Linq;

namespace Aras.Tools.SolutionUpgrade.Wrappers
{
    public class DirectoryInfoWrapper
    {
        private readonly DirectoryInfo directoryInfo;

        public DirectoryInfoWrapper(DirectoryInfo directoryInfo)
        {
            this.directoryInfo = directoryInfo;
        }


        public string Name => directoryInfo.Name;
        public string FullName => directoryInfo.FullName;
        /// <summary>
        /// FileSystemInfo caches state, so Exists reflects the last read until Refresh is called.
        /// </summary>
        public bool Exists => directoryInfo.Exists;
        /// <summary>
        /// Returns null at a root, where DirectoryInfo has no parent.
        /// </summary>
        public DirectoryInfoWrapper Parent => directoryInfo.Parent != null ? new DirectoryInfoWrapper(directoryInfo.Parent) : null;

        public void Create()
        {
            directoryInfo.Create();
        }

        public void Refresh()
        {
            directoryInfo.Refresh();
        }

        public FileInfoWrapper[] GetFiles(string searchPattern, SearchOption searchOption)
        {
            // Each matching FileInfo is wrapped into a new array.
            return directoryInfo.GetFiles(searchPattern, searchOption).Select(f => new FileInfoWrapper(f)).ToArray();
        }

        public DirectoryInfoWrapper[] GetDirectories()
        {
            return directoryInfo.GetDirectories().Select(d => new DirectoryInfoWrapper(d)).ToArray();
        }
    }

    public class FileInfoWrapper
    {
        private FileInfo fileInfo;

        public FileInfoWrapper(FileInfo fileInfo)
        {
            this.fileInfo = fileInfo;
        }

        public string Name => fileInfo.Name;
        public string FullName => fileInfo.FullName;
        public string DirectoryName => fileInfo.DirectoryName;
        /// <summary>
        /// Builds a new wrapper on each read.
        /// </summary>
        public DirectoryInfoWrapper Directory => new DirectoryInfoWrapper(fileInfo.Directory);
        public long Length => fileInfo.Length;

        /// <summary>
        /// Setting the value writes the attributes to the file on disk.
        /// </summary>
        public FileAttributes Attributes { get => fileInfo.Attributes; set => fileInfo.Attributes = value; }

        public void Delete()
        {
            fileInfo.Delete();
        }
    }
}
