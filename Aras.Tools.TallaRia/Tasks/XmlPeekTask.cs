using System.IO;
using System.Threading;
using System.Xml;
using Aras.Tools.TallaRia.Extensions;
using Aras.Tools.TallaRia.Interfaces;
using Aras.Tools.TallaRia.Models;
using Aras.Tools.TallaRia.Resources;
using Aras.Tools.TallaRia.Tasks.Common;

namespace Aras.Tools.TallaRia.Tasks;

/// <summary>Provide XMLPeek functionality</summary>
internal class XmlPeekTask(XmlPeek xmlPeek, string relativePath, IPackageConfigWrapper packageConfigWrapper) : BaseTask(xmlPeek.FailOnError)
{
    #region Private fields

    private readonly XmlPeek _xmlPeek = xmlPeek;

    private readonly string _relativePath = relativePath ?? string.Empty;

    private readonly IPackageConfigWrapper _packageConfigWrapper = packageConfigWrapper;

    #endregion

    #region Methods

    /// <summary>
    ///     Reads the XML from <see cref="XmlPeek.File" /> (relative to the module folder) or from
    ///     <see cref="XmlPeek.Text" /> and puts the value of the first node the XPath selects into
    ///     <see cref="XmlPeek.Property" />: an attribute's or text's value, an element's inner XML.
    ///     Without a match the property is left unchanged.
    /// </summary>
    protected override void ExecuteTask(CancellationToken cancellationToken)
    {
        var document = new XmlDocument();
        string source;
        if (!string.IsNullOrEmpty(_xmlPeek.File))
        {
            source = Path.Combine(_relativePath, _xmlPeek.File);
            document.Load(source);
        }
        else
        {
            source = _xmlPeek.Text;
            document.LoadXml(_xmlPeek.Text);
        }

        XmlNodeList nodes = document.SelectNodes(_xmlPeek.XPath, GetNamespaceManager(document, _xmlPeek.Namespaces));
        if (nodes.Count == 0)
        {
            Logger.Instance.WriteLog.Info(CommonResources.NoMatchingNodesFoundForXPathExpression.GetStringByFormat(_xmlPeek.XPath));
            return;
        }

        if (nodes.Count == 1)
        {
            Logger.Instance.WriteLog.Info(CommonResources.FoundNodeWithXPathExpression.GetStringByFormat(_xmlPeek.XPath));
        }
        else
        {
            Logger.Instance.WriteLog.Info(CommonResources.FoundNodesMatchingXPathExpression.GetStringByFormat(nodes.Count, _xmlPeek.XPath));
        }

        Logger.Instance.WriteLog.Debug(CommonResources.FilePathIs.GetStringByFormat(source));
        XmlNode node = nodes[0];
        _packageConfigWrapper.AddOrUpdatePropertyConfig(_xmlPeek.Property, node.NodeType == XmlNodeType.Element ? node.InnerXml : node.Value);
    }

    /// <summary>
    ///     Namespace prefixes the XPath may use, from the namespaces element.
    /// </summary>
    internal static XmlNamespaceManager GetNamespaceManager(XmlDocument document, XmlNamespaces namespaces)
    {
        var namespaceManager = new XmlNamespaceManager(document.NameTable);
        foreach (XmlNamespace xmlNamespace in namespaces?.XmlNamespace ?? [])
        {
            namespaceManager.AddNamespace(xmlNamespace.Prefix, xmlNamespace.UniformResourceIdentifier);
        }

        return namespaceManager;
    }

    #endregion
}
