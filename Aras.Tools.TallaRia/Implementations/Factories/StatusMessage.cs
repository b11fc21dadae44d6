/*
 * Logs the message text at info level and returns null.
 */
using Aras.Tools.SolutionUpgrade;

namespace Aras.Tools.TallaRia.Implementations.Factories
{
	internal class StatusMessage : Message
	{
		public override bool? Execute()
		{
			Logger.Instance.WriteLog.Info(Text);
			return null;
		}
	}
}
