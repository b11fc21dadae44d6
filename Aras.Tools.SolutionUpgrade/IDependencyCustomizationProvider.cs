using System.Collections.Generic;

namespace Aras.Tools.SolutionUpgrade
{
    /// <summary>
    /// Serves as access point for DependencyCustomizations and should be used to mock default behaviour
    /// </summary>
    public interface IDependencyCustomizationProvider
    {
        /// <summary>
        /// Returns the customizations applied on top of the default dependency rules.
        /// </summary>
        IList<DependencyCustomization> GetDependencyCustomizations();
    }
}
