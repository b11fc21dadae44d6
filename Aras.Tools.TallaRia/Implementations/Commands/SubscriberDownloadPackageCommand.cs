/*
 * Downloads a package for a subscriber. It reads the framework key and package id from the shared
 * input parameters and fails with a warning if either is null or empty. Otherwise it passes both,
 * with the cancellation token, to the subscriber download service and returns that service's
 * result.
 */
using System.Threading;
using Aras.Tools.TallaRia.Interfaces;
using Aras.Tools.TallaRia.Models;
using Aras.Tools.TallaRia.Resources;
using Aras.Tools.TallaRia.Helpers;

namespace Aras.Tools.TallaRia.Implementations.Commands
{
  internal class SubscriberDownloadPackageCommand : ICommand
  {
    private readonly ISubscriberDownloadPackage _subscriberDownloadPackage;

    internal SubscriberDownloadPackageCommand(ISubscriberDownloadPackage subscriberDownloadPackage)
    {
      _subscriberDownloadPackage = subscriberDownloadPackage;
    }

    public OperationResult Execute(CancellationToken cancellationToken)
    {
      Logger.Instance.WriteLog.Info("SubscriberDownloadPackageCommand started.");

      string innovatorFrameworkKey = QuameVanParameters.Instance.InputParameters.SubscriberFrameworkKey;
      // The key is checked first, so when both values are missing only the key message is
      // reported.
      if (string.IsNullOrEmpty(innovatorFrameworkKey))
      {
        Logger.Instance.WriteLog.Warn(CommonResources.InnovatorFrameworkKeyNotFound);
        return new OperationResult
        {
          Status = StatusResult.Fail,
          ErrorMessage = CommonResources.InnovatorFrameworkKeyNotFound
        };
      }

      string packageId = QuameVanParameters.Instance.InputParameters.SubscriberPackageId;
      if (string.IsNullOrEmpty(packageId))
      {
        Logger.Instance.WriteLog.Warn(CommonResources.SubscriberPackageIdNotSet);
        return new OperationResult
        {
          Status = StatusResult.Fail,
          ErrorMessage = CommonResources.SubscriberPackageIdNotSet
        };
      }

      var result = _subscriberDownloadPackage.Download(innovatorFrameworkKey, packageId, cancellationToken);
      // A failed download is returned without logging here. SubscriberDownloadCommand logs it when
      // it runs this step.
      if (!result.IsFail)
      {
        Logger.Instance.WriteLog.Info("SubscriberDownloadPackageCommand completed successfully.");
      }

      return result;
    }
  }
}
