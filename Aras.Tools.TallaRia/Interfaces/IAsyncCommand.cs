/*
 * A command run asynchronously that yields an OperationResult.
 */
using System.Threading.Tasks;
using Aras.Tools.TallaRia.Models;

namespace Aras.Tools.TallaRia.Interfaces
{
	internal interface IAsyncCommand
	{
		Task<OperationResult> Execute();
	}
}
