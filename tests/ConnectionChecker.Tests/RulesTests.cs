/*
 * Unit checks for the helpers the runs rely on, each exercised with small worked inputs and no
 * full run. The assembly attribute below turns off parallel test execution for the whole test
 * assembly. That matters because tests share process-wide state: the static Results,
 * ServicePointManager.SecurityProtocol and the OpenVPN working directory. Only the last test
 * starts an OpenVPN attempt, on its own thread.
 */
using System;
using System.Net;
using System.Threading;
using IPHelpers;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ConnectionChecker.Tests
{
	public class RulesTests
	{
		[Theory]
		[InlineData("192.168.1.10", "255.255.255.0", "192.168.1.0", "255.255.255.0", true)]
		[InlineData("192.168.1.10", "255.255.255.0", "192.168.2.0", "255.255.255.0", false)]
		[InlineData("10.1.2.3", "255.255.255.0", "10.0.0.0", "255.0.0.0", true)]
		[InlineData("10.0.0.0", "255.0.0.0", "11.0.0.1", "255.255.255.255", false)]
		public void IPSubnetConflictComparesOnTheShorterMask(string ipA, string maskA, string ipB, string maskB, bool conflict)
		{
			Assert.Equal(conflict, IPSubnet.Conflict(new IPSubnet(ipA, maskA), new IPSubnet(ipB, maskB)));
			Assert.Equal(conflict, IPSubnet.Conflict(new IPSubnet(ipB, maskB), new IPSubnet(ipA, maskA)));
		}

		[Theory]
		[InlineData("proxy:3128", null, OpenVpnProxyAuthMethod.AutoNTLM, "http-proxy proxy 3128")]
		[InlineData("proxy", "bob", OpenVpnProxyAuthMethod.AutoNTLM, "http-proxy proxy 80 proxy.txt basic")]
		[InlineData("proxy:8080", @"CORP\bob", OpenVpnProxyAuthMethod.AutoNTLM, "http-proxy proxy 8080 proxy.txt ntlm")]
		[InlineData("proxy:8080", "bob", OpenVpnProxyAuthMethod.Digest, "http-proxy proxy 8080 proxy.txt digest")]
		[InlineData("", "bob", OpenVpnProxyAuthMethod.NotSpecified, "")]
		public void OpenVpnProxyConfigLine(string server, string user, OpenVpnProxyAuthMethod method, string expected)
		{
			var proxy = new OpenVpnProxy { Server = server, Username = user, AuthMethod = method, AuthFileTitle = "proxy.txt" };
			Assert.Equal(expected, proxy.GetConfigString());
		}

		[Fact]
		public void OpenVpnProxyRejectsBadPortAndUnresolvedMethod()
		{
			// A non-numeric port throws FormatException, as a failed integer parse does.
			Assert.Throws<FormatException>(() => new OpenVpnProxy { Server = "proxy:http", AuthMethod = OpenVpnProxyAuthMethod.AutoNTLM }.GetConfigString());
			// NotSpecified throws only once a server is set; the empty-server case above returns
			// before reaching it.
			Assert.Throws<NotImplementedException>(() => new OpenVpnProxy { Server = "proxy:3128", AuthMethod = OpenVpnProxyAuthMethod.NotSpecified }.GetConfigString());
		}

		[Fact]
		public void VpnResultsThresholds()
		{
			// 7 of 28 servers is exactly 25 percent, which is not enough to count as globally
			// connected, while 8 of 28 is. In the region, 2 of 3 fails and 3 of 3 passes.
			// CanConnectUsingUdp needs at least one UDP connection.
			var quarter = new VpnResults { ServersCount = 28, ConnectedServers = 7, ServersInRegion = 3, ConnectedServersInRegion = 2 };
			Assert.False(quarter.GloballyConnected);
			Assert.False(quarter.RegionGloballyConnected);
			Assert.False(quarter.CanConnectUsingUdp);
			Assert.Equal(25, quarter.PercentageServersConnected);

			var above = new VpnResults { ServersCount = 28, ConnectedServers = 8, ServersInRegion = 3, ConnectedServersInRegion = 3, UdpConnections = 1 };
			Assert.True(above.GloballyConnected);
			Assert.True(above.RegionGloballyConnected);
			Assert.True(above.CanConnectUsingUdp);

			// With zero servers, the percentage is 0 and no flag is set, so a run with no server
			// list does not divide by zero.
			var none = new VpnResults();
			Assert.False(none.GloballyConnected);
			Assert.False(none.RegionGloballyConnected);
			Assert.Equal(0, none.PercentageServersConnected);
		}

		[Fact]
		public void Tls12ForceRestoresThePreviousProtocols()
		{
			// The protocol setting is global to the process, so it is saved here and put back in
			// finally whatever the asserts do.
			var before = ServicePointManager.SecurityProtocol;
			ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls;
			try
			{
				// Force returns a disposable scope: inside it the value is exactly Tls12, and
				// disposing restores the Tls set just before.
				using (Tls12.Force())
					Assert.Equal(SecurityProtocolType.Tls12, ServicePointManager.SecurityProtocol);
				Assert.Equal(SecurityProtocolType.Tls, ServicePointManager.SecurityProtocol);
			}
			finally
			{
				ServicePointManager.SecurityProtocol = before;
			}
		}

		[Fact]
		public void PingerReachesThisMachineAndNotAnUnknownName()
		{
			var ping = new Pinger();
			ping.Ping("127.0.0.1");
			Assert.True(ping.Success);
			// Names under .invalid never resolve, so the ping must report failure through Success
			// instead of throwing.
			ping.Ping("no-such-host.invalid");
			Assert.False(ping.Success);
		}

		[Fact]
		public void CreateProxySplitsDomainFromUser()
		{
			var context = new WizardContext { ProxyServer = "proxy:3128", ProxyUser = @"CORP\bob", ProxyPassword = "pw" };
			var credentials = (NetworkCredential)WebHelpers.CreateProxy(context).Credentials;
			Assert.Equal("CORP", credentials.Domain);
			Assert.Equal("bob", credentials.UserName);
			Assert.Equal(new Uri("http://proxy:3128"), WebHelpers.CreateProxy(context).Address);

			context.ProxyUser = "bob";
			credentials = (NetworkCredential)WebHelpers.CreateProxy(context).Credentials;
			Assert.Equal("", credentials.Domain);
			Assert.Equal("bob", credentials.UserName);

			Assert.Null(WebHelpers.CreateProxy(new WizardContext()));
		}

		[Fact]
		public void StringCompareNaturalOrdersNumbersByValue()
		{
			Assert.True(Helpers.StringCompareNatural("1.4.0.0", "1.10.0.0") < 0);
			Assert.True(Helpers.StringCompareNatural("file10", "file9") > 0);
			Assert.Equal(0, Helpers.StringCompareNatural("1.4.0.0", "1.4.0.0"));
		}

		[Fact]
		public void OpenVpnInstanceReportsAnUnresolvableName()
		{
			// Main runs on its own thread, and Wait bounds the attempt at 20 seconds. A name that
			// does not resolve should end with NameResolution.
			var instance = new OpenVpnInstance { Server = "device.vpn999.vpnservice.example", Protocol = OpenVpnProtocol.Udp };
			instance.ExecutingThread = new Thread(instance.Main);
			instance.ExecutingThread.Start();
			instance.Wait(TimeSpan.FromSeconds(20));
			Assert.Equal(OpenVpnOutcome.NameResolution, instance.Result);
		}
	}
}
