/*
 * Checks xmlpeek elements, each of which must carry exactly one of the file or text attributes. It
 * returns the error text, or an empty string when every node passes.
 */
using System.Text;
using System.Xml;
using Aras.Tools.TallaRia.Extensions;
using Aras.Tools.TallaRia.Resources;

namespace Aras.Tools.TallaRia.Implementations.CustomValidation
{
    internal class XmlPeekValidation : XmlValidation
    {
        public override string Validate(XmlDocument document)
        {
            StringBuilder errorMessage = new StringBuilder();

            foreach (XmlNode node in document.SelectNodes("//xmlpeek"))
            {
                // At the start of the next node, any collected error ends the loop, so at most one
                // node's message is ever reported.
                if (errorMessage.Length > 0)
                {
                    return errorMessage.ToString();
                }

                XmlAttribute attributeFilePath = node.Attributes["file"];

                XmlAttribute attributeTextContent = node.Attributes["text"];

                // Example: a node with neither attribute gets the "one is required" message, and a
                // node with both gets the "only one" message.
                if (attributeFilePath == null && attributeTextContent == null)
                {
                    errorMessage.AppendLine(CommonResources.XmlPeekOneOfTwoAttributesIsRequired.GetStringByFormat("file", "text"));
                }
                else if (attributeFilePath != null && attributeTextContent != null)
                {
                    errorMessage.AppendLine(CommonResources.XmlPeekContentShouldBeSetOnlyByOneAttribute.GetStringByFormat("file", "text"));
                }
            }

            return errorMessage.ToString();
        }
    }
}
