/*
 * Runs the connectivity and VPN server tests through a local proxy and a local link, then shows a
 * PageResult inside a visible Form and checks the lines, labels and link it displays. The
 * constructor resets the static Results before each test because the runs write their findings
 * there. Each test runs first and then calls ShowResults, which hands the context a TestRunner
 * before InitPage. Dispose closes the form after each test.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Windows.Forms;
using Xunit;

namespace ConnectionChecker.Tests
{
	/// <summary>
	/// The proxy run and the results page, from real runs against the stand-ins.
	/// </summary>
	public class ResultPageTests : IDisposable
	{
		/// <summary>
		/// The form is shown in the constructor because a WinForms control reports Visible as true
		/// only when its parents are visible too. Without Show, every Visible assertion on the page
		/// would read false.
		/// </summary>
		private readonly Form form = new Form();
		private readonly PageResult page = new PageResult { Dock = DockStyle.Fill };

		/// <summary>
		/// xUnit builds a new instance per test, so every test gets fresh Results and a fresh page.
		/// The results are reset before the page is added to the form.
		/// </summary>
		public ResultPageTests()
		{
			Support.ResetResults();
			form.Controls.Add(page);
			form.Show();
		}

		public void Dispose()
		{
			form.Dispose();
		}

		/// <summary>
		/// Searches the page's whole control tree by name. Single throws if the name is missing or
		/// occurs twice, so a renamed control fails the test outright.
		/// </summary>
		private T Find<T>(string name) where T : Control
		{
			return (T)page.Controls.Find(name, true).Single();
		}

		/// <summary>
		/// Gives the context a TestRunner over the given link and lets InitPage build the page. It
		/// returns the text of each top-level tree node in display order; child nodes are not
		/// included.
		/// </summary>
		private string[] ShowResults(WizardContext context, LocalConnection link)
		{
			context.Test = new TestRunner { localConnection = link, context = context };
			page.InitPage(null, context);
			return Find<TreeView>("treeMisaLio").Nodes.Cast<TreeNode>().Select(n => n.Text).ToArray();
		}

		/// <summary>
		/// The context as PageInput fills it.
		/// </summary>
		private static WizardContext ProxyContext(string password)
		{
			// The login fields are left empty, so only the proxy matters here. The password
			// decides whether the proxy accepts requests: "proxypass" passes and "wrong" is
			// refused in the tests below.
			return new WizardContext { ProxyServer = "127.0.0.1:3128", ProxyUser = "proxyuser", ProxyPassword = password, T2MAccount = "", T2MUser = "", T2MPassword = "" };
		}

		[Fact]
		public void AllGreenRunHidesTheConclusion()
		{
			// A valid login over the default link should give four success lines, set AllGreen and
			// keep the conclusion label hidden.
			var context = VpnServersTests.Login("secret");
			VpnServersTests.Run(context, Support.LocalLink());
			var lines = ShowResults(context, Support.LocalLink());
			Assert.True(Results.AllGreen);
			Assert.Equal(new[] {
				"Connection to Internet OK. Your public IP = 127.0.0.1",
				"Connection to the MisaLio Access Server successful.",
				"Connection to the MisaLio VPN Servers successful.",
				"The default VPN server (vpn16) of your account can be connected." }, lines);
			Assert.False(Find<Label>("lblConclusion").Visible);
			// "lo" is the name of the first interface, which Support.LocalLink puts in InternetNic
			// on a Linux host.
			Assert.Equal("Active Network Interface: lo", Find<Label>("lblActiveNic").Text);
			Assert.Contains("IP Address: 10.1.1.10/255.255.255.0 (DHCP)", Find<Label>("lblLocalConnectionInfo").Text);
			Assert.True(Find<LinkLabel>("linkLatestVersion").Visible);
			Assert.Equal("Recommended update: Connection checker 1.5.0.0", Find<LinkLabel>("linkLatestVersion").Text);
		}

		[Fact]
		public void ConflictWithTheDefaultServerIsAWarning()
		{
			var context = VpnServersTests.Login("secret");
			VpnServersTests.Run(context, Support.LocalLink("192.168.50.10"));
			var lines = ShowResults(context, Support.LocalLink("192.168.50.10"));
			Assert.True(Results.Vpn.AccountDefaultServerIPConflict);
			Assert.False(Results.AllGreen);
			Assert.Contains("The default VPN server (vpn16) of your account cannot be connected", lines);
			Assert.True(Find<Label>("lblConclusion").Visible);
		}

		[Fact]
		public void ProxyRunGoesThroughTheProxy()
		{
			// Through the proxy, the ping fails but the port 80 web checks pass. Only TCP attempts
			// connect, 3 of them, and the UDP attempt to vpn16 ends in StartupError.
			var context = ProxyContext("proxypass");
			VpnServersTests.Run(context, Support.LocalLink());
			Assert.False(Results.CanPingWellKnownSite);
			Assert.True(Results.CanReachWellKnownSite80);
			Assert.True(Results.DeviceCanConnectAS && Results.LegacyDeviceCanConnectAS && Results.CanConnectASClient);
			Assert.Equal(IPAddress.Loopback, Results.PublicIP);
			Assert.Equal(3, Results.Vpn.TcpConnections);
			Assert.Equal(0, Results.Vpn.UdpConnections);
			Assert.Contains("device.vpn16.vpnservice.example (UDP): StartupError", Support.LogText());
			// proxy.txt is the auth file the TCP attempts pass to OpenVPN, and it must not outlive
			// the run.
			Assert.False(File.Exists(Path.Combine(OpenVpnInstance.WorkingDirectory, "proxy.txt")));
			Assert.Contains("UDP connection not allowed.", ShowResults(context, Support.LocalLink()));
		}

		[Fact]
		public void WrongProxyPasswordFailsTheWebChecksAndThePageSaysSo()
		{
			// A refused proxy password makes the web checks fail with ProtocolError and leaves
			// PublicIP null. The page then reports no connectivity and names the proxy server.
			var context = ProxyContext("wrong");
			InternetConnectivityTests.Run(context, Support.LocalLink());
			Assert.False(Results.CanReachWellKnownSite80);
			Assert.Equal(WebExceptionStatus.ProtocolError, Results.CanConnectASDevice);
			Assert.Null(Results.PublicIP);
			var lines = ShowResults(context, Support.LocalLink());
			Assert.Contains("No Internet connectivity.", lines);
			Assert.Contains("You specified a Proxy server: 127.0.0.1:3128. Please", lines);
			Assert.True(Find<Label>("lblConclusion").Visible);
		}
	}
}
