using System.Collections.Generic;

namespace Aras.Tools.TallaRia.Models
{
    /// <summary>
    /// The default constructor gives an unnamed Local group with an empty package list.
    /// </summary>
    public class GroupPackages
    {
        /// <summary>
        /// Конструктор по умолчанию.
        /// </summary>
        public GroupPackages()
            : this(null, null, new List<Package>(), PackageGroupType.Local)
        { }

        /// <summary>
        /// Конструктор.
        /// </summary>
        /// <param name="name">Наименование группы пакетов.</param>
        /// <param name="labelName">Наименование группы пакетов для отображения.</param>
        /// <param name="packages">Список пакетов, входящих в группу.</param>
        /// <param name="groupType">Тип группы пакетов.</param>
        public GroupPackages(string name, string labelName, IList<Package> packages, PackageGroupType groupType)
        {
            Name = name;
            // An empty or null label falls back to the name, so the display name equals the name
            // unless a label is given.
            LabelName = string.IsNullOrEmpty(labelName) ? name : labelName;
            // The list is stored as passed, not copied; changes made by the caller show through
            // here. A null list stays null.
            Packages = packages;
            GroupType = groupType;
        }

        /// <summary>
        /// Тип группы пакетов.
        /// </summary>
        public PackageGroupType GroupType { get; set; }

        /// <summary>
        /// Наименование группы пакетов.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Наименование группы пакетов для отображения.
        /// </summary>
        public string LabelName { get; set; }

        /// <summary>
        /// Список пакетов, входящих в группу.
        /// </summary>
        public IList<Package> Packages { get; private set; }
    }
}
