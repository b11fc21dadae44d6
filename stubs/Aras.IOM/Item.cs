// Stand-in for the PLM client library's Item (Aras.IOM), for running here against
// stubs/InnovatorServer. An Item is a node in its own XmlDocument: a new Item is an <Item> under an
// <AML> root; an answer keeps the whole SOAP envelope as its dom, with node on the single result
// <Item>, or on <Result> when the result holds none or several; an error answer (Body/Fault) has
// no node.
using System;
using System.Linq;
using System.Security;
using System.Xml;

namespace Aras.IOM
{
    /// <summary>
    /// Errors are read only from an Item with no node, by finding the Fault in its dom. Properties
    /// are the node's child elements, matched by local name, and an xml:lang attribute picks the
    /// language variant. Items returned by getItemByIndex and getPropertyItem share this dom, so a
    /// change made through them also shows in this Item.
    /// </summary>
    public class Item
    {
        private const string XmlNamespace = "http://www.w3.org/XML/1998/namespace";

        private readonly Innovator _innovator;

        internal Item(Innovator innovator, XmlDocument dom, XmlNode node)
        {
            _innovator = innovator;
            this.dom = dom;
            this.node = node;
        }

        public XmlDocument dom { get; private set; }

        public XmlNode node { get; private set; }

        #region Server

        /// <summary>Sends this item (or the AML root it stands on) to the server and returns the answer.</summary>
        public Item apply()
        {
            if (_innovator == null)
            {
                return NewError(null, "1", "The item is not bound to a connection.", null);
            }

            return _innovator.applyAML(node == null ? dom.OuterXml : node.OuterXml);
        }

        public void loadAML(string aml)
        {
            var newDom = new XmlDocument();
            newDom.LoadXml(aml);
            XmlElement root = newDom.DocumentElement;
            var items = root.ChildNodes.OfType<XmlElement>().Where(e => e.LocalName == "Item").ToList();
            dom = newDom;
            node = root.LocalName == "AML" && items.Count == 1 ? items[0] : root;
        }

        #endregion

        #region Errors

        public bool isError()
        {
            return GetFault() != null;
        }

        /// <summary>True for the "nothing found" fault (code 0).</summary>
        public bool isEmpty()
        {
            return isError() && getErrorCode() == "0";
        }

        public string getErrorCode()
        {
            return GetFault()?.SelectSingleNode("*[local-name()='faultcode']")?.InnerText ?? string.Empty;
        }

        public string getErrorString()
        {
            return GetFault()?.SelectSingleNode("*[local-name()='faultstring']")?.InnerText ?? string.Empty;
        }

        public string getErrorDetail()
        {
            return GetFault()?.SelectSingleNode("*[local-name()='detail']")?.InnerText ?? string.Empty;
        }

        #endregion

        #region Collection

        /// <summary>-1 for an error, 1 for a single Item, else the number of Items under the node.</summary>
        public int getItemCount()
        {
            if (isError() || node == null)
            {
                return -1;
            }

            return node.LocalName == "Item" ? 1 : GetChildItems().Length;
        }

        public Item getItemByIndex(int index)
        {
            if (node != null && node.LocalName == "Item")
            {
                return index == 0 ? this : throw new ArgumentOutOfRangeException(nameof(index));
            }

            XmlElement[] items = GetChildItems();
            if (index < 0 || index >= items.Length)
            {
                throw new ArgumentOutOfRangeException(nameof(index));
            }

            return new Item(_innovator, dom, items[index]);
        }

        #endregion

        #region Attributes and properties

        public string getAttribute(string name)
        {
            return node is XmlElement element && element.HasAttribute(name) ? element.GetAttribute(name) : null;
        }

        public void setAttribute(string name, string value)
        {
            ((XmlElement)node).SetAttribute(name, value);
        }

        public string getID()
        {
            return getAttribute("id") ?? getProperty("id");
        }

        public string getType()
        {
            return getAttribute("type");
        }

        public string getProperty(string name)
        {
            return getProperty(name, null);
        }

        /// <summary>The text of the property, or the id of the Item nested in it; the default when absent.</summary>
        public string getProperty(string name, string defaultValue)
        {
            XmlElement property = FindProperty(name, null);
            if (property == null)
            {
                return defaultValue;
            }

            XmlElement nested = property.ChildNodes.OfType<XmlElement>().FirstOrDefault(e => e.LocalName == "Item");
            return nested == null ? property.InnerText : (nested.HasAttribute("id") ? nested.GetAttribute("id") : nested.SelectSingleNode("id")?.InnerText);
        }

        public void setProperty(string name, string value)
        {
            setProperty(name, value, null);
        }

        /// <summary>With a language the property is written as &lt;name xml:lang="lang"&gt;value&lt;/name&gt;.</summary>
        public void setProperty(string name, string value, string lang)
        {
            XmlElement property = FindProperty(name, lang) ?? AddProperty(name);
            if (!string.IsNullOrEmpty(lang))
            {
                XmlAttribute langAttribute = dom.CreateAttribute("xml", "lang", XmlNamespace);
                langAttribute.Value = lang;
                property.Attributes.Append(langAttribute);
            }

            property.InnerText = value ?? string.Empty;
        }

        /// <summary>The Item nested in the property, or null when there is none.</summary>
        public Item getPropertyItem(string name)
        {
            XmlElement nested = FindProperty(name, null)?.ChildNodes.OfType<XmlElement>().FirstOrDefault(e => e.LocalName == "Item");
            return nested == null ? null : new Item(_innovator, dom, nested);
        }

        public void setPropertyItem(string name, Item item)
        {
            XmlElement property = FindProperty(name, null) ?? AddProperty(name);
            property.RemoveAll();
            property.AppendChild(dom.ImportNode(item.node, true));
        }

        #endregion

        public override string ToString()
        {
            return node == null ? dom.OuterXml : node.OuterXml;
        }

        #region Helpers

        internal static Item FromResponse(Innovator innovator, XmlDocument response)
        {
            XmlNode result = response.SelectSingleNode("/*[local-name()='Envelope']/*[local-name()='Body']/*[local-name()='Result']");
            if (result == null)
            {
                return new Item(innovator, response, null);
            }

            var items = result.ChildNodes.OfType<XmlElement>().Where(e => e.LocalName == "Item").ToList();
            return new Item(innovator, response, items.Count == 1 ? items[0] : result);
        }

        internal static Item NewError(Innovator innovator, string code, string text, string detail)
        {
            var errorDom = new XmlDocument();
            errorDom.LoadXml($"<SOAP-ENV:Envelope xmlns:SOAP-ENV=\"{HttpServerConnection.SoapNamespace}\"><SOAP-ENV:Body><SOAP-ENV:Fault>" +
                             $"<faultcode>{SecurityElement.Escape(code)}</faultcode><faultstring>{SecurityElement.Escape(text)}</faultstring>" +
                             $"<detail>{SecurityElement.Escape(detail ?? string.Empty)}</detail></SOAP-ENV:Fault></SOAP-ENV:Body></SOAP-ENV:Envelope>");
            return new Item(innovator, errorDom, null);
        }

        private XmlNode GetFault()
        {
            return node != null ? null : dom?.SelectSingleNode("/*[local-name()='Envelope']/*[local-name()='Body']/*[local-name()='Fault']");
        }

        private XmlElement[] GetChildItems()
        {
            return node.ChildNodes.OfType<XmlElement>().Where(e => e.LocalName == "Item").ToArray();
        }

        private XmlElement FindProperty(string name, string lang)
        {
            return node?.ChildNodes.OfType<XmlElement>().FirstOrDefault(e => e.LocalName == name &&
                (string.IsNullOrEmpty(lang) ? !e.HasAttribute("lang", XmlNamespace) : e.GetAttribute("lang", XmlNamespace) == lang));
        }

        private XmlElement AddProperty(string name)
        {
            return (XmlElement)node.AppendChild(dom.CreateElement(name));
        }

        #endregion
    }
}
