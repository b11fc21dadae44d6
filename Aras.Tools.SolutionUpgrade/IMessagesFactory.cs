/*
 * Factory contract that hands out a Message for errors, error questions, warnings, status and the
 * current package.
 */
using Aras.Tools.SolutionUpgrade.Interfaces;

namespace Aras.Tools.SolutionUpgrade
{
    public interface IMessagesFactory
    {
        Message GetErrorMessage();
        Message GetErrorMessageQuestion();
        Message GetWarningMessage();
        Message GetStatusMessage();
        Message GetCurrentPackageMessage();
    }
}
