using System.Xml.Serialization;

namespace Aras.Tools.TallaRia.Models
{
    /// <summary>
    /// Class for application aml patches
    /// </summary>
    [XmlRoot("import_db_patch")]
    public class ImportDBPatch: FailOnErrorProperty
    {
        /// <summary>
        /// Import aml patches to db
        /// </summary>
        public ImportDBPatch()
        {
        }
        /// <summary>
        /// Property for specify manifest file path
        /// </summary>
        [XmlAttribute("file")]
        public string ManifestFilePath { get; set; }
        /// <summary>
        /// The folder of updates aml files
        /// </summary>
        [XmlAttribute("updateFolder")]
        public string UpdateFolder { get; set; }
    }
}
