/*
 * Holds one HttpServerConnection and an Innovator created from it after the first successful
 * login. Every public query except GetDatabases goes through the Innovator property, so it logs in
 * if needed. Most queries build an IOM item, apply it and pass the answer to Found, which maps a
 * no-match answer to null and any other fault to an exception. Callers therefore see null or an
 * empty list for "absent" and QuameVanException for failures. ApplyAML returns the raw answer
 * unchecked.
 */
using System.Collections.Generic;
using System.Xml;
using Aras.IOM;
using Aras.Tools.TallaRia.Constants;
using Aras.Tools.TallaRia.Exceptions;
using Aras.Tools.TallaRia.Interfaces;
using Aras.Tools.TallaRia.Models;
using Aras.Tools.TallaRia.Resources;

namespace Aras.Tools.TallaRia.Implementations
{
	/// <summary>
	/// Talks to the server through IOM. The login happens on the first call that needs it; a failed
	/// login or a server fault becomes an QuameVanException, except that a query finding nothing
	/// answers "absent". The url-only form serves GetDatabases alone.
	/// </summary>
	internal class InnovatorWrapper : IInnovatorWrapper
	{
		private readonly HttpServerConnection _connection;
		/// <summary>
		/// Stays null after a failed login, so the next call tries to log in again.
		/// </summary>
		private Innovator _innovator;

		internal InnovatorWrapper(string url) : this(url, null, null, null)
		{
		}

		internal InnovatorWrapper(string url, string db, string user, string password)
		{
			_connection = new HttpServerConnection(url, db, user, password);
		}

		public DataInnovator GetDataInnovator()
		{
			// Not routed through Found, so any error answer, whatever its cause, ends in the
			// not-defined message.
			Item variables = Innovator.applyAML(ConstInnovator.AmlForGetVersionInnovator);
			if (variables.isError())
			{
				throw new QuameVanException(CommonResources.VersionInnovatorNotDefinedDataBase);
			}

			var dataInnovator = new DataInnovator
			{
				VersionMajor = GetVariableValue(variables.dom, ConstInnovator.PathGetVerMajor),
				VersionMinor = GetVariableValue(variables.dom, ConstInnovator.PathGetVerMinor),
				VersionServicePack = GetVariableValue(variables.dom, ConstInnovator.PathGetVerServicePack),
				VersionBuild = GetVariableValue(variables.dom, ConstInnovator.PathGetVersBuild),
				VersionServiceUpdate = GetVariableValue(variables.dom, ConstInnovator.PathGetVersServiceUpdate)
			};
			// Any other version part may be null when its node or value child is missing; only the
			// major part is required.
			if (string.IsNullOrEmpty(dataInnovator.VersionMajor))
			{
				throw new QuameVanException(CommonResources.VersionInnovatorNotDefinedDataBase);
			}

			return dataInnovator;
		}

		public bool NameExistsInPackageDefinition(string name)
		{
			Item packageDefinition = Innovator.newItem("PackageDefinition", "get");
			packageDefinition.setAttribute("select", "name");
			packageDefinition.setProperty("name", name);
			// Only the name is selected to keep the answer small; any match counts as existing.
			return Found(packageDefinition.apply()) != null;
		}

		public string GetVariableValueByNameVariable(string nameVariable)
		{
			Item variable = Innovator.newItem("Variable", "get");
			variable.setAttribute("select", "name,value");
			variable.setProperty("name", nameVariable);
			// Null when no Variable has this name; an empty string when one is found but its value
			// property is empty.
			return Found(variable.apply())?.getProperty("value", string.Empty);
		}

		/// <summary>
		/// Adds a temporary C# Method, runs it, and deletes it in finally, so the method is removed
		/// even when the run throws. If the add fails, the exception comes before the try and
		/// nothing is deleted. The delete's answer is not checked.
		/// </summary>
		public string CreateAndPerformAndDeleteInnovatorMethod(InnovatorMethodItem innovatorMethodItem)
		{
			Item method = Innovator.newItem("Method", "add");
			method.setProperty("name", innovatorMethodItem.MethodName);
			method.setProperty("method_type", "C#");
			method.setProperty("method_code", innovatorMethodItem.MethodCode);
			Item addedMethod = method.apply();
			if (addedMethod.isError())
			{
				throw new QuameVanException(addedMethod.getErrorString());
			}

			// The id is written back onto the caller's item.
			innovatorMethodItem.Id = addedMethod.getID();
			try
			{
				// The method runs as the action of an item carrying the method's properties.
				Item call = Innovator.newItem("Method", innovatorMethodItem.MethodName);
				// A null property map sends the call with no properties.
				foreach (var property in innovatorMethodItem.ItemPropertyies ?? new Dictionary<string, string>())
				{
					call.setProperty(property.Key, property.Value);
				}

				Item result = call.apply();
				if (result.isError())
				{
					throw new QuameVanException(result.getErrorString());
				}

				// The answer's "result" property is the method's output.
				return result.getProperty("result");
			}
			finally
			{
				Item delete = Innovator.newItem("Method", "delete");
				delete.setAttribute("id", innovatorMethodItem.Id);
				delete.apply();
			}
		}

		public List<string> GetInstalledLanguages()
		{
			Item languages = Innovator.newItem("Language", "get");
			languages.setAttribute("select", "code");
			Item found = Found(languages.apply());
			var codes = new List<string>();
			// A null from Found leaves the loop at zero passes, giving an empty list.
			for (int i = 0; found != null && i < found.getItemCount(); i++)
			{
				codes.Add(found.getItemByIndex(i).getProperty("code"));
			}

			return codes;
		}

		public Item ApplyAML(string aml)
		{
			return Innovator.applyAML(aml);
		}

		public string[] GetDatabases()
		{
			// Uses the connection directly, so no login happens.
			return _connection.GetDatabases();
		}

		private Innovator Innovator
		{
			get
			{
				if (_innovator == null)
				{
					Item login = _connection.Login();
					if (login.isError())
					{
						throw new QuameVanException(login.getErrorString());
					}

					_innovator = new Innovator(_connection);
				}

				return _innovator;
			}
		}

		/// <summary>
		/// Null when the query found nothing; any other fault is thrown.
		/// </summary>
		private static Item Found(Item result)
		{
			if (result.isEmpty())
			{
				return null;
			}

			if (result.isError())
			{
				throw new QuameVanException(result.getErrorString());
			}

			return result;
		}

		private static string GetVariableValue(XmlDocument document, string xpath)
		{
			// The xpath selects the variable node and then its value child; if either is missing
			// the result is null.
			return document.SelectSingleNode(xpath)?.SelectSingleNode("value")?.InnerText;
		}
	}
}
