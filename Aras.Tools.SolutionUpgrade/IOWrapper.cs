/*
 * Puts file-system calls behind IIOWrapper. Most methods first pass the path through
 * NormalizeLongPath, which adds the Windows extended-length prefix to long paths. Reads,
 * enumerations and lookups of existing entries then go through ResolvePathWithLogging, which asks
 * FileNamesResolver for the on-disk casing and reports any difference through
 * PathResolutionLogger. Calls that create, write, delete directories or test directory existence
 * use the normalized path without that lookup. The Path helpers other than PathGetFullPath and
 * PathIsPathRooted pass straight to System.IO.Path with no normalization.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Xml;
using Aras.Tools.SolutionUpgrade.Extensions;
using Aras.Tools.SolutionUpgrade.Wrappers;

namespace Aras.Tools.SolutionUpgrade
{
    public class IOWrapper : IIOWrapper
    {
        /// <summary>
        /// The Windows extended-length prefix, which lifts the classic path-length limit;
        /// NormalizeLongPath strips it from input and adds it back when needed.
        /// </summary>
        private const string veryLongPathPrefix = @"\\?\";
        
        /// <summary>
        /// Logger for path resolution issues related to AML package case sensitivity problems.
        /// </summary>
        internal Action<string> PathResolutionLogger { get; set; }

        /// <summary>
        /// Resolves a file path with case-sensitive handling and logs warnings when case issues are detected in AML package references.
        /// </summary>
        /// <param name="normalizedLongPath">The normalized path to resolve.</param>
        /// <param name="operation">Description of the operation being performed (for logging context).</param>
        /// <returns>The resolved path with correct casing, or original path if resolution fails.</returns>
        private string ResolvePathWithLogging(string normalizedLongPath, string operation)
        {
            // The resolver returns null when a segment does not exist or the path is blank, and
            // keeps a leading extended-length prefix on success.
            var resolvedPath = FileNamesResolver.ResolveRealFilePathCaseInsensitive(normalizedLongPath);
            
            // Log if case resolution was needed (indicates package metadata issues)
            if (resolvedPath != null && !string.Equals(resolvedPath, normalizedLongPath, StringComparison.Ordinal))
            {
                // The message is built only when the resolved string differs ordinally from the
                // input.
                var issueMessage = $"[IOWrapper] {operation}: Case sensitivity issue detected in AML package path. " +
                                 $"Corrected from '{normalizedLongPath}' to '{resolvedPath}'. " +
                                 "Please verify the package uses correct file/folder casing.";
                // With no logger assigned, the correction still applies but nothing is reported.
                PathResolutionLogger?.Invoke(issueMessage);
            }
            
            // On failure the normalized path goes through unchanged, so the framework call reports
            // the missing entry in its usual way.
            return resolvedPath ?? normalizedLongPath;
        }

        public DirectoryInfo DirectoryCreateDirectory(string path)
        {
            var normalizedLongPath = NormalizeLongPath(path);
            // Creation skips case resolution because the target may not exist yet.
            return Directory.CreateDirectory(normalizedLongPath);
        }

        public bool DirectoryExists(string path)
        {
            var normalizedLongPath = NormalizeLongPath(path);
            // Tested on the normalized path as given, with no case correction.
            return Directory.Exists(normalizedLongPath);
        }

        public void DirectoryDelete(string path)
        {
            var normalizedLongPath = NormalizeLongPath(path);
            // Non-recursive delete; the framework throws if the directory is not empty.
            Directory.Delete(normalizedLongPath);
        }

        public void DirectoryDelete(string path, bool recursive)
        {
            var normalizedLongPath = NormalizeLongPath(path);
            // With recursive true, contents are removed too.
            Directory.Delete(normalizedLongPath, recursive);
        }

        public string[] DirectoryGetFiles(string path)
        {
            var normalizedLongPath = NormalizeLongPath(path);
            // Results are sorted ordinal case-insensitively, so callers get a stable order
            // independent of file-system enumeration order; for example "b.xml", "A.xml" come back
            // as "A.xml", "b.xml".
            return Directory.GetFiles(ResolvePathWithLogging(normalizedLongPath, "DirectoryGetFiles")).OrderBy(file => file, StringComparer.OrdinalIgnoreCase).ToArray();
        }

        public string[] DirectoryGetFiles(string path, string searchPattern)
        {
            var normalizedLongPath = NormalizeLongPath(path);
            return Directory.GetFiles(ResolvePathWithLogging(normalizedLongPath, "DirectoryGetFiles"), searchPattern).OrderBy(file => file, StringComparer.OrdinalIgnoreCase).ToArray();
        }

        public string[] DirectoryGetFiles(string path, string searchPattern, SearchOption searchOption)
        {
            var normalizedLongPath = NormalizeLongPath(path);
            return Directory.GetFiles(ResolvePathWithLogging(normalizedLongPath, "DirectoryGetFiles"), searchPattern, searchOption).OrderBy(file => file, StringComparer.OrdinalIgnoreCase).ToArray();
        }

        public string[] DirectoryGetDirectories(string path)
        {
            var normalizedLongPath = NormalizeLongPath(path);
            // Unlike DirectoryGetFiles, the result keeps file-system order.
            return Directory.GetDirectories(ResolvePathWithLogging(normalizedLongPath, "DirectoryGetDirectories"));
        }

        public string DirectoryGetParentFullName(string path)
        {
            var normalizedLongPath = NormalizeLongPath(path);
            // Casing is resolved before the parent is taken, so the parent name reflects the
            // on-disk casing.
            return Directory.GetParent(ResolvePathWithLogging(normalizedLongPath, "DirectoryGetParentFullName")).FullName;
        }

        public IEnumerable<string> DirectoryEnumerateDirectories(string path)
        {
            var normalizedLongPath = NormalizeLongPath(path);
            // Lazy enumeration; entries are read as the caller iterates.
            return Directory.EnumerateDirectories(ResolvePathWithLogging(normalizedLongPath, "DirectoryEnumerateDirectories"));
        }

        public IEnumerable<string> DirectoryEnumerateFiles(string path)
        {
            var normalizedLongPath = NormalizeLongPath(path);
            return Directory.EnumerateFiles(ResolvePathWithLogging(normalizedLongPath, "DirectoryEnumerateFiles"));
        }

        public FileInfoWrapper NewFileInfoWrapper(string path)
        {
            var normalizedLongPath = NormalizeLongPath(path);
            // The wrapped FileInfo points at the case-corrected path when one was found.
            return new FileInfoWrapper(new FileInfo(ResolvePathWithLogging(normalizedLongPath, "NewFileInfoWrapper")));
        }

        public DirectoryInfoWrapper NewDirectoryInfoWrapper(string path)
        {
            var normalizedLongPath = NormalizeLongPath(path);
            // No case resolution here, so the wrapper keeps the casing the caller passed.
            return new DirectoryInfoWrapper(new DirectoryInfo(normalizedLongPath));
        }

        public string PathCombine(params string[] paths)
        {
            // Pure string operations with no normalization or disk access.
            return Path.Combine(paths);
        }

        public string PathGetTempPath()
        {
            return Path.GetTempPath();
        }

        public string PathGetRandomFileName()
        {
            return Path.GetRandomFileName();
        }

        public string PathGetFileName(string path)
        {
            return Path.GetFileName(path);
        }

        public string PathGetDirectoryName(string path)
        {
            return Path.GetDirectoryName(path);
        }

        public string PathGetFullPath(string path)
        {
            var normalizedLongPath = NormalizeLongPath(path);
            // The case-corrected path is expanded, so the result carries on-disk casing when the
            // entry exists.
            return Path.GetFullPath(ResolvePathWithLogging(normalizedLongPath, "PathGetFullPath"));
        }

        public bool PathIsPathRooted(string path)
        {
            var normalizedLongPath = NormalizeLongPath(path);
            return Path.IsPathRooted(ResolvePathWithLogging(normalizedLongPath, "PathIsPathRooted"));
        }

        public bool FileExists(string path)
        {
            var normalizedLongPath = NormalizeLongPath(path);
            // A path that differs from the disk only in casing is still found, since resolution
            // corrects it first.
            return File.Exists(ResolvePathWithLogging(normalizedLongPath, "FileExists"));
        }

        public void FileWriteAllText(string path, string contents)
        {
            var normalizedLongPath = NormalizeLongPath(path);
            // Writes to the path as given; an existing file is overwritten.
            File.WriteAllText(normalizedLongPath, contents);
        }

        public void FileDelete(string path)
        {
            var normalizedLongPath = NormalizeLongPath(path);
            File.Delete(ResolvePathWithLogging(normalizedLongPath, "FileDelete"));
        }

        public void FileCopy(string sourceFileName, string destFileName, bool overwrite)
        {
            var normalizedLongPathSource = NormalizeLongPath(sourceFileName);
            var normalizedLongPathDest = NormalizeLongPath(destFileName);
            // Only the source is case-resolved; the destination is written exactly as normalized.
            File.Copy(ResolvePathWithLogging(normalizedLongPathSource, "FileCopy"), normalizedLongPathDest, overwrite);
        }

        public string FileReadAllText(string path)
        {
            var normalizedLongPath = NormalizeLongPath(path);
            return File.ReadAllText(ResolvePathWithLogging(normalizedLongPath, "FileReadAllText"));
        }
        
        public string FileReadAllText(string path, Encoding encoding)
        {
            var normalizedLongPath = NormalizeLongPath(path);
            return File.ReadAllText(ResolvePathWithLogging(normalizedLongPath, "FileReadAllText"), encoding);
        }

        public FileAttributes FileGetAttributes(string path)
        {
            var normalizedLongPath = NormalizeLongPath(path);
            return File.GetAttributes(ResolvePathWithLogging(normalizedLongPath, "FileGetAttributes"));
        }

        public FileStream FileCreate(string path)
        {
            var normalizedLongPath = NormalizeLongPath(path);
            // Creates or truncates the file; the caller owns and must dispose the returned stream.
            return File.Create(normalizedLongPath);
        }

        public StreamWriter FileAppendText(string path)
        {
            var normalizedLongPath = NormalizeLongPath(path);
            return File.AppendText(normalizedLongPath);
        }

        public XmlDocument XmlDocumentLoad(string path)
        {
            var normalizedLongPath = NormalizeLongPath(path);
            // File.ReadAllText decodes the bytes using a byte order mark or the UTF-8 default
            // before parsing, so any encoding named in the XML declaration does not drive decoding
            // here.
            var fileContent = File.ReadAllText(ResolvePathWithLogging(normalizedLongPath, "XmlDocumentLoad"));
            var document = new XmlDocument();
            document.LoadXml(fileContent);
            return document;
        }

        public XmlDocument XmlDocumentLoad(string path, XmlReaderSettings settings)
        {
            var normalizedLongPath = NormalizeLongPath(path);
            // Both readers are disposed once Load returns, releasing the file handle before the
            // document is handed back.
            using(var fileReader = new StreamReader(ResolvePathWithLogging(normalizedLongPath, "XmlDocumentLoad")))
            using(var xmlReader = XmlReader.Create(fileReader, settings))
            {
                var document = new XmlDocument();
                document.Load(xmlReader);
                return document;
            }
        }
        
        public void XmlDocumentSave(XmlDocument xmlDocument, string path)
        {
            var normalizedLongPath = NormalizeLongPath(path);
            // Saves with XmlDocument's own default formatting, unlike XmlDocumentSaveWithSettings.
            xmlDocument.Save(normalizedLongPath);
        }
        
        public void XmlDocumentSaveWithSettings(XmlDocument xmlDocument, string path, [Optional]XmlWriterSettings xmlWriterSettings)
        {
            var normalizedLongPath = NormalizeLongPath(path);
            // The [Optional] parameter lets callers omit the settings; it then arrives as null and
            // these defaults apply.
            if (xmlWriterSettings == null) 
            {
                // Defaults: one-space indentation and no XML declaration.
                xmlWriterSettings = new XmlWriterSettings
                {
                    Indent = true,
                    OmitXmlDeclaration = true,
                    IndentChars = " "
                };
            }
            // Overwrites the file and writes UTF-8 with a byte order mark.
            using (var fileWriter = new StreamWriter(normalizedLongPath, false, new UTF8Encoding(encoderShouldEmitUTF8Identifier: true)))
            using (var xmlWriter = XmlWriter.Create(fileWriter, xmlWriterSettings))
            {
                xmlDocument.Save(xmlWriter);
            }
        }

        public StreamWriter NewStreamWriter(string path, bool append)
        {
            var normalizedLongPath = NormalizeLongPath(path);
            // The caller owns the returned writer; append false truncates an existing file.
            return new StreamWriter(normalizedLongPath, append);
        }

        public StreamWriter NewStreamWriter(string path, bool append, Encoding encoding)
        {
            var normalizedLongPath = NormalizeLongPath(path);
            return new StreamWriter(normalizedLongPath, append, encoding);
        }
        
        public StreamReader NewStreamReader(string path, Encoding encoding)
        {
            var normalizedLongPath = NormalizeLongPath(path);
            return new StreamReader(ResolvePathWithLogging(normalizedLongPath, "NewStreamReader"), encoding);
        }

        public FileStream NewFileStream(string path, FileMode mode)
        {
            var normalizedLongPath = NormalizeLongPath(path);
            // Neither stream factory resolves casing, so FileMode.Open on a wrongly cased path can
            // fail where FileExists would succeed.
            return new FileStream(normalizedLongPath, mode);
        }

        public string NormalizeLongPath(string path)
        {
            // Null and empty strings are returned as they are.
            if (string.IsNullOrEmpty(path))
            {
                return path;
            }

            // So, path can start with prefix: just remove it to have clear path
            if (path.StartsWith(veryLongPathPrefix, StringComparison.Ordinal))
            {
                // A prefixed input is stripped so the length check and the re-prefixing below
                // start from a plain path.
                path = path.Substring(veryLongPathPrefix.Length);
            }
            
            // On Linux we should support usual paths, so there is no need to modify path or prefix it (use as is)
            if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
            {
                // On Linux the stripped path is returned without expansion or prefixing.
                return path;
            }

            var fullPath = Path.GetFullPath(path);
            // The length test uses the expanded full path, so a short relative path can still need
            // the prefix once the current directory is added.
            if (fullPath.Length < 255)
            {
                // Below the limit the original, possibly relative, path is returned rather than
                // the expanded one.
                return path;
            }

            // For example, a 300-character full path becomes the prefix followed by that absolute
            // path.
            return veryLongPathPrefix + fullPath;
        }
    }
}
