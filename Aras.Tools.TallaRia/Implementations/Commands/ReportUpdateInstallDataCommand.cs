/*
 * Builds an install report and sends it to the update service. The report holds the package name
 * and version, Innovator server info, the framework key, a local timestamp with zone offset, and
 * the install result text. Missing data or a QuameVanException only logs a warning, and Execute
 * then returns a fresh OperationResult. A sending failure therefore does not change the outcome
 * the caller sees. The framework key is fetched before the server info, and the report is filled
 * only after both are present.
 */
using System;
using System.Globalization;
using System.Threading;
using Aras.Tools.TallaRia.Exceptions;
using Aras.Tools.TallaRia.Extensions;
using Aras.Tools.TallaRia.Helpers;
using Aras.Tools.TallaRia.Interfaces;
using Aras.Tools.TallaRia.Models;
using Aras.Tools.TallaRia.Resources;

namespace Aras.Tools.TallaRia.Implementations.Commands
{
    internal class ReportUpdateInstallDataCommand : ICommand
    {
        private readonly ILoadDataFromInnovator _loadDataFromInnovator;
        private readonly IQuameVanServiceWrapper _updateServiceWrapper;
        /// <summary>
        /// The install outcome text, copied as it is into the report's Result field.
        /// </summary>
        private readonly string _resultInstall;

        /// <summary>
        /// The production constructor wires in a new QuameVanServiceWrapper; the other one lets a
        /// caller inject the service wrapper.
        /// </summary>
        internal ReportUpdateInstallDataCommand(ILoadDataFromInnovator loadDataFromInnovator, string resultInstall)
            : this(loadDataFromInnovator, resultInstall, new QuameVanServiceWrapper())
        {
        }

        internal ReportUpdateInstallDataCommand(
            ILoadDataFromInnovator loadDataFromInnovator,
            string resultInstall,
            IQuameVanServiceWrapper updateServiceWrapper)
        {
            _loadDataFromInnovator = loadDataFromInnovator;
            _resultInstall = resultInstall;
            _updateServiceWrapper = updateServiceWrapper;
        }

        /// <summary>
        /// Each return path gives a fresh OperationResult. Exceptions other than QuameVanException
        /// are not caught and reach the caller.
        /// </summary>
        public OperationResult Execute(CancellationToken cancellationToken)
        {
            Logger.Instance.WriteLog.Info("Sending report to the service started");

            UpdateInstallReport updateInstallReport = new UpdateInstallReport();

            try
            {
                OperationResult<string> getFrameworkKeyOperationResult = _loadDataFromInnovator.GetInnovatorFrameworkKey();

                // The key must be both successfully loaded and non-empty; otherwise the report is
                // skipped without asking for server info.
                if (getFrameworkKeyOperationResult.Status != StatusResult.Success || string.IsNullOrEmpty(getFrameworkKeyOperationResult.Result))
                {
                    Logger.Instance.WriteLog.Warn(CommonResources.InnovatorFrameworkKeyNotFound);
                    return new OperationResult();
                }

                // Package name and version come from the shared system properties, which must be
                // set by this point.
                updateInstallReport.PackageInfo.Name = QuameVanParameters.Instance.InputParameters.SystemProperties.PackageName.Value;
                updateInstallReport.PackageInfo.Version = QuameVanParameters.Instance.InputParameters.SystemProperties.PackageVersion.Value;

                // Without the server info there is nothing to report.
                OperationResult<InnovatorInfoForService> getInnovatorInfoOperationResult = _loadDataFromInnovator.GetInnovatorInfoForReportUpdateInstallData();
                // Only a null Result stops the report here; the Status of this call is not
                // checked.
                if (getInnovatorInfoOperationResult.Result == null)
                {
                    Logger.Instance.WriteLog.Warn(CommonResources.DataNotSentToService.GetStringByFormat(getInnovatorInfoOperationResult.ErrorMessage));
                    return new OperationResult();
                }

                updateInstallReport.InnovatorInfoForService = getInnovatorInfoOperationResult.Result;
                // The framework key is set on the server info object after it is attached, so it
                // replaces any key that object already had.
                updateInstallReport.InnovatorInfoForService.FrameworkKey = getFrameworkKeyOperationResult.Result;
                updateInstallReport.InstallationIfInfoForService.Time = GetDateTimeByZone;
                updateInstallReport.InstallationIfInfoForService.Result = _resultInstall;
                // The service call's return value, if any, is ignored; failures show up only as a
                // QuameVanException caught below.
                _updateServiceWrapper.ReportUpdateInstallData(updateInstallReport);
            }
            catch (QuameVanException ex)
            {
                // Logged as a warning with the exception message, then execution goes on to the
                // closing log line and the normal return.
                Logger.Instance.WriteLog.Warn(CommonResources.DataNotSentToService.GetStringByFormat(ex.Message));
            }

            Logger.Instance.WriteLog.Info("Sending report to the service finished");
            return new OperationResult();
        }

        /// <summary>
        /// Returns local date and time with time zone 
        /// </summary>
        /// <returns>Format: yyyy-mm-ddThh:mm:ss+0X</returns>
        private static string GetDateTimeByZone
        {
            get
            {
                // Uses the offset in force now, daylight saving included.
                var offset = TimeZoneInfo.Local.GetUtcOffset(DateTime.Now);
                // Only the whole-hour part is used here; minutes are added separately below.
                var zoneTime = offset.Hours;
                // Example: an offset of 3 gives "+03", 0 gives "00" with no sign, -5 gives "-05",
                // and 5:30 gives "+05:30".
                string time = string.Format(CultureInfo.InvariantCulture, "{0}{1}{2}", zoneTime > 0 || offset.Minutes > 0 ? "+" : "", zoneTime.ToString("00", CultureInfo.InvariantCulture),
                    offset.Minutes != 0 ? ":" + Math.Abs(offset.Minutes).ToString("00", CultureInfo.InvariantCulture) : "");
                // The sortable "s" pattern gives yyyy-MM-ddTHH:mm:ss with no offset, so the suffix
                // is appended directly, for example ...T14:05:09+03.
                return DateTime.Now.ToString("s", CultureInfo.InvariantCulture) + time;
            }
        }
    }
}
