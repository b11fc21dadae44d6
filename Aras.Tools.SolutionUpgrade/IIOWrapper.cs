using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;
using Aras.Tools.SolutionUpgrade.Wrappers;

namespace Aras.Tools.SolutionUpgrade
{
    /// <summary>
    /// I/O operations.
    /// </summary>
    public interface IIOWrapper
    {
        /// <summary>
        /// Every member mirrors a System.IO or XmlDocument call so file access can be replaced in
        /// tests.
        /// </summary>
        DirectoryInfo DirectoryCreateDirectory(string path);
        bool DirectoryExists(string path);
        void DirectoryDelete(string path);
        /// <summary>
        /// With recursive false, deleting a directory that is not empty throws, as with
        /// Directory.Delete.
        /// </summary>
        void DirectoryDelete(string path, bool recursive);
        string[] DirectoryGetFiles(string path);
        string[] DirectoryGetFiles(string path, string searchPattern);
        /// <summary>
        /// SearchOption.AllDirectories walks subfolders; the shorter overloads search only the top
        /// folder.
        /// </summary>
        string[] DirectoryGetFiles(string path, string searchPattern, SearchOption searchOption);
        string[] DirectoryGetDirectories(string path);
        string DirectoryGetParentFullName(string path);
        /// <summary>
        /// Enumerate variants yield lazily, so an I/O error can surface during iteration rather
        /// than at the call.
        /// </summary>
        IEnumerable<string> DirectoryEnumerateDirectories(string path);
        IEnumerable<string> DirectoryEnumerateFiles(string path);

        /// <summary>
        /// Returns a System.IO.DirectoryInfo object that represents a directory and its subdirectories.
        /// </summary>
        /// <param name="path">The directory path.</param>
        /// <returns></returns>
        DirectoryInfoWrapper NewDirectoryInfoWrapper(string path);

        /// <summary>
        /// Returns a System.IO.FileInfo object that represents a file.
        /// </summary>
        /// <param name="path">The file path.</param>
        /// <returns></returns>
        FileInfoWrapper NewFileInfoWrapper(string path);

        /// <summary>
        /// Combines one or more strings into a path.
        /// </summary>
        /// <param name="paths">The paths.</param>
        /// <returns></returns>
        string PathCombine(params string[] paths);

        /// <summary>
        /// Returns the path of the current user's temporary folder.
        /// </summary>
        /// <returns></returns>
        string PathGetTempPath();

        /// <summary>
        /// Returns a random folder name or file name.
        /// </summary>
        /// <returns></returns>
        string PathGetRandomFileName();

        /// <summary>
        /// Returns the file name and extension of the specified path string.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <returns></returns>
        string PathGetFileName(string path);

        /// <summary>
        /// Returns the directory information for the specified path.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <returns></returns>
        string PathGetDirectoryName(string path);

        /// <summary>
        /// Determines whether the specified path is path rooted.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <returns></returns>
        bool PathIsPathRooted(string path);

        /// <summary>
        /// Returns the absolute path for the specified path string.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <returns></returns>
        string PathGetFullPath(string path);

        /// <summary>
        /// Determines whether the specified file exists.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <returns></returns>
        bool FileExists(string path);

        /// <summary>
        /// Creates a new file, writes the specified string to the file, and then closes the file.
        /// </summary>
        /// <param name="path">The file path.</param>
        /// <param name="contents">The data to write to the file.</param>
        void FileWriteAllText(string path, string contents);

        /// <summary>
        /// Deletes the specified file.
        /// </summary>
        /// <param name="path">The path.</param>
        void FileDelete(string path);

        /// <summary>
        /// Copies an existing file to a new file. Overwriting a file of the same name is allowed.
        /// </summary>
        /// <param name="sourceFileName">Name of the source file.</param>
        /// <param name="destFileName">Name of the dest file.</param>
        /// <param name="overwrite">if set to <c>true</c> [overwrite].</param>
        void FileCopy(string sourceFileName, string destFileName, bool overwrite);

        /// <summary>
        /// Opens a file, reads all text in the file, and then closes the file.
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        string FileReadAllText(string path);

        /// <summary>
        /// Opens a file, reads all text in the file with the specified encoding, and then closes the file.
        /// </summary>
        /// <param name="path"></param>
        /// <param name="encoding"></param>
        /// <returns></returns>
        string FileReadAllText(string path, Encoding encoding);

        /// <summary>
        /// Gets the System.IO.FileAttributes of the file on the path.        
        /// </summary>
        /// <param name="path">The path.</param>
        /// <returns></returns>
        FileAttributes FileGetAttributes(string path);

        /// <summary>
        /// Creates or opens a file for writing UTF-8 encoded text.
        /// </summary>
        /// <param name="path">The file to be opened for writing.</param>
        /// <returns>Stream used to write into file.</returns>
        FileStream FileCreate(string path);

        /// <summary>
        /// Creates a stream writer that appends text to the specified file using UTF-8 encoding.
        /// </summary>
        /// <param name="path"></param>
        /// <returns>A stream writer that appends UTF-8 encoded text to the specified file.</returns>
        StreamWriter FileAppendText(string path);

        /// <summary>
        /// Loads a XML document from a file.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <returns></returns>
        XmlDocument XmlDocumentLoad(string path);

        /// <summary>
        /// Saves the XML document to the specified file.
        /// </summary>
        /// <param name="xmlDocument">What we want to save.</param>
        /// <param name="path">The path.</param>
        void XmlDocumentSave(XmlDocument xmlDocument, string path);

        /// <summary>
        /// Saves the XML document to the specified file applying the settings.
        /// </summary>
        /// <param name="xmlDocument">What we want to save.</param>
        /// <param name="path">The path.</param>
        /// <param name="xmlWriterSettings">XmlWriterSettings applaiable for saving operation.</param>
        void XmlDocumentSaveWithSettings(XmlDocument xmlDocument, string path, XmlWriterSettings xmlWriterSettings = null);

        /// <summary>
        /// Creates a StreamWriter with UTF-8 encoding that writes to an existing file for the append or overwrite the existed file.
        /// </summary>
        /// <param name="path">The full file path.</param>
        /// <param name="append">True for append to an existing file, false for overwrite an existing file.</param>
        /// <returns>Stream used to write into file.</returns>
        StreamWriter NewStreamWriter(string path, bool append);
        /// <summary>
        /// Use this overload when the file must not be UTF-8, for example to match an existing
        /// file's encoding.
        /// </summary>
        StreamWriter NewStreamWriter(string path, bool append, Encoding encoding);

        /// <summary>
        /// Provides the StreamReader for an existing file.
        /// </summary>
        /// <param name="path">The full file path.</param>
        /// <param name="encoding">Encoding.</param>
        /// <returns>Stream used to read from file.</returns>
        StreamReader NewStreamReader(string path, Encoding encoding);

        /// <summary>
        /// Returns a System.IO.FileStream object that represents a file.
        /// </summary>
        /// <param name="path">The file path.</param>
        /// <param name="mode">File access mode.</param>
        /// <returns></returns>
        FileStream NewFileStream(string path, FileMode mode);

        /// <summary>
        /// Normalizes the long path by adding a magic prefix if the path is long all other times it just returns the same path value
        /// </summary>
        /// <param name="path">The path.</param>
        /// <returns></returns>
        string NormalizeLongPath(string path);

        /// <summary>
        /// Loads a XML document from a file with settings.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <param name="settings">Schema.</param>
        /// <returns>XmlDocument.</returns>
        XmlDocument XmlDocumentLoad(string path, XmlReaderSettings settings);
    }
}
