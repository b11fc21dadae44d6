using log4net;
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;

namespace Aras.Tools.TallaRia.Models
{
    /// <summary>
    /// Status result enum 
    /// </summary>
    public enum StatusResult
    {
        /// <summary>
        /// Success 
        /// </summary>
        Success,
        /// <summary>
        /// Fail
        /// </summary>
        Fail,
        /// <summary>
        /// Warning
        /// </summary>
        Warning,
        SuccessWithwarning = Warning
    }
    /// <summary>
    /// Enum that define a status of preparation stage
    /// </summary>
    public enum SubscriberDownloadStage
    {
        /// <summary>
        /// The preparation stage is just preparing
        /// </summary>
        Preparing,

        /// <summary>
        /// The preparation stage is  downloading 
        /// </summary>
        Downloading
    }

    /// <summary>
    /// Type of package which update manager should use for figure out preparation method
    /// </summary>
    public enum PackageGroupType
    {
        /// <summary>
        /// Fetch online with use of index file
        /// </summary>
        Online,
        /// <summary>
        /// Local with use of file system get info
        /// </summary>
        Local,
        /// <summary>
        /// Subscriber with use of powershell script void FetchNewerVersionsFromSubscriber, should contain version file too
        /// </summary>
        Subscriber,
        Installed = Local
    }

  
    /// <summary>
    /// Protocol type for packges
    /// </summary>
    public enum ProtocolTypeForDownloadPackage
    {
        /// <summary>
        /// File transfer protocol
        /// </summary>
        Ftp,
        /// <summary>
        /// hypertext transfer protocol
        /// </summary>
        Http
    }

    /// <summary>
    /// Enum of all possible types of update manager properties 
    /// </summary>
    public enum TypeProperty
    {
        /// <summary>
        /// Text
        /// </summary>
        Text,
        /// <summary>
        /// Path to file
        /// </summary>
        File,
        /// <summary>
        /// Path to directory
        /// </summary>
        Directory,
        /// <summary>
        /// Url for any protocols
        /// </summary>
        Url,
        /// <summary>
        /// password
        /// </summary>
        Password,
        /// <summary>
        /// List of strings with choice
        /// </summary>
        ComboBox,
        /// <summary>
        /// Bool
        /// </summary>
        Bool,
        FilePath = File,
        DirectoryPath = Directory,
        ComboboxWithExternalDataSource = ComboBox,
        CheckBox = Bool
    }
}
