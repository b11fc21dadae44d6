namespace Aras.Tools.TallaRia.Models
{
    /// <summary>
    /// Directory property of an Innovator component; the modules with the corresponding id are
    /// installed relative to it, and it is backed up before the installation.
    /// </summary>
    public class PropertyForBackupModel : PropertyModel
    {
        public PropertyForBackupModel()
        {
        }

        public PropertyForBackupModel(string name, string correspondingModuleId)
            : base(name, TypeProperty.Directory, null, false, true)
        {
            CorrespondingModuleId = correspondingModuleId;
        }

        public string CorrespondingModuleId { get; set; }
    }
}
