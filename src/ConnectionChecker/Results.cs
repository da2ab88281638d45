/*
 * Holds one run's findings as static fields, so the tests and the results page share them without
 * passing them around. AllGreen folds them into one verdict. Nothing here resets them, so a second
 * run in the same process starts from the first run's values.
 */
using System.Net;

namespace ConnectionChecker
{
	/// <summary>
	/// What the tests found, written by InternetConnectivity and VpnServers and shown by PageResult.
	/// </summary>
	public static class Results
	{
		public static bool Cancelled;
		public static bool CanConnectInternet;
		public static bool CanPingWellKnownSite;
		public static bool CanReachWellKnownSite80;
		public static IPAddress PublicIP;
		public static string PublicIPMethod;
		// Pending until the check has run.
		public static WebExceptionStatus CanConnectASDevice = WebExceptionStatus.Pending;
		public static WebExceptionStatus CanConnectASLegacy = WebExceptionStatus.Pending;
		public static bool CanConnectASClient;
		public static bool ExpectedASDeviceCert;
		public static bool ExpectedASLegacyCert;
		/// <summary>
		/// Empty rather than null until an interception is found.
		/// </summary>
		public static string MitmIssuerOrganization = "";
		/// <summary>
		/// Starts true, so a run that never checks a login does not fail AllGreen on it.
		/// </summary>
		public static bool ValidMisaLioLogin = true;
		public static bool ThisVersionIsOutdated;
		public static string LatestVersionUrl;
		public static string RecommendedVersion;
		public static VpnResults Vpn = new VpnResults();

		/// <summary>
		/// Pending, the initial value, counts as not connected.
		/// </summary>
		public static bool DeviceCanConnectAS { get { return CanConnectASDevice == WebExceptionStatus.Success; } }
		public static bool LegacyDeviceCanConnectAS { get { return CanConnectASLegacy == WebExceptionStatus.Success; } }
		public static string DeviceASReason { get { return CanConnectASDevice.ToString(); } }

		/// <summary>
		/// True when PageResult's AS and VPN lines hold no Fail and no Warning.
		/// </summary>
		public static bool AllGreen
		{
			get
			{
				// Example: 20 servers with 19 connected gives 95, so the whole region must then be
				// connected. Connecting globally without any UDP connection fails the check. A
				// CanConnectDefaultServer of null, meaning not checked, passes; only false fails.
				return DeviceCanConnectAS && LegacyDeviceCanConnectAS && Tls12.IsSupported && CanConnectASClient
					&& Vpn.InfoFromASIsValid
					&& (Vpn.PercentageServersConnected == 100 || Vpn.RegionGloballyConnected)
					&& !(Vpn.GloballyConnected && !Vpn.CanConnectUsingUdp)
					&& ValidMisaLioLogin
					&& Vpn.CanConnectDefaultServer != false
					&& !Vpn.AccountDefaultServerIPConflict;
			}
		}
	}

	public class VpnResults
	{
		public int ServersCount;
		public int ConnectedServers;
		public int UdpConnections;
		public int TcpConnections;
		public int ServersInRegion;
		public int ConnectedServersInRegion;
		public int ServersInAccount;
		public int ConnectedServersInAccount;
		public int AccountDefaultServerId;
		public bool? CanConnectDefaultServer;
		public bool InfoFromASIsValid;
		public bool AccountDefaultServerIPConflict;

		/// <summary>
		/// Integer division rounds down. 199 of 200 gives 99, so only a full set gives 100. Zero
		/// servers gives 0 instead of dividing by zero.
		/// </summary>
		public int PercentageServersConnected { get { return ServersCount == 0 ? 0 : ConnectedServers * 100 / ServersCount; } }
		// The same "more than a quarter" rule as VpnServers' success line.
		public bool GloballyConnected { get { return ServersCount > 0 && (double)ConnectedServers / ServersCount > 0.25; } }
		public bool RegionGloballyConnected { get { return ServersInRegion > 0 && ConnectedServersInRegion == ServersInRegion; } }
		public bool CanConnectUsingUdp { get { return UdpConnections > 0; } }
	}
}
