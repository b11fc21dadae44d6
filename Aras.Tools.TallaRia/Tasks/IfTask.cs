using System.Threading;
using Aras.Tools.TallaRia.Models;
using Aras.Tools.TallaRia.Tasks.Common;

namespace Aras.Tools.TallaRia.Tasks;

/// <summary>Provide conditional build branching.</summary>
internal class IfTask(IfElement ifElement) : BaseTaskGeneric<bool>(false)
{
    #region Private fields

    /// <summary>
    ///     Store object for test
    /// </summary>
    private readonly IfElement _ifElement = ifElement;

    #endregion

    /// <summary>Execute if block.</summary>
    protected override void ExecuteTask(CancellationToken cancellationToken)
    {
        //If test is absent, returns false.
        if (string.IsNullOrEmpty(_ifElement.Test))
        {
            // An empty or missing condition counts as false instead of failing.
            SetOperationResult(false);
            return;
        }

        // bool.Parse accepts only true or false, in any case and with surrounding spaces, and
        // throws on any other text.
        SetOperationResult(bool.Parse(_ifElement.Test));
    }
}
