/*
 * Runs compiled code with positional arguments; covariant in its result type.
 */
namespace Aras.Tools.TallaRia.Helpers
{
	internal interface IDynamicCode<out TResult>
	{
		TResult Execute(params object[] parameterValues);
	}
}
