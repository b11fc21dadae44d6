/*
 * Reads facts about an Innovator server through a wrapper built from URL, database, user name and
 * password. The server name and framework key come from a temporary server method whose C# body is
 * given as text, while the version values come from the wrapper's GetDataInnovator data. Every
 * public method returns an OperationResult, turning a QuameVanException into its error and letting
 * other exceptions pass.
 */
using Aras.Tools.TallaRia.Exceptions;
using Aras.Tools.TallaRia.Extensions;
using Aras.Tools.TallaRia.Interfaces;
using Aras.Tools.TallaRia.Models;

namespace Aras.Tools.TallaRia.Implementations
{
	internal class LoadDataFromInnovator : ILoadDataFromInnovator
	{
		/// <summary>
		/// Set only by the four-argument constructor; nothing is cached here, so each public method
		/// calls the wrapper anew.
		/// </summary>
		private readonly IInnovatorWrapper _innovatorWrapper;

		private LoadDataFromInnovator() { }

		internal LoadDataFromInnovator(string innovatorUrl, string dbName, string userName, string password)
		{
			_innovatorWrapper = new InnovatorWrapper(innovatorUrl, dbName, userName, password);
		}

		public OperationResult<string> GetInnovatorServerName()
		{
			var retVal = new OperationResult<string>();
			// The text reads the server's current SQL connection through a reflection helper that
			// also finds non-public properties, and returns its DataSource in the result property.
			// It closes the method body with its own brace before declaring that helper.
			var innovatorMethodItem = new InnovatorMethodItem(
				"\r\n\tAras.Server.Core.InnovatorDatabase conn = CCO.Variables.InnDatabase;" +
				"\r\n\tSystem.Data.SqlClient.SqlConnection sqlConn = GetPropValue(conn, \"CurrentConnection\") as System.Data.SqlClient.SqlConnection;" +
				"\r\n\tItem result= this.newItem();" +
				"\r\n\tresult.setProperty(\"result\", sqlConn.DataSource);" +
				"\r\n\treturn result;" +
				"\r\n}" +
				"\r\ninternal static object GetPropValue(object obj, string propName)" +
				"\r\n{" +
				"\r\n\tif (obj == null)" +
				"\r\n\t\tthrow new ArgumentNullException(\"obj\");" +
				"\r\n\tSystem.Reflection.PropertyInfo pi = obj.GetType().GetProperty(propName, System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);" +
				"\r\n\tif (pi == null)" +
				"\r\n\t\tthrow new ArgumentOutOfRangeException(\"propName\", string.Format(\"Property {0} was not found in Type {1}\", propName, obj.GetType().FullName));" +
				"\r\n\treturn pi.GetValue(obj, null);"
			);
			try
			{
				// Result takes the string the wrapper returns for the method.
				var value = _innovatorWrapper.CreateAndPerformAndDeleteInnovatorMethod(innovatorMethodItem);
				retVal.Result = value;
			}
			catch (QuameVanException ex)
			{
				retVal.GetErrorFromException(ex);
			}
			return retVal;
		}

		public OperationResult<string> GetInnovatorFrameworkKey()
		{
			var retVal = new OperationResult<string>();
			// Returns the framework license key the server reports, in the result property.
			var innovatorMethodItem = new InnovatorMethodItem(
				"\r\n\tstring frameworkLicenseKey = CCO.Variables.GetFrameworkLicenseKey();" +
				"\r\n\tItem result= this.newItem();" +
				"\r\n\tresult.setProperty(\"result\", frameworkLicenseKey);" +
				"\r\n\treturn result;"
			);
			try
			{
				var value = _innovatorWrapper.CreateAndPerformAndDeleteInnovatorMethod(innovatorMethodItem);
				retVal.Result = value;
			}
			catch (QuameVanException ex)
			{
				retVal.GetErrorFromException(ex);
			}
			return retVal;
		}

		public OperationResult<string> GetInnovatorFullVersion()
		{
			var retVal = new OperationResult<string>();
			try
			{
				var dataInnovator = _innovatorWrapper.GetDataInnovator();
				// Full version and build number each query GetDataInnovator separately.
				retVal.Result = dataInnovator.InnovatorFullVersion;
			}
			catch (QuameVanException ex)
			{
				retVal.GetErrorFromException(ex);
			}
			return retVal;
		}

		public OperationResult<string> GetInnovatorBuildNumber()
		{
			var retVal = new OperationResult<string>();
			try
			{
				var dataInnovator = _innovatorWrapper.GetDataInnovator();
				retVal.Result = dataInnovator.VersionBuild;
			}
			catch (QuameVanException ex)
			{
				retVal.GetErrorFromException(ex);
			}
			return retVal;
		}

		public OperationResult<InnovatorInfoForService> GetInnovatorInfoForReportUpdateInstallData()
		{
			// Result is created up front, so on an error the caller still gets an empty info
			// object rather than null.
			var retVal = new OperationResult<InnovatorInfoForService> { Result = new InnovatorInfoForService() };
			try
			{
				var dataInnovator = _innovatorWrapper.GetDataInnovator();
				retVal.Result.VersionMinor = dataInnovator.VersionMinor;
				retVal.Result.VersionMajor = dataInnovator.VersionMajor;
				retVal.Result.VersionBuild = dataInnovator.VersionBuild;
				retVal.Result.VersionServicePack = dataInnovator.VersionServicePack;
                retVal.Result.VersionServiceUpdate = dataInnovator.VersionServiceUpdate;
            }
            catch (QuameVanException ex)
			{
				retVal.GetErrorFromException(ex);
			}
			return retVal;
		}
	}
}
