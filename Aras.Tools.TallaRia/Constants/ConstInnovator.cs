/*
 * Fixed AML, server-side method bodies, a URL path and XPath queries for reading data from the
 * server. The version query asks for five Variable items in one request, and the five XPath
 * strings then pick each of them out of the response by name. Each method-code string is a C# body
 * that builds a new item and returns its answer in that item's 'result' property.
 */
namespace Aras.Tools.TallaRia.Constants
{
	internal static class ConstInnovator
	{
		#region AML

		#region Get server methods
		/// <summary>
		/// An &lt;or&gt; of five names lets a single get return every version part, and select
		/// limits each item to value and name.
		/// </summary>
		internal const string AmlForGetVersionInnovator = @"<AML>" +
															@"<Item type='Variable' action='get' select='value, name'>" +
															@"<or>" +
															@"<name>VersionMajor</name>" +
															@"<name>VersionMinor</name>" +
															@"<name>VersionServicePack</name>" +
															@"<name>VersionBuild</name>" +
															@"<name>VersionServiceUpdate</name>" +
															@"</or>" +
															@"</Item>" +
															@"</AML>";
		#endregion

		#region Method codes

		/// <summary>
		/// Puts the framework license key from the server variables into 'result'.
		/// </summary>
		internal const string GetFrameworkLicenseKeyServerMethod = @"
	string frameworkLicenseKey = CCO.Variables.GetFrameworkLicenseKey();
	Item result= this.newItem();
	result.setProperty(""result"", frameworkLicenseKey);
	return result;";
		/// <summary>
		/// The text closes its own body with a brace and then opens a helper, GetPropValue, so the
		/// brace that ends the enclosing text ends that helper instead. The helper reads
		/// CurrentConnection by reflection, public or not, and throws if the object is null or has
		/// no such property. The connection's DataSource becomes the result.
		/// </summary>
		internal const string MethodCodeForGetServerNameForInnovator = @"
	Aras.Server.Core.InnovatorDatabase conn = CCO.Variables.InnDatabase;
	System.Data.SqlClient.SqlConnection sqlConn = GetPropValue(conn, ""CurrentConnection"") as System.Data.SqlClient.SqlConnection;
	Item result= this.newItem();
	result.setProperty(""result"", sqlConn.DataSource);
	return result;
}
internal static object GetPropValue(object obj, string propName)
{
	if (obj == null)
		throw new ArgumentNullException(""obj"");
	System.Reflection.PropertyInfo pi = obj.GetType().GetProperty(propName, System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
	if (pi == null)
		throw new ArgumentOutOfRangeException(""propName"", string.Format(""Property {0} was not found in Type {1}"", propName, obj.GetType().FullName));
	return pi.GetValue(obj, null);";

		/// <summary>
		/// Reads the whole server-side file named by the item's file_path property; if no such file
		/// exists, 'result' is set to null.
		/// </summary>
		internal const string MethodCodeForGetContentFileByFilePath = @"
	string pathFile = this.getProperty(""file_path"");
	string content = null;
	if (System.IO.File.Exists(pathFile))
	{
		content = System.IO.File.ReadAllText(pathFile);
	}
	Item result= this.newItem();
	result.setProperty(""result"", content);
	return result;";
		#endregion
		#endregion AML

		#region Urls

		/// <summary>
		/// Relative path to the licensing GetFeatureTree operation.
		/// </summary>
		internal const string UrlGetFeatureTree = @"/Server/Licensing.asmx/GetFeatureTree";
		#endregion Urls

		#region XPath

		/// <summary>
		/// Each XPath finds, anywhere in the response, the Variable item whose name is one of the
		/// version parts requested by AmlForGetVersionInnovator.
		/// </summary>
		internal const string PathGetVerMajor = "//Item[@type='Variable' and name='VersionMajor']";
		internal const string PathGetVerMinor = "//Item[@type='Variable' and name='VersionMinor']";
		internal const string PathGetVerServicePack = "//Item[@type='Variable' and name='VersionServicePack']";
		internal const string PathGetVersServiceUpdate = "//Item[@type='Variable' and name='VersionServiceUpdate']";
		internal const string PathGetVersBuild = "//Item[@type='Variable' and name='VersionBuild']";
		#endregion XPath
	}
}
