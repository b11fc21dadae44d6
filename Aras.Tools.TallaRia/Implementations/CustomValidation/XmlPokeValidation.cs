/*
 * Checks xmlpoke elements. Each needs exactly one of file or property. With action appendChild, it
 * needs exactly one of a value attribute or a value child element. With any other action, or none,
 * it needs a value attribute and no value child, and setAttribute also needs a non-empty name. It
 * returns the collected error lines, or an empty string when valid.
 */
using System;
using System.Text;
using System.Xml;
using Aras.Tools.TallaRia.Extensions;
using Aras.Tools.TallaRia.Resources;

namespace Aras.Tools.TallaRia.Implementations.CustomValidation
{
    internal class XmlPokeValidation : XmlValidation
    {
        public override string Validate(XmlDocument document)
        {
            StringBuilder errorMessage = new StringBuilder();

            foreach (XmlNode node in document.SelectNodes("//xmlpoke"))
            {
                // The loop ends at the next node once any error is collected, but one node can add
                // several lines because every check runs for it.
                if (errorMessage.Length > 0)
                {
                    return errorMessage.ToString();
                }

                XmlAttribute attributeFilePath = node.Attributes["file"];

                XmlAttribute attributeProperty = node.Attributes["property"];

                // The file and property check runs for every node, before and apart from the
                // action checks below.
                if (attributeFilePath == null && attributeProperty == null)
                {
                    errorMessage.AppendLine(CommonResources.XmlPokeOneOfTwoAttributesIsRequired.GetStringByFormat("file", "property"));
                }
                else if (attributeFilePath != null && attributeProperty != null)
                {
                    errorMessage.AppendLine(CommonResources.XmlPokeContentShouldBeSetOnlyByOneAttribute.GetStringByFormat("file", "property"));
                }

                string action = node.Attributes["action"]?.Value;

                XmlAttribute attributeValue = node.Attributes["value"];

                XmlNode nodeValue = node.SelectSingleNode("value");

                // The action match is ordinal, so it is case-sensitive; a missing or differently
                // cased action falls into the else branch.
                if (action?.Equals("appendChild", StringComparison.Ordinal) == true)
                {
                    // For appendChild the value may come from the attribute or from a child
                    // element, but not from both and not from neither.
                    if (nodeValue != null && attributeValue != null)
                    {
                        errorMessage.AppendLine(CommonResources.XmlPokeValueSpecifiedTwice);
                    }
                    else if (nodeValue == null && attributeValue == null)
                    {
                        errorMessage.AppendLine(CommonResources.XmlPokeValueNotSpecified);
                    }
                }
                else
                {
                    // Example: a node without an action that has file, a value child and no value
                    // attribute yields two lines, one for the required value attribute and one for
                    // the unexpected value node.
                    if (action?.Equals("setAttribute", StringComparison.Ordinal) == true)
                    {
                        XmlAttribute attributeName = node.Attributes["name"];

                        // A name attribute that is present but empty fails the same way as a
                        // missing one.
                        if (attributeName == null || string.IsNullOrEmpty(attributeName.Value))
                        {
                            errorMessage.AppendLine(CommonResources.XmlPokeSetAttributeNameMissing);
                        }
                    }

                    if (attributeValue == null)
                    {
                        errorMessage.AppendLine(CommonResources.XmlPokeAttributeRequired.GetStringByFormat("value"));
                    }

                    if (nodeValue != null)
                    {
                        errorMessage.AppendLine(CommonResources.XmlPokeUnexpectedValueNode);
                    }
                }
            }

            return errorMessage.ToString();
        }
    }
}
