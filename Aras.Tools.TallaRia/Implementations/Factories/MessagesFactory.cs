/*
 * Hands out the message objects used for status, warning, error and current-package output. The
 * default constructor silences status and error through null messages and logs only warnings. The
 * three-argument constructor lets the caller supply all three.
 */
using Aras.Tools.SolutionUpgrade;

namespace Aras.Tools.TallaRia.Implementations.Factories
{
	internal class MessagesFactory : IMessagesFactory
	{
		private readonly Message _statusMessage;
		private readonly Message _warningMessage;
		private readonly Message _errorMessage;

		public MessagesFactory()
		{
			_statusMessage = new NullMessage();
			_warningMessage = new WarningMessage();
			_errorMessage = new NullMessage();
		}

		public MessagesFactory(Message statusMessage, Message warningMessage, Message errorMessage)
		{
			_statusMessage = statusMessage;
			_warningMessage = warningMessage;
			_errorMessage = errorMessage;
		}

		public Message GetErrorMessage()
		{
			return _errorMessage;
		}

		public Message GetErrorMessageQuestion()
		{
			// Unlike the other getters, this one returns a new ErrorMessage on every call instead
			// of a stored instance.
			return new ErrorMessage();
		}

		public Message GetWarningMessage()
		{
			return _warningMessage;
		}

		public Message GetStatusMessage()
		{
			return _statusMessage;
		}

		public Message GetCurrentPackageMessage()
		{
			// Returns the same instance as GetStatusMessage, so both share its state.
			return _statusMessage;
		}
	}
}
