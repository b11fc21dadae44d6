using Aras.Tools.TallaRia.Models;
using System;

namespace Aras.Tools.TallaRia.Helpers
{
    /// <summary>
    /// Provides event arguments for <see cref="SubscriberDownloadProgressReporter.StageChanged"/>.
    /// </summary>
    public class SubscriberDownloadStageEventArgs : EventArgs
    {
        /// <param name="stage">The stage that was entered.</param>
        public SubscriberDownloadStageEventArgs(SubscriberDownloadStage stage) => Stage = stage;

        /// <summary>The stage that was entered.</summary>
        public SubscriberDownloadStage Stage { get; }
    }

    /// <summary>
    /// Provides static access to stage-change progress notifications.
    /// <para>
    /// <see cref="StageChanged"/> fires once per lifecycle stage — signal progress without
    /// wiring <see cref="IProgress{T}"/> through every method parameter.
    /// </para>
    /// </summary>
    public static class SubscriberDownloadProgressReporter
    {
        /// <summary>
        /// Raised each time a new download lifecycle stage is entered. Subscribe to receive
        /// coarse-grained progress notifications without taking a direct dependency on
        /// <see cref="IProgress{T}"/> in method signatures.
        /// </summary>
        public static event EventHandler<SubscriberDownloadStageEventArgs> StageChanged;

        /// <summary>
        /// Raises <see cref="StageChanged"/> with the supplied stage.
        /// Called internally by the download pipeline at each lifecycle stage.
        /// </summary>
        /// <param name="stage">The stage that was entered.</param>
        public static void ReportStage(SubscriberDownloadStage stage)
        {
            try
            {
                // Sender is null because the event is static. If nobody is subscribed, this does
                // nothing.
                StageChanged?.Invoke(null, new SubscriberDownloadStageEventArgs(stage));
            }
            catch (Exception ex)
            {
                // A throwing handler stops the handlers after it from running. The exception is
                // logged rather than passed on, so a listener cannot break the download.
                Logger.Instance.WriteLog.Warn("A StageChanged subscriber threw an unhandled exception.", ex);
            }
        }
    }
}
