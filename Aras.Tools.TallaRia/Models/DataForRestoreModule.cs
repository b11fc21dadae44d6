using System.Collections.Generic;

namespace Aras.Tools.TallaRia.Models
{
    /// <summary>
    /// Files a module changes and the git repository holding their backup; UsingOfGit tells the
    /// repository was made for the backup.
    /// </summary>
    public class DataForRestoreModule
    {
        public DataForRestoreModule(string moduleId, string gitRepositoryPath, IList<string> changedModulesFiles, bool usingOfGit)
        {
            ModuleId = moduleId;
            GitRepositoryPath = gitRepositoryPath;
            ChangedModulesFiles = changedModulesFiles ?? new List<string>();
            UsingOfGit = usingOfGit;
        }

        public string ModuleId { get; }

        public string GitRepositoryPath { get; }

        public IList<string> ChangedModulesFiles { get; }

        public bool UsingOfGit { get; }
    }
}
