/*
 * Checks that the connected Innovator's full version equals the version the dependence requires
 * and records the outcome as a boolean task result. A mismatch sets false and adds a warning, a
 * match sets true.
 */
using System.Threading;
using Aras.Tools.TallaRia.Extensions;
using Aras.Tools.TallaRia.Interfaces;
using Aras.Tools.TallaRia.Models;
using Aras.Tools.TallaRia.Resources;
using Aras.Tools.TallaRia.Tasks.Common;

namespace Aras.Tools.TallaRia.Tasks;

/// <summary>Class for validate version for innovator for update.</summary>
/// <seealso cref="Aras.Tools.TallaRia.Tasks.Common.BaseTaskGeneric" />
internal class InnovatorTask(InnovatorDependence innovatorDependence, IInnovatorWrapper innovatroWrapper) :
    BaseTaskGeneric<bool>(innovatorDependence.FailOnError, innovatorDependence.Warning)
{
    #region Private fields

    private readonly InnovatorDependence _innovatorDependence = innovatorDependence;

    private readonly IInnovatorWrapper _innovatroWrapper = innovatroWrapper;

    #endregion

    #region Methods

    /// <summary>Execute validate version for innovator for update.</summary>
    protected override void ExecuteTask(CancellationToken cancellationToken)
    {
        if (_innovatorDependence != null)
        {
            // The comparison is exact, so any difference in the full version counts as a mismatch.
            if (_innovatroWrapper.GetDataInnovator().InnovatorFullVersion != _innovatorDependence.Version)
            {
                // The result is set before the warning is added, and the method returns so the
                // true result below is never set.
                SetOperationResult(false);
                OperationResult.GetWarningFromString(CommonResources.IncompatibleVersionInnovator);
                return;
            }

            SetOperationResult(true);
        }
    }

    #endregion
}
