/*
 * Logs the message text at error level and returns null.
 */
using Aras.Tools.SolutionUpgrade;

namespace Aras.Tools.TallaRia.Implementations.Factories
{
	internal class ErrorMessage : Message
	{
		public override bool? Execute()
		{
			Logger.Instance.WriteLog.Error(Text);
			return null;
		}
	}
}
