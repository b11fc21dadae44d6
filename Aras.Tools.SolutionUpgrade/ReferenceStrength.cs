/*
 * Two-valued enum grading a reference as mandatory or optional.
 */
using System.Collections.Concurrent;
using Aras.Tools.SolutionUpgrade;
using Aras.IOM;

namespace Aras.Tools.SolutionUpgrade
{
    public enum ReferenceStrength
    {
        Mandatory,
        Optional
    }
}
