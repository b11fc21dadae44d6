using System.Collections.ObjectModel;
using System.Xml.Serialization;

namespace Aras.Tools.TallaRia.Models
{
    /// <summary>
    /// XmlSerializer maps this class to the Innovator element, with the License child and repeated
    /// DB-Connection children. The attribute names here must match the configuration file exactly.
    /// </summary>
    [XmlRoot(ElementName = "Innovator")]
    public class InnovatorConfig
    {
        /// <summary>
        /// Конструктор по умолчанию
        /// </summary>
        public InnovatorConfig()
        {
            // Created here because the setter is private; XmlSerializer adds DB-Connection entries
            // to this existing collection, so a file with none leaves it empty rather than null.
            DbConnections = new Collection<DbConnection>();
        }

        /// <summary>
        /// Данные лицензии
        /// </summary>
        [XmlElement(ElementName = "License")]
        public License License { get; set; }

        /// <summary>
        /// Коллекция подключений к базе данных
        /// </summary>
        [XmlElement(ElementName = "DB-Connection")]
        public Collection<DbConnection> DbConnections { get; private set; }
    }

    /// <summary>
    /// Данные лицензии
    /// </summary>
    [XmlRoot(ElementName = "License")]
    public class License
    {
        /// <summary>
        /// Тип лицензии
        /// </summary>
        [XmlAttribute(AttributeName = "type")]
        public string TypeLicense { get; set; }

        /// <summary>
        /// Номер лицензии
        /// </summary>
        [XmlAttribute(AttributeName = "lic_key")]
        public string LicenseKey { get; set; }

        /// <summary>
        /// Срок действия
        /// </summary>
        [XmlAttribute(AttributeName = "expires_on")]
        public string ExpiresOn { get; set; }
    }

    /// <summary>
    /// Данные подключения к базе данных
    /// </summary>
    [XmlRoot(ElementName = "DB-Connection")]
    public class DbConnection
    {
        /// <summary>
        /// Наименование подключения
        /// </summary>
        [XmlAttribute(AttributeName = "id")]
        public string Label { get; set; }

        /// <summary>
        /// Наименование базы данных
        /// </summary>
        [XmlAttribute(AttributeName = "database")]
        public string DatabaseName { get; set; }

        /// <summary>
        /// Наименование сервера
        /// </summary>
        [XmlAttribute(AttributeName = "server")]
        public string ServerName { get; set; }

        /// <summary>
        /// Логин
        /// </summary>
        [XmlAttribute(AttributeName = "uid")]
        public string UserName { get; set; }

        /// <summary>
        /// Пароль
        /// </summary>
        [XmlAttribute(AttributeName = "pwd")]
        public string Password { get; set; }
    }
}
