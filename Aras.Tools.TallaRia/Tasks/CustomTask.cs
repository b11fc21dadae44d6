/*
 * Passes or fails a custom check by reading a named property from the package configuration and
 * treating "false" in any case, or "0", as failure.
 */
using System.Threading;
using Aras.Tools.TallaRia.Extensions;
using Aras.Tools.TallaRia.Resources;
using Aras.Tools.TallaRia.Interfaces;
using Aras.Tools.TallaRia.Models;
using Aras.Tools.TallaRia.Tasks.Common;

namespace Aras.Tools.TallaRia.Tasks
{
    internal class CustomTask : BaseTaskGeneric<bool>
    {
        private readonly CustomElement _customElement;
        private readonly IPackageConfigWrapper _packageConfigWrapper;

        internal CustomTask(CustomElement customElement, IPackageConfigWrapper packageConfigWrapper)
            : base(false)
        {
            _customElement = customElement;
            _packageConfigWrapper = packageConfigWrapper;
        }

        protected override void ExecuteTask(CancellationToken cancellationToken)
        {
            // With no property named, the result is false but no warning is added, unlike the
            // failures below.
            if (string.IsNullOrEmpty(_customElement.Property))
            {
                OperationResult.Result = false;
                return;
            }

            _packageConfigWrapper.PropertyConfigDictionary.TryGetValue(_customElement.Property, out PropertyModel property);
            if (property == null)
            {
                SetErrorResult();
                return;
            }

            Logger.Instance.WriteLog.Info(CommonResources.CustomCheckProperty.GetStringByFormat(property.Name, property.Value));

            // The comparison ignores case, so "FALSE" and "False" both fail; any other value, such
            // as "true", "1" or "yes", passes.
            if (property.Value.ToUpperInvariant() == bool.FalseString.ToUpperInvariant() || property.Value == "0")
            {
                SetErrorResult();
                return;
            }

            SetOperationResult(true);
        }

        /// <summary>
        /// Shared by the missing-property and false-value cases, so both set Warning status and
        /// report the same custom-check message.
        /// </summary>
        private void SetErrorResult()
        {
            SetOperationResult(false);
            OperationResult.Status = StatusResult.Warning;
            OperationResult.AddWarningMessage(CommonResources.MsgCustomCheckFailed);
        }
    }
}
