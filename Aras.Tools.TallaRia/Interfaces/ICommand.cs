/*
 * A synchronous command that takes a cancellation token and returns an OperationResult.
 */
using System.Threading;
using Aras.Tools.TallaRia.Models;

namespace Aras.Tools.TallaRia.Interfaces
{
	internal interface ICommand
	{
		OperationResult Execute(CancellationToken cancellationToken);
	}
}
