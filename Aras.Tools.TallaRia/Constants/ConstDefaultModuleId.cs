/*
 * Short string identifiers for the default modules: seven codes covering the server components,
 * the database, OAuth and self-service reporting.
 */
namespace Aras.Tools.TallaRia.Constants
{
	internal class ConstDefaultModuleId
	{
		internal const string InnovatorServerId = "IS";
		internal const string ConversionServerId = "CS";
		internal const string AgentServiceId = "AS";
		internal const string VaultServerId = "VS";
		internal const string DbId = "DB";
		internal const string OAuthServerId = "OAUTH";
		internal const string SelfServiceReportingId = "SSR";
	}
}
