/*
 * Removes Git repositories recorded in the restore point, for each module that changed files, and
 * folds every per-module outcome into one returned result.
 */
using System.Linq;
using System.Threading;
using Aras.Tools.TallaRia.Extensions;
using Aras.Tools.TallaRia.Interfaces;
using Aras.Tools.TallaRia.Models;

namespace Aras.Tools.TallaRia.Implementations.Commands
{
    internal class RemoveGitRepositoryCommand : ICommand
    {
        public OperationResult Execute(CancellationToken cancellationToken)
        {
            OperationResult operationResult = new OperationResult();

            // When no restore point exists, nothing is touched and a freshly constructed
            // OperationResult is returned.
            if (RestorePointWrapper.IsExists())
            {
                var restorePoint = RestorePointWrapper.Get();

                // Modules with an empty ChangedModulesFiles list are skipped, so their
                // repositories stay in place.
                foreach (DataForRestoreModule restoreModule in restorePoint.DataForRestoreModules.Where(restoreModule => restoreModule.ChangedModulesFiles.Any()))
                {
                    IGitWrapper gitWrapper = new GitWrapper(restoreModule.GitRepositoryPath);

                    // A wrapper is made for each module's repository path; the UsingOfGit flag is
                    // handed over so the wrapper decides whether removal is needed.
                    OperationResult removeGitRepositoryOperationResult = gitWrapper.RemoveRepositoryIfNecessary(restoreModule.UsingOfGit);

                    // The loop does not stop on a failed result; every qualifying module is
                    // processed and its result merged into the one returned.
                    operationResult.CombineResult(removeGitRepositoryOperationResult);
                }
            }

            return operationResult;
        }
    }
}
