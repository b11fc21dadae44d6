/*
 * Edits XML in place: the document comes either from a file or from the text of a package
 * property, every node that an XPath selects is changed, and the result goes back to where it came
 * from. ExecuteTask loads, selects and saves, and PokeNode changes one node at a time. ParseValue
 * rejects values that are not well-formed XML content before they reach InnerXml. Namespace
 * prefixes in the XPath are resolved by XmlPeekTask's namespace manager.
 */
using System;
using System.IO;
using System.Threading;
using System.Xml;
using Aras.Tools.TallaRia.Extensions;
using Aras.Tools.TallaRia.Interfaces;
using Aras.Tools.TallaRia.Models;
using Aras.Tools.TallaRia.Resources;
using Aras.Tools.TallaRia.Tasks.Common;

namespace Aras.Tools.TallaRia.Tasks;

/// <summary>Provide XMLPoke functionality</summary>
internal class XmlPokeTask(XmlPoke xmlPoke, string relativePath, IPackageConfigWrapper packageConfigWrapper) : BaseTask(xmlPoke.FailOnError)
{
    #region Constants

    private const string SetAttributeAction = "setAttribute";

    private const string AppendChildAction = "appendChild";

    #endregion

    #region Private fields

    private readonly XmlPoke _xmlPoke = xmlPoke;

    /// <summary>
    /// Null becomes empty so that Path.Combine returns File unchanged; a rooted File ignores this
    /// prefix in any case.
    /// </summary>
    private readonly string _relativePath = relativePath ?? string.Empty;

    private readonly IPackageConfigWrapper _packageConfigWrapper = packageConfigWrapper;

    #endregion

    #region Methods

    /// <summary>
    ///     Changes every node the XPath selects in <see cref="XmlPoke.File" /> (relative to the
    ///     module folder) or in the XML of <see cref="XmlPoke.Property" />, then writes it back:
    ///     without an action an element gets the value as inner XML and any other node as its value;
    ///     setAttribute sets the attribute <see cref="XmlPoke.Name" />; appendChild appends the XML of
    ///     the value element or attribute.
    /// </summary>
    protected override void ExecuteTask(CancellationToken cancellationToken)
    {
        // PreserveWhitespace keeps the original indentation and line breaks in what is saved or
        // written back.
        var document = new XmlDocument { PreserveWhitespace = true };
        // This stays null when the XML comes from a property, and that null later decides where
        // the result is written.
        string filePath = null;
        if (!string.IsNullOrEmpty(_xmlPoke.File))
        {
            filePath = Path.Combine(_relativePath, _xmlPoke.File);
            document.Load(filePath);
        }
        else
        {
            _packageConfigWrapper.GetPropertyConfig(_xmlPoke.Property, out string xml);
            document.LoadXml(xml);
        }

        XmlNodeList nodes = document.SelectNodes(_xmlPoke.XPath, XmlPeekTask.GetNamespaceManager(document, _xmlPoke.Namespaces));
        // With no match nothing is saved, so the file or property is left exactly as it was.
        if (nodes.Count == 0)
        {
            Logger.Instance.WriteLog.Info(CommonResources.NoMatchingNodesFoundForXPathExpression.GetStringByFormat(_xmlPoke.XPath));
            return;
        }

        Logger.Instance.WriteLog.Info(CommonResources.FoundNodesMatchingXPathExpression.GetStringByFormat(nodes.Count, _xmlPoke.XPath));
        foreach (XmlNode node in nodes)
        {
            PokeNode(document, node);
        }

        if (filePath != null)
        {
            document.Save(filePath);
        }
        else
        {
            _packageConfigWrapper.AddOrUpdatePropertyConfig(_xmlPoke.Property, document.OuterXml);
        }
    }

    private void PokeNode(XmlDocument document, XmlNode node)
    {
        // The comparison is ordinal, so "SetAttribute" or "appendchild" match neither action and
        // fall through to the plain value branches.
        if (string.Equals(_xmlPoke.Action, SetAttributeAction, StringComparison.Ordinal))
        {
            if (node is not XmlElement element)
            {
                throw new InvalidOperationException(CommonResources.XmlPokeSetAttributeTargetIsNotNode.GetStringByFormat(_xmlPoke.XPath));
            }

            element.SetAttribute(_xmlPoke.Name, _xmlPoke.Value);
        }
        else if (string.Equals(_xmlPoke.Action, AppendChildAction, StringComparison.Ordinal))
        {
            // A new fragment is created for each node because appending a fragment moves its
            // children out of it, leaving it empty for the next node.
            XmlDocumentFragment fragment = document.CreateDocumentFragment();
            // The value element's inner XML wins over the Value text; for example, a value element
            // holding <a/><b/> appends both elements as siblings under each selected node.
            fragment.InnerXml = ParseValue(_xmlPoke.ValueNode?.InnerXml ?? _xmlPoke.Value);
            try
            {
                // Nodes that cannot take these children throw here, and the error is rethrown with
                // the XPath in its message.
                node.AppendChild(fragment);
            }
            catch (Exception exception) when (exception is InvalidOperationException or ArgumentException)
            {
                throw new InvalidOperationException(CommonResources.XmlPokeAppendNodeFail.GetStringByFormat(_xmlPoke.XPath), exception);
            }
        }
        else if (node is XmlElement element)
        {
            // InnerXml replaces all existing children, text and elements alike; a value without
            // markup simply becomes one text child.
            element.InnerXml = ParseValue(_xmlPoke.Value);
        }
        else if (node is XmlAttribute or XmlCharacterData)
        {
            // Attributes, text, CDATA and comments take the raw value with no XML check, because
            // Value stores text, not markup.
            node.Value = _xmlPoke.Value;
        }
        else
        {
            // Reached for nodes such as the document node or a processing instruction, which an
            // XPath can select but no branch above handles.
            throw new InvalidOperationException(CommonResources.XmlPokeTargetIsNotNode.GetStringByFormat(_xmlPoke.XPath));
        }
    }

    /// <summary>
    ///     The value must be well-formed XML content.
    /// </summary>
    private static string ParseValue(string value)
    {
        try
        {
            // Parsing into a throwaway fragment checks the value first, so a bad value fails with
            // the value in the message; for example "a<b" fails while "a &amp; b" passes.
            new XmlDocument().CreateDocumentFragment().InnerXml = value;
        }
        catch (XmlException exception)
        {
            throw new InvalidOperationException(CommonResources.XmlPokeValueIsInvalid.GetStringByFormat(value), exception);
        }

        return value;
    }

    #endregion
}
