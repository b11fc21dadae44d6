using System;
using System.Threading;
using Aras.Tools.TallaRia.Exceptions;
using Aras.Tools.TallaRia.Extensions;
using Aras.Tools.TallaRia.Models;

namespace Aras.Tools.TallaRia.Tasks.Common
{
    /// <summary>
    /// Runs a task and turns its exception into the outcome: with failonerror the exception becomes
    /// a TaskException, which stops the installation; without it, it is logged and the result is a
    /// warning.
    /// </summary>
    internal abstract class BaseTask
    {
        private readonly bool _failOnError;

        protected BaseTask(bool failOnError)
            : this(failOnError, new OperationResult())
        {
        }

        private protected BaseTask(bool failOnError, OperationResult operationResult)
        {
            _failOnError = failOnError;
            OperationResult = operationResult;
        }

        protected OperationResult OperationResult { get; }

        public OperationResult Execute(CancellationToken cancellationToken)
        {
            try
            {
                ExecuteTask(cancellationToken);
            }
            catch (Exception exception)
            {
                if (_failOnError)
                {
                    Logger.Instance.WriteLog.Error(exception.Message, exception);
                    throw exception as TaskException ?? new TaskException(exception.Message);
                }

                Logger.Instance.WriteLog.Warn(exception.Message);
                OperationResult.GetWarningFromString(exception.Message);
            }

            OnExecuted();
            return OperationResult;
        }

        protected abstract void ExecuteTask(CancellationToken cancellationToken);

        private protected virtual void OnExecuted()
        {
        }
    }
}
