/*
 * Measures whether this machine can reach the VPN servers and stores the outcome in the static
 * Results. DoTest first calls TestAllServers, which uses GetInfoFromMisaLio to fetch the server
 * list, the region's servers and the account's servers over XML-RPC, or falls back to a fixed ID
 * list. It then launches one TCP and one UDP OpenVPN attempt per server in an OpenVpnPool and
 * builds Results.Vpn from the successes. CheckIPConflicts must run afterwards, because it reads
 * serversInAccount, which is filled during that fetch. Progress lines go through report, and each
 * NewTest call starts a new displayed step.
 */
using CookComputing.XmlRpc;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using MisaLioXmlRpc;
using NLog;
using ConnectionChecker.Properties;
using IPHelpers;
using System.Windows.Forms;

namespace ConnectionChecker
{
	/// <summary>
	/// Runs the VPN reachability test. It gathers server IDs from MisaLio or keeps the built-in
	/// list, tries TCP and UDP on each server, and stores the summary in Results.Vpn.
	/// </summary>
	public class VpnServers
	{
		private static Logger log = LogManager.GetCurrentClassLogger();
		private Dictionary<string, long> regionResults = new Dictionary<string, long>();
		/// <summary>
		/// A single XML-RPC client used for every API call in this class.
		/// </summary>
		private Processor xmlrpc = new Processor { Hostname = "client.api.misalio.com" };
		/// <summary>
		/// DoTest dereferences report, localConnection and context without null checks, so all
		/// three must be assigned before it is called.
		/// </summary>
		public ReportProgress report;
		public LocalConnection localConnection;
		public WizardContext context;

		/// <summary>
		/// GetInfoFromMisaLio sets these fields before anything reads them, and it sets
		/// serversInAccount to an empty list, so later Count and First calls do not see null once
		/// that method has run.
		/// </summary>
		private IEnumerable<int> serverIds;
		private List<int> serverIdsInRegion;
		private IEnumerable<VPNServerInfo> serversInAccount;
		private Location myLocation;
		private bool infoFromASIsValid;

		public void DoTest()
		{
			TestAllServers();
			CheckIPConflicts();
		}

		void CheckIPConflicts()
		{
			// False when the account has no servers; only the first account server's device ranges
			// are checked, against the local address and mask treated as an IPv4 range.
			Results.Vpn.AccountDefaultServerIPConflict =
				this.serversInAccount != null &&
				this.serversInAccount.Count() > 0 &&
				CheckIPConflict(new IpRange()
				{
					ip = localConnection.IPAddress.ToString(),
					mask = localConnection.SubnetMask.ToString(),
					ipVersion = 4
				}, this.serversInAccount.First().deviceIpRanges);
		}

		bool CheckIPConflict(IpRange a, IpRange b)
		{
			// Builds a subnet from each address-and-mask string pair and lets IPSubnet.Conflict
			// decide whether the two overlap.
			return IPSubnet.Conflict(new IPSubnet(a.ip, a.mask), new IPSubnet(b.ip, b.mask));
		}

		bool CheckIPConflict(IpRange subnet, IpRange[] subnets)
		{
			// A null range array means no conflict; otherwise one overlapping range is enough.
			return subnets!=null && subnets.Any(s => CheckIPConflict(subnet, s));
		}

		/// <summary>
		/// Runs only when an account name is given and Results.ExpectedASDeviceCert is set. Fault
		/// 1050 clears Results.ValidMisaLioLogin. Other faults are only reported, and non-fault
		/// exceptions go to GetInfoFromMisaLio's catch.
		/// </summary>
		void GetServerIdsInAccount()
		{
			try
			{
				// With an empty account name the query is skipped, and serversInAccount stays the
				// empty list set by the caller.
				if (!String.IsNullOrEmpty(context.T2MAccount) && Results.ExpectedASDeviceCert)
				{
					report.NewTest();
					report.Progress(TestState.Running, "Retrieving MisaLio account info...");
					xmlrpc.Login(context.T2MAccount, context.T2MUser, context.T2MPassword);
					serversInAccount = xmlrpc.GetVpnServersInAccount();
					report.Progress(TestState.Success, "MisaLio account info successfully retrieved.");
					log.Info("List of servers in account: " + toCommaSeparatedIdsList(serversInAccount.Select(x => x.id)));

					// Logout is reached only when Login and the server query succeed; a fault from
					// either jumps straight to the catch.
					xmlrpc.Logout();
				}
			}
			catch (XmlRpcFaultException ex)
			{
				// Code 1050 is treated as rejected credentials; any other fault is reported with
				// its text and number, and the test goes on.
				if (ex.FaultCode == 1050)
				{
					Results.ValidMisaLioLogin = false;
				}
				string s = ex.FaultCode == 1050 ? "Invalid MisaLio Login." : String.Format("Failed to retrieve MisaLio account info: {0} ({1})", ex.FaultString, ex.FaultCode);
				report.Progress(TestState.Fail, s);
			}
		}

		void GetInfoFromMisaLio()
		{
			// default hardcoded servers
			this.serverIds = new int[] { 16, 24, 25, 26, 28, 29, 30, 31, 32, 33, 34, 35, 36, 37, 38, 39, 40, 41, 42, 43, 44, 45, 46, 47, 48, 49, 50, 51 };
			this.serverIdsInRegion = new List<int>();
			this.serversInAccount = new List<VPNServerInfo>();
			this.myLocation = default(Location);
			
			// Without a successful connection to the AS device host, the API is skipped, the
			// defaults are kept and infoFromASIsValid stays false.
			if (Results.CanConnectASDevice != WebExceptionStatus.Success)
			{
				report.NewTest();
				report.Progress(TestState.Warning, "Skipping retrieval of info from MisaLio.");
				return;
			}
			try
			{
				// The version check runs first, so an outdated build stops before any other API
				// call.
				CheckConnectionCheckerVersion();

				report.NewTest();
				report.Progress(TestState.Running, "Identifying your MisaLio region...");
				// This local shadows the field and only supplies the region name; the field is
				// assigned below from the full GetLocations list, matched by that name.
				Location myLocation = xmlrpc.GetMyLocation();
				report.Progress(TestState.Neutral, String.Format("MisaLio sees you in this region: {0}", myLocation.name));

				report.NewTest();
				report.Progress(TestState.Running, "Retrieving list of VPN servers");
				this.serverIds = xmlrpc.GetVpnServerIndexes();
				log.Info("List of servers : " + toCommaSeparatedIdsList(serverIds));
				report.Progress(TestState.Neutral, String.Format("Received list of {0} VPN server(s)", serverIds.Count()));

				IEnumerable<Location> locations = xmlrpc.GetLocations(true);
				// First throws if no location has the reported name, which lands in the catch with
				// serverIds already replaced by the fetched list.
				this.myLocation = locations.Where(l => l.name == myLocation.name).First();

				// The region list is the default server followed by any others.
				this.serverIdsInRegion.Add(this.myLocation.defaultVPNServer.id);
				if (this.myLocation.otherServers != null)
					this.serverIdsInRegion.AddRange(this.myLocation.otherServers.Select(x => x.id));
				log.Info("List of servers in region: " + toCommaSeparatedIdsList(this.serverIdsInRegion));

				GetServerIdsInAccount();

				// Reached only when every step above has completed; the account query handles its
				// own XML-RPC faults.
				this.infoFromASIsValid = true;
			}
			catch (Exception ex)
			{	// log error
				// Only the outdated-version exception escapes; any other failure keeps whatever
				// lists were set so far, and the test continues.
				if (Results.ThisVersionIsOutdated)
				{
					throw;	// if we're outdated then rethrow exception.
				}
				report.Progress(TestState.Fail, "Failed to retrieve info from MisaLio AS.");
				log.Trace("Exception: " + ex);
				log.Trace("Continuing with built-in servers list");
				report.NewTest();
			}
		}

		void CheckConnectionCheckerVersion()
		{
			// Reset first, so a previous outdated flag never survives a new check.
			Results.ThisVersionIsOutdated = false;

			report.NewTest();
			report.Progress(TestState.Running, "Checking ConnectionChecker version...");

			MisaLioXmlRpc.Version ver;
			try
			{
				ver = xmlrpc.GetLatestVersion();
			}
			catch
			{
				// Any failure while fetching the version blanks all three fields, which leads to
				// the warning branch below instead of an exception.
				ver.latestVersion = ver.latestMandatoryVersion = ver.latestVersionUrl = "";
			}
			Results.LatestVersionUrl = ver.latestVersionUrl;

			var ThisVersion = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;

			if (String.IsNullOrEmpty(ver.latestVersion))
			{
				report.Progress(TestState.Warning, "Failed to check if an update is available.");
			}
			else if (Helpers.StringCompareNatural(ThisVersion.ToString(), ver.latestVersion) >= 0)
			{
				report.Progress(TestState.Neutral, "Connection Checker is up-to-date.");
			}
			else if (Helpers.StringCompareNatural(ThisVersion.ToString(), ver.latestMandatoryVersion) >= 0)
			{
				Results.RecommendedVersion = ver.latestVersion;
				report.Progress(TestState.Neutral, "A recommended update of Connection Checker is available.");
			}
			else
			{
				Results.ThisVersionIsOutdated = true;
				// GetInfoFromMisaLio rethrows this because ThisVersionIsOutdated is now true,
				// which ends DoTest.
				throw new Exception("This version of Connection Checker is outdated. Please download the latest version.");
			}
		}

		string toCommaSeparatedIdsList(IEnumerable<int> enumerable)
		{
			// Sorts numerically before joining, so the log reads in ascending order, such as "16,
			// 24, 25", whatever the input order.
			return string.Join(", ", enumerable.OrderBy(x => x).Select(x => x.ToString()).ToArray());
		}

		void TestAllServers()
		{
			GetInfoFromMisaLio();
			report.CheckCancelPending();

			int idx = report.NewTest();
			report.Progress(TestState.Running, String.Format("Testing connection to {0} VPN servers.{1}Please wait up to 1 min...", serverIds.Count(), Environment.NewLine));

			OpenVpnPool vpn = new OpenVpnPool();
			// With a proxy set, every instance goes through it with AutoNTLM authentication; the
			// generated config string is only logged.
			if (context.HasProxy)
			{
				vpn.SetProxy(new OpenVpnProxy
				{
					Server = context.ProxyServer,
					Username = context.ProxyUser,
					Password = context.ProxyPassword,
					AuthMethod = OpenVpnProxyAuthMethod.AutoNTLM
				} );
				string proxyConfig = vpn.Proxy.GetConfigString();
				log.Trace("openvpn proxy config: " + proxyConfig);
			}

			// Two attempts per server, so the 28 default IDs start 56 instances before WaitForAll
			// waits for all of them.
			foreach (int id in this.serverIds)
			{
				vpn.RunInstance(id, OpenVpnProtocol.Tcp);
				vpn.RunInstance(id, OpenVpnProtocol.Udp);
			}
			vpn.WaitForAll(report.worker);

			TimeSpan elapsed = vpn.Elapsed;
			// Each instance becomes a child line under summary step idx, titled with its host name
			// and outcome.
			foreach (var result in vpn.instances)
			{
				report.Progress(new TestSummary
				{
					Index = report.NewTest(),
					ParentIndex = idx,
					State = result.Result == OpenVpnOutcome.Success ? TestState.Success : TestState.Fail,
					Title = String.Format("{0}: {1}", result.FullHostname, result.Result)
				});
			}
			report.Progress(idx, TestState.Neutral, String.Format("{0} VPN servers tested in {1:.00} sec.", serverIds.Count(), elapsed.TotalSeconds));

			// analyze results
			var connectedIds = vpn.instances.Where(x => x.Result == OpenVpnOutcome.Success).Select(x => x.ServerId).Distinct();
			log.Info("Servers connected with success: " + toCommaSeparatedIdsList(connectedIds));

			// Except is a set difference, so each failed ID appears once.
			var failedIds = serverIds.Except(connectedIds);
			if (failedIds.Count() != 0)
				log.Info("Failed to connect following servers: " + toCommaSeparatedIdsList(failedIds));

			var udpConnectedIds = vpn.instances.Where(x => x.Protocol == OpenVpnProtocol.Udp && x.Result == OpenVpnOutcome.Success).Select(x => x.ServerId).Distinct();
			log.Info("Servers connected with success using UDP: " + toCommaSeparatedIdsList(udpConnectedIds));

			var udpFailedIds = serverIds.Except(udpConnectedIds);
			if (udpFailedIds.Count() != 0)
				log.Info("Failed to connect following servers using UDP: " + toCommaSeparatedIdsList(udpFailedIds));

			var tcpConnectedIds = vpn.instances.Where(x => x.Protocol == OpenVpnProtocol.Tcp && x.Result == OpenVpnOutcome.Success).Select(x => x.ServerId).Distinct();
			log.Info("Servers connected with success using TCP: " + toCommaSeparatedIdsList(tcpConnectedIds));

			var tcpFailedIds = serverIds.Except(tcpConnectedIds);
			if (tcpFailedIds.Count() != 0)
				log.Info("Failed to connect following servers using TCP: " + toCommaSeparatedIdsList(tcpFailedIds));

			// create and set VpnResults object
			VpnResults results = new VpnResults {
				ServersCount = serverIds.Count(),
				ConnectedServers = connectedIds.Count(),
				UdpConnections = udpConnectedIds.Count(),
				TcpConnections = tcpConnectedIds.Count(),
				ServersInRegion = serverIdsInRegion.Count,
				ConnectedServersInRegion = serverIdsInRegion.Intersect(connectedIds).Count(),
				ServersInAccount = serversInAccount.Count(),
			};
			results.ConnectedServersInAccount = this.serversInAccount.Select(x => x.id).Intersect(connectedIds).Count();
			// With no account servers, the default ID is 0 and CanConnectDefaultServer is null,
			// meaning unknown rather than failed.
			results.AccountDefaultServerId = this.serversInAccount.Count() == 0 ? 0 : this.serversInAccount.First().id;
			results.CanConnectDefaultServer = this.serversInAccount.Count() == 0 ? (bool?)null : connectedIds.Contains(this.serversInAccount.First().id);
			results.InfoFromASIsValid = this.infoFromASIsValid;

			Results.Vpn = results;

			report.NewTest();
			report.Progress(TestState.Neutral, String.Format("{0}/{1} UDP connections succeeded.", results.UdpConnections, results.ServersCount));
			report.NewTest();
			report.Progress(TestState.Neutral, String.Format("{0}/{1} TCP connections succeeded.", results.TcpConnections, results.ServersCount));
			report.NewTest();
			// Success needs more than a quarter of the servers connected: 8 of 28 gives 0.286 and
			// passes, while 7 of 28 gives exactly 0.25 and does not.
			if ((double)results.ConnectedServers / results.ServersCount > 0.25)
			{
				report.Progress(TestState.Success, "Connection to the MisaLio VPN Servers successful.");
			}
			else
			{
				// Below the threshold, the message depends first on whether any connected server
				// is in the user's region, then on whether any server connected at all.
				if (results.ConnectedServersInRegion > 0)
				{
					report.Progress(TestState.Fail, String.Format("Successfully connected to only {0}/{1} VPN servers ({2}/{3} in your region).", 
						results.ConnectedServers, results.ServersCount, results.ConnectedServersInRegion, results.ServersInRegion));
					report.Progress(TestState.Neutral, "This is not enough to guarantee the MisaLio service");
					// The hint about entering credentials appears only when no account name was
					// given.
					if (!context.HasMisaLioLogin)
						report.Progress(TestState.Neutral, "Run the MisaLio connection checker again by entering your account credentials to test the connectivity to your server specifically.");
				}
				else if (results.ConnectedServers>0)
				{
					report.Progress(TestState.Warning, String.Format("Successfully connected to only {0}/{1} VPN servers, but none in your region.", 
						results.ConnectedServers, results.ServersCount));
					report.Progress(TestState.Neutral, "This is not enough to guarantee the MisaLio service");
					if (!context.HasMisaLioLogin)
						report.Progress(TestState.Neutral, "Run the MisaLio connection checker again by entering your account credentials to test the connectivity to your server specifically.");
				}
				else
				{
					report.Progress(TestState.Fail, "Could not connect to any VPN server.");
				}
			}
		}
	}
}
