using System;
using System.IO;
using System.Xml;
using Aras.IOM;

namespace Aras.Tools.SolutionUpgrade
{
    /// <summary>
    /// Exception class
    /// Represent an error found in an XML document being processed by an Item 
    /// </summary>
    public class CItemException : Exception
    {
        /// <summary>
        /// Returns the exception faultcode (if available).  Faultcode equals -1, if none exists.
        /// </summary>
        public int faultcode = -1;

        /// <summary>
        /// Returns the exception faultstring (if available).
        /// </summary>
        public String faultstring = String.Empty;

        /// <summary>
        /// Returns the exception detail (if available).
        /// </summary>
        public String faultdetail = String.Empty;

        /// <summary>
        /// Returns the exception error xml (if available).
        /// </summary>
        public XmlNode exceptionData;

        /// <summary>
        /// Specifies whether an XmlInnovator Exception occurred
        /// </summary>
        public bool bInnError = false;

        /// <summary>
        /// Returns error XML (if available).
        /// </summary>
        public String faultAMLError = String.Empty;

        /// <summary>
        /// Public constructor
        /// </summary>
        /// <param name="fcode">Integer representation of a specified faultcode</param>
        /// <param name="fstring">String representation of a faultstring</param>
        /// <param name="fdetail">String representation of a faultdetail</param>
        /// <param name="ex">Exception parameter</param>
        public CItemException(Int32 fcode, String fstring, String fdetail, Exception ex)
            : base(fdetail,ex)
        {
            // bInnError is true only for this constructor. Exceptions built from an Item leave it
            // false.
            bInnError = true;
            faultstring = fstring;
            faultdetail = fdetail;
            faultcode = fcode;
        }

        /// <summary>
        /// Constructor for creating CItemException from Item
        /// </summary>
        /// <param name="errorItem">Error item</param>
        internal CItemException(Item errorItem) :
            base(GetPrettyXml(errorItem.ToString()), null)
        {
            bInnError = false;
            faultstring = GetPrettyXml(errorItem.ToString());
            faultdetail = errorItem.getErrorDetail();
            //parse a string into 32-bit signed integer if string is a number
            if (!Int32.TryParse(errorItem.getErrorCode(), out faultcode))
                faultcode = 1;
        }

        /// <summary>
        /// target request and result of it, if error occures
        /// </summary>
        /// <param name="requestAML">request aml</param>
        /// <param name="errorItem">error item</param>
        internal CItemException(string requestAML, Item errorItem)
            : base(ResourceManager.ResourceManagerInstance.GetMessage("ServerErrorRequestResponse", GetPrettyXml(requestAML), GetPrettyXml(errorItem.ToString())), null)
        {
            bInnError = false;
            faultstring = ResourceManager.ResourceManagerInstance.GetMessage("ServerErrorRequestResponse", GetPrettyXml(requestAML), GetPrettyXml(errorItem.ToString()));
            faultdetail = errorItem.getErrorDetail();
            //parse a string into 32-bit signed integer if string is a number
            if (!Int32.TryParse(errorItem.getErrorCode(), out faultcode))
                faultcode = 1;
        }

        // with utf-8 encoding indention works wrong for multi-language texts from metadata
        // e.g. so with "/XmlItems/cfg_core_info/ewinfo/ExternalPackages/Package[7]/Description"
        private static readonly XmlWriterSettings _xmlWriterSettingsIndented = new XmlWriterSettings() { Indent = true, NewLineOnAttributes = false, OmitXmlDeclaration = true };

        /// <summary>
        /// get indented xml for enhanced readability. 
        /// </summary>
        private static string GetPrettyXml(string plainXml)
        {
            // A null input gives an empty string rather than an exception.
            if (plainXml == null)
            {
                return string.Empty;
            }
            using (StringWriter stringWriter = new StringWriter())
            {
                using (XmlWriter xw = XmlWriter.Create(stringWriter, _xmlWriterSettingsIndented))
                {
                    XmlDocument doc = new XmlDocument();
                    // LoadXml throws XmlException on text that is not well-formed, and the
                    // exception then escapes from the calling constructor.
                    doc.LoadXml(plainXml);
                    doc.WriteTo(xw);
                    xw.Flush();
                    // The text is read after Flush so the writer's buffered output has reached the
                    // StringWriter.
                    return stringWriter.ToString();
                }
            }
        }
    }
}
