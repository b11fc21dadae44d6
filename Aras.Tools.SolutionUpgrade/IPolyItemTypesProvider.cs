using System.Collections.Generic;

namespace Aras.Tools.SolutionUpgrade
{
    /// <summary>
    /// Serves as access point for PolyItemTypes and should be used to mock default behaviour
    /// </summary>
    public interface IPolyItemTypesProvider
    {
        /// <summary>
        /// This method implements search through imported data.
        /// </summary>
        /// <param name="importItems">Imported data</param>
        /// <returns>Collection of poly itemtypes</returns>
        PolyItemTypesData GetPolyItemTypesData(IList<ImportItem> importItems);
    }
}
