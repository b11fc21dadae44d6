/*
 * Base for document checks; subclasses return an empty string when the document passes.
 */
using System.Xml;

namespace Aras.Tools.TallaRia.Implementations.CustomValidation
{
    internal abstract class XmlValidation
    {
        public abstract string Validate(XmlDocument document);
    }
}
