using System;
using System.Collections.Generic;

namespace Aras.Tools.TallaRia.Models
{
    /// <summary>
    /// A method to be created in Innovator under a generated unique name and run with the given
    /// code.
    /// </summary>
    internal class InnovatorMethodItem
    {
        /// <summary>
        /// Создает экземпляр класса <see cref="InnovatorMethodItem"/>
        /// </summary>
        internal InnovatorMethodItem(string methodCode)
        {
            // "AUM_" plus 32 hex digits is 36 characters, so the cut keeps the prefix and the
            // first 28 GUID digits, 32 characters in all. Shortening the prefix or the length
            // changes how unique the name is.
            MethodName = ("AUM_" + Guid.NewGuid().ToString().Replace("-", "")).Substring(0, 32);
            MethodCode = methodCode;
            ItemPropertyies = new Dictionary<string, string>();
        }

        /// <summary>
        /// Создает экземпляр класса <see cref="InnovatorMethodItem"/>
        /// </summary>
        internal InnovatorMethodItem(string methodCode, IDictionary<string, string> itemPropertyies)
            : this(methodCode)
        {
            // This replaces the empty dictionary made by the other constructor; a null argument
            // leaves the properties null.
            ItemPropertyies = itemPropertyies;
        }

        /// <summary>
        /// Ид метода в базе данных Innovator
        /// </summary>
        internal string Id { get; set; }

        /// <summary>
        /// Имя метода в Innovator
        /// </summary>
        internal string MethodName { get; private set; }

        /// <summary>
        /// Код метода that will be executed
        /// </summary>
        internal string MethodCode { get; private set; }

        /// <summary>
        /// Параметры метода в Innovator
        /// </summary>
        internal IDictionary<string, string> ItemPropertyies { get; private set; }
    }
}
