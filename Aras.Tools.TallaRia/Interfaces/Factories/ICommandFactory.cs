/*
 * Picks the command to run for a given user action type.
 */
using Aras.Tools.TallaRia.Interfaces;
using Aras.Tools.TallaRia.Models;

namespace Aras.Tools.TallaRia.Interfaces.Factories
{
	internal interface ICommandFactory
	{
		ICommand GetCommand(ActionType userActionType);
	}
}
