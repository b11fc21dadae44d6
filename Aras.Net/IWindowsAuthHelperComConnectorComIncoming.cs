/*
 * COM-visible IDispatch interface with a fixed GUID, letting COM clients hand this library default
 * network credentials.
 */
namespace Aras.Net
{
	using System;
	using System.Net;
	using System.Runtime.InteropServices;

	[ComVisible(true)]
	[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	[Guid("382A5C23-FB3B-4e29-A78F-30662866C97C")]  
	public interface IWindowsAuthHelperComConnectorComIncoming
	{  
		void SetDefaultCredentials(ICredentials defaultCredentials);  
	}
}
