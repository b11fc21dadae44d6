/*
 * Message that does nothing and returns null, used to silence output.
 */
using Aras.Tools.SolutionUpgrade;

namespace Aras.Tools.TallaRia.Implementations.Factories
{
	internal class NullMessage : Message
    {
		public override bool? Execute()
		{
			return null;
		}
	}
}
