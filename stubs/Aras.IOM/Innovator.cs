// Stand-in for the PLM client library's Innovator object (Aras.IOM), for running here against
// stubs/InnovatorServer: makes new Items on a connection and sends AML or SQL to the server.
using System;
using System.Security.Cryptography;
using System.Security;
using System.Text;
using System.Xml;

namespace Aras.IOM
{
    public class Innovator
    {
        private readonly HttpServerConnection _connection;

        public Innovator(HttpServerConnection connection)
        {
            _connection = connection;
        }

        public HttpServerConnection getConnection()
        {
            return _connection;
        }

        /// <summary>A new Item element of the given type and action inside its own AML document.</summary>
        public Item newItem(string itemTypeName, string action)
        {
            var dom = newXMLDocument();
            dom.LoadXml("<AML><Item/></AML>");
            var node = (XmlElement)dom.DocumentElement.FirstChild;
            if (itemTypeName != null)
            {
                node.SetAttribute("type", itemTypeName);
            }

            if (action != null)
            {
                node.SetAttribute("action", action);
            }

            return new Item(this, dom, node);
        }

        public XmlDocument newXMLDocument()
        {
            return new XmlDocument();
        }

        /// <summary>Sends an AML text (an &lt;AML&gt; root or a single &lt;Item&gt;) and returns the answer.</summary>
        public Item applyAML(string aml)
        {
            var request = new XmlDocument();
            try
            {
                request.LoadXml(aml);
            }
            catch (XmlException ex)
            {
                return Item.NewError(this, "1", ex.Message, aml);
            }

            string body = request.DocumentElement.LocalName == "AML" ? request.DocumentElement.OuterXml : "<AML>" + request.DocumentElement.OuterXml + "</AML>";
            return _connection.CallAction("ApplyAML", body, this);
        }

        public Item applySQL(string sql)
        {
            return _connection.CallAction("ApplySQL", SecurityElement.Escape(sql), this);
        }

        public Item getItemById(string itemTypeName, string id)
        {
            Item item = newItem(itemTypeName, "get");
            item.setAttribute("id", id);
            return item.apply();
        }

        /// <summary>Lower-case hex MD5 of the UTF-8 bytes of the text.</summary>
        public static string ScalcMD5(string text)
        {
            byte[] hash = MD5.HashData(Encoding.UTF8.GetBytes(text ?? string.Empty));
            return Convert.ToHexString(hash).ToLowerInvariant();
        }
    }
}
