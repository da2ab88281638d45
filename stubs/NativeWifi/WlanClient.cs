// Stand-in for the NativeWifi wrapper of the Windows WLAN service, which no package registry
// serves and which has no counterpart here: it lists no wireless interface.
using System;

namespace NativeWifi
{
	public class WlanClient : IDisposable
	{
		public WlanInterface[] Interfaces { get { return new WlanInterface[0]; } }

		public void Dispose() { }

		public class WlanInterface
		{
			public string InterfaceName { get; set; }
			public WlanConnectionAttributes CurrentConnection { get; set; }
		}

		public struct WlanConnectionAttributes
		{
			public string profileName;
		}
	}
}
