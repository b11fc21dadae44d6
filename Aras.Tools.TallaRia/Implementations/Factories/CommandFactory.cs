/*
 * Maps each ActionType to a factory delegate that builds the matching composite command, sharing
 * one managers container. GetCommand runs the delegate on every call, so each request gets a new
 * command instance. Restore maps to UndoInstallCommand, and UndoDownload builds its command
 * without the container.
 */
using System;
using System.Collections.Generic;
using Aras.Tools.TallaRia.Implementations.Commands;
using Aras.Tools.TallaRia.Implementations.Commands.CompositeCommands;
using Aras.Tools.TallaRia.Interfaces;
using Aras.Tools.TallaRia.Interfaces.Factories;
using Aras.Tools.TallaRia.Models;

namespace Aras.Tools.TallaRia.Implementations.Factories
{
	internal class CommandFactory : ICommandFactory
	{
		private readonly IManagersContainer _managersContainer;

		private readonly IDictionary<ActionType, Func<ICommand>> _commands;

		internal CommandFactory(IManagersContainer managersContainer)
		{
			_managersContainer = managersContainer;

			// Delegates are stored instead of instances, so no command is built until it is
			// requested.
			_commands = new Dictionary<ActionType, Func<ICommand>>
			{
				{ActionType.Download, () => new DownloadCommand(_managersContainer)},
				{ActionType.SubscriberDownload, () => new SubscriberDownloadCommand(_managersContainer)},
				{ActionType.Install, () => new InstallCommand(_managersContainer)},
				{ActionType.Restore, () => new UndoInstallCommand(_managersContainer)},
				{ActionType.UndoDownload, () => new UndoDownloadPackageCommand()}
			};
		}

		public ICommand GetCommand(ActionType userActionType)
		{
			// An ActionType with no entry makes the dictionary indexer throw KeyNotFoundException.
			return _commands[userActionType].Invoke();
		}
	}
}
