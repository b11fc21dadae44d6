/*
 * Holds the task lists that a module or an if block can carry, as read from package XML by the XML
 * serializer. Each repeated child element goes straight into the collection of its own name, with
 * no wrapper element, and validations is the one single child. ModuleInstallation and IfElement
 * both derive from this class.
 */
using System.Collections.ObjectModel;
using System.Xml.Serialization;

namespace Aras.Tools.TallaRia.Models
{
    public class AllTask
    {
        /// <summary>
        /// The collections have private setters, so the serializer fills them through their
        /// getters; creating them here keeps them non-null, and a kind of task that never appears
        /// leaves an empty list rather than null.
        /// </summary>
        public AllTask() 
        {
            XmlPeeks = new Collection<XmlPeek>();
            XmlPokes = new Collection<XmlPoke>();
            Imports = new Collection<Import>();
            LanguagePackImports = new Collection<ImportLanguagePack>();
            ImportDBPatchImports = new Collection<ImportDBPatch>();
            Execs = new Collection<Exec>();
            Copies = new Collection<Copy>();
            Deletes = new Collection<Delete>();
            LoadFiles = new Collection<LoadFile>();
            JsonPeeks = new Collection<JsonPeek>();
            JsonPokes = new Collection<JsonPoke>();
            Encrypts = new Collection<Encrypt>();
        }

        /// <summary>
        /// Because each element name has its own collection, the relative order of different kinds,
        /// such as an exec written before a copy, is not kept; only the order within one collection
        /// follows the document.
        /// </summary>
        [XmlElement("xmlpeek")]
        public Collection<XmlPeek> XmlPeeks { get; private set; }

        [XmlElement("xmlpoke")]
        public Collection<XmlPoke> XmlPokes { get; private set; }

        [XmlElement("import")]
        public Collection<Import> Imports { get; private set; }

        [XmlElement("import_language_pack")]
        public Collection<ImportLanguagePack> LanguagePackImports { get; private set; }

        [XmlElement("import_db_patch")]
        public Collection<ImportDBPatch> ImportDBPatchImports { get; private set; }

        [XmlElement("exec")]
        public Collection<Exec> Execs { get; private set; }

        [XmlElement("copy")]
        public Collection<Copy> Copies { get; private set; }

        [XmlElement("delete")]
        public Collection<Delete> Deletes { get; private set; }

        [XmlElement("loadfile")]
        public Collection<LoadFile> LoadFiles { get; private set; }

        /// <summary>
        /// Unlike the lists, this is not created in the constructor, so it stays null when no
        /// validations element is present.
        /// </summary>
        [XmlElement("validations")]
        public Validations Validations { get; set; }

        [XmlElement("jsonpeek")]
        public Collection<JsonPeek> JsonPeeks { get; private set; }

        [XmlElement("jsonpoke")]
        public Collection<JsonPoke> JsonPokes { get; private set; }

        [XmlElement("encrypt")]
        public Collection<Encrypt> Encrypts { get; private set; } 

    }
}
