using System.Collections.Generic;
using Aras.Tools.TallaRia.Extensions;

namespace Aras.Tools.TallaRia.Models
{
    /// <summary>
    /// Run options; the connection string is built from these values whenever it is read.
    /// </summary>
    public class InputParameters
    {
        private ActionType _actionType;

        /// <summary>
        /// Git backup and package-level dependency checks are on unless turned off; the other flags
        /// default to false.
        /// </summary>
        private bool _doBackupCodeTreeToGit = true;

        private bool _checkPackageLevelDependency = true;

        public InputParameters()
        {
            // Starts empty so that callers can enumerate the selection before the user picks
            // anything.
            InstallationModuleIdsSelectedByUser = new List<string>();
            SystemProperties = new SystemProperties();
        }

        /// <summary>
        /// Cистемные свойства
        /// </summary>
        public SystemProperties SystemProperties { get; set; }

        /// <summary>
        /// Тип операции
        /// </summary>
        public ActionType ActionType
        {
            get =>  _actionType;
            set
            {
                _actionType = value;
            }
        }

        /// <summary>
        /// URL получения пакета обновления
        /// </summary>
        public string PackageDownloadUniformResourceLocator { get; set; }

        /// <summary>
        /// Ключ Фреймворка из системной директории ПО получателя обновления
        /// </summary>
        public string SubscriberFrameworkKey { get; set; }

        /// <summary>
        /// Id пакета ПО получателя обновления
        /// </summary>
        public string SubscriberPackageId { get; set; }

        /// <summary>
        /// Путь к пакету обновления
        /// </summary>
        public string PackageRealPath { get; set; }

        /// <summary>
        /// Полный путь к распакованному пакету обновления
        /// </summary>
        public string PackagePath { get; set; }

        /// <summary>
        /// Путь к конфигурационному файлу пакета
        /// </summary>
        [Newtonsoft.Json.JsonProperty]
        internal string PackageConfigPath { get; set; }

        /// <summary>
        /// Имя SQL-сервера
        /// </summary>
        internal string ServerName { get; set; }

        /// <summary>
        /// Уровень записи в лог файле
        /// </summary>
        public LogLevel LogLevel { get; set; }

        /// <summary>
        /// Сделать резервную копию базы данных перед обновлением
        /// </summary>
        public bool BackupDb { get; set; }

        /// <summary>
        ///  Не проверять совпадение версии Innovator и версии указанной в конфигурационном файле пакета
        /// </summary>
        public bool SkipInnovatorVersionValidation { get; set; }

        /// <summary>
        ///  Включить создание экземпляра утилиты больше одного раза
        /// </summary>
        public bool DisableSingleInstance { get; set; }

        /// <summary>
        ///  Резервная копия кода аддона/локализации
        /// </summary>
        public bool BackupCodeTree { get; set; }

        /// <summary>
        ///  Стока подключения к БД Innovator.
        /// </summary>
        public string SqlConnectionString { get => StringExtensions.GetStringByFormat("Server={0};Database={1};User Id={2};Password={3};", this.ServerName, this.SystemProperties.InnovatorDb.Value, this.SystemProperties.DbUserName.Value, this.SystemProperties.DbPassword.Value); }

        /// <summary>
        /// Делать бэкап дерева кода перед установкой пакета в git репозиторий.
        /// </summary>
        public bool DoBackupCodeTreeToGit { get => _doBackupCodeTreeToGit; set => _doBackupCodeTreeToGit = value; }

        /// <summary>
        /// Выполнять проверку зависимостей на уровне пакетов.
        /// </summary>
        public bool CheckPackageLevelDependency { get => _checkPackageLevelDependency; set => _checkPackageLevelDependency = value; }

        /// <summary>
        ///  Список идентификаторов модулей установки, выбранных пользователем из списка
        /// </summary>
        public IList<string> InstallationModuleIdsSelectedByUser { get; private set; }

        /// <summary>
        /// Метод для установки идентификаторов модулей установки.
        /// </summary>
        public void SetInstallationModuleIdsSelectedByUser(IList<string> installationModuleIdsSelectedByUser)
        {
            // Replaces the list by reference, without copying; a null argument makes the property
            // null.
            this.InstallationModuleIdsSelectedByUser = installationModuleIdsSelectedByUser;
        }
    }
}
