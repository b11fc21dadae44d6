using Aras.Tools.TallaRia.Models;

namespace Aras.Tools.TallaRia.Tasks.Common
{
    /// <summary>
    /// Task whose result carries a value, such as the outcome of a check. When the warning text is
    /// given, a check that yields false is reported as that warning and does not fail.
    /// </summary>
    internal abstract class BaseTaskGeneric<T> : BaseTask
    {
        private readonly string _warning;

        protected BaseTaskGeneric(bool failOnError, string warning = null)
            : base(failOnError, new OperationResult<T>())
        {
            _warning = warning;
        }

        protected new OperationResult<T> OperationResult => (OperationResult<T>)base.OperationResult;

        protected void SetOperationResult(T result)
        {
            OperationResult.Result = result;
        }

        private protected override void OnExecuted()
        {
            if (!string.IsNullOrEmpty(_warning) && OperationResult is OperationResult<bool> boolResult && !boolResult.Result)
            {
                Logger.Instance.WriteLog.Warn(_warning);
                boolResult.Result = true;
                boolResult.Status = StatusResult.Warning;
                boolResult.AddWarningMessage(_warning);
            }
        }
    }
}
