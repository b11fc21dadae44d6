/*
 * Adds no members to Package; a distinct Package subtype whose behavior is wholly inherited.
 */
using System.Diagnostics.CodeAnalysis;
using System.Xml.XPath;
using Aras.Tools.SolutionUpgrade.ImportDependencies;

namespace Aras.Tools.SolutionUpgrade
{
    [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", Justification = "We don't have to check them because they are never null")]
    public class Unpackaged : Package
    {
    }
}
