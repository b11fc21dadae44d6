/*
 * Describes a fileset: a base directory plus repeated include, exclude, includesfile and
 * excludesfile children, each holding just a name.
 */
using System.Collections.ObjectModel;
using System.Xml.Serialization;

namespace Aras.Tools.TallaRia.Models
{
    [XmlRoot("fileset")]
    public class FileSet
    {
        /// <summary>
        /// All four lists are created here because the serializer adds to them through their
        /// getters; a fileset with no children therefore has four empty lists.
        /// </summary>
        public FileSet()
        {
            Include = new Collection<Include>();
            Exclude = new Collection<Exclude>();
            ExcludesFile = new Collection<ExcludesFile>(); 
            IncludesFile = new Collection<IncludesFile>();
        }

        [XmlElement("include")]
        public Collection<Include> Include { get; private set; }

        [XmlElement("exclude")]
        public Collection<Exclude> Exclude { get; private set; }

        [XmlElement("includesfile")]
        public Collection<IncludesFile> IncludesFile { get; private set; }

        [XmlElement("excludesfile")]
        public Collection<ExcludesFile> ExcludesFile { get; private set; }

        [XmlAttribute("basedir")]
        public string BaseDirectory { get; set; }
    }
}
