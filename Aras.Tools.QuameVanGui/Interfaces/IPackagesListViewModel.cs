namespace Aras.Tools.QuameVanGui.Interfaces
{
    /// <summary>
    /// A package list screen; the main window's search box binds to these members.
    /// </summary>
    public interface IPackagesListViewModel
    {
        string FilterValue { get; set; }

        RelayCommand SearchCommand { get; }
    }
}
