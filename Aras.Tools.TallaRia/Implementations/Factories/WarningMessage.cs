/*
 * Logs the message text as a warning, after a leading newline, and returns null.
 */
using Aras.Tools.SolutionUpgrade;

namespace Aras.Tools.TallaRia.Implementations.Factories
{
	internal class WarningMessage : Message
	{
		public override bool? Execute()
		{
			Logger.Instance.WriteLog.Warn("\n" + Text);
			return null;
		}
	}
}
