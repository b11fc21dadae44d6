using System.Collections.Generic;
using Aras.IOM;
using Aras.Tools.TallaRia.Models;

namespace Aras.Tools.TallaRia.Interfaces
{
	/// <summary>
	/// Wraps calls to the server. CreateAndPerformAndDeleteInnovatorMethod removes the method it
	/// created once the call is done. ApplyAML returns the IOM Item as the server produced it.
	/// </summary>
	internal interface IInnovatorWrapper
	{
		/// <summary>
		/// Creates the structure of pacakges that are already installed.
		/// </summary>
		DataInnovator GetDataInnovator();

		/// <summary>
		/// Checks if current Innovator instance contains name in package definition
		/// </summary>
		/// <param name="name">Name of package definition</param>
		bool NameExistsInPackageDefinition(string name);

		/// <summary>
		/// Returns value by name of variable.
		/// </summary>
		/// <param name="nameVariable">Name of the variable.</param>
		/// <returns>
		/// Value of variable.
		/// </returns>
		string GetVariableValueByNameVariable(string nameVariable);

		/// <summary>
		/// Creates and performs server method. After execution deletes method.
		/// </summary>
		/// <param name="innovatorMethodItem">InnovatorMethod</param>
		/// <returns>Result of server method.</returns>
		string CreateAndPerformAndDeleteInnovatorMethod(InnovatorMethodItem innovatorMethodItem);

		/// <summary>
		/// Gets all the installed languages on the instance.
		/// </summary>
		/// <returns>List of installed languages</returns>
		List<string> GetInstalledLanguages();

		/// <summary>
		/// Applies the AML.
		/// </summary>
		/// <param name="aml">The AML.</param>
		/// <returns><see cref="Item"/></returns>
		Item ApplyAML(string aml);

		/// <summary>
		/// Returns the names of all available databases.
		/// </summary>
		/// <returns>Collection of available database names</returns>
		string[] GetDatabases();
	}
}
