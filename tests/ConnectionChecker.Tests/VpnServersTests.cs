/*
 * Runs the internet connectivity test and then the VPN servers test with one ReportProgress, then
 * checks the counts left in Results and the lines written to the log. After every run it asserts
 * that no openvpn process launched with OpenVpnInstance.WorkingDirectory remains and no .ovpn file
 * is left. Each attempt must therefore clean up however it ends. The constructor resets Results,
 * and the cancel test drives VpnServers from a BackgroundWorker.
 */
using System;
using System.Collections.Concurrent;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Xunit;

namespace ConnectionChecker.Tests
{
	/// <summary>
	/// MisaLio info and the VPN servers test as TestRunner joins them, against the stand-ins of
	/// stubs/standins.sh and the data of stubs/api-data.json.
	/// </summary>
	public class VpnServersTests
	{
		/// <summary>
		/// ProgressChanged may fire on a thread other than the test's, which is why the titles go
		/// into a concurrent queue.
		/// </summary>
		private readonly ConcurrentQueue<string> lines = new ConcurrentQueue<string>();

		public VpnServersTests()
		{
			Support.ResetResults();
		}

		/// <summary>
		/// The connectivity test comes before the VPN test, in the same order the cancel test uses
		/// before its own VPN run.
		/// </summary>
		public static void Run(WizardContext context, LocalConnection link)
		{
			var report = new ReportProgress();
			new InternetConnectivity { report = report, localConnection = link, context = context }.DoTest();
			new VpnServers { report = report, localConnection = link, context = context }.DoTest();
			Assert.Empty(OpenVpnClients());
			Assert.Empty(OpenVpnConfigs());
		}

		public static WizardContext Login(string password)
		{
			// The account accepts the password "secret" and rejects "wrong", as the two login
			// tests below rely on.
			return new WizardContext { T2MAccount = "acme", T2MUser = "joe", T2MPassword = password };
		}

		/// <summary>
		/// Reads /proc/&lt;pid&gt;/cmdline, so this works only on Linux. It keeps openvpn processes
		/// whose command line contains the working directory, so unrelated openvpn processes on the
		/// host do not fail the check.
		/// </summary>
		private static string[] OpenVpnClients()
		{
			return Process.GetProcessesByName("openvpn")
				.Select(p => File.ReadAllText("/proc/" + p.Id + "/cmdline"))
				.Where(cmdline => cmdline.Contains(OpenVpnInstance.WorkingDirectory)).ToArray();
		}

		/// <summary>
		/// The configuration files of the attempts, which OpenVpnInstance.Main removes however
		/// the attempt ends.
		/// </summary>
		private static string[] OpenVpnConfigs()
		{
			return Directory.GetFiles(OpenVpnInstance.WorkingDirectory, "*.ovpn");
		}

		[Fact]
		public void ValidLoginTestsEveryServerOfTheList()
		{
			// Of 4 servers, 3 connect; server 31 fails name resolution. UDP and TCP each succeed 3
			// times, and the region and account lists each have 2 servers, both connected.
			Run(Login("secret"), Support.LocalLink());
			Assert.Equal("1.5.0.0", Results.RecommendedVersion);
			Assert.False(Results.ThisVersionIsOutdated);
			Assert.True(Results.ValidMisaLioLogin);
			var vpn = Results.Vpn;
			Assert.True(vpn.InfoFromASIsValid);
			Assert.Equal(new[] { 4, 3, 3, 3 }, new[] { vpn.ServersCount, vpn.ConnectedServers, vpn.UdpConnections, vpn.TcpConnections });
			Assert.Equal(new[] { 2, 2, 2, 2 }, new[] { vpn.ServersInRegion, vpn.ConnectedServersInRegion, vpn.ServersInAccount, vpn.ConnectedServersInAccount });
			Assert.Equal(16, vpn.AccountDefaultServerId);
			Assert.True(vpn.CanConnectDefaultServer);
			Assert.False(vpn.AccountDefaultServerIPConflict);
			var log = Support.LogText();
			Assert.Contains("List of servers : 16, 24, 25, 31", log);
			Assert.Contains("List of servers in region: 16, 24", log);
			Assert.Contains("List of servers in account: 16, 25", log);
			Assert.Contains("Failed to connect following servers: 31", log);
			Assert.Contains("device.vpn31.vpnservice.example (TCP): NameResolution", log);
			Assert.Contains("device.vpn25.vpnservice.example (UDP): Success", log);
		}

		[Fact]
		public void BadPasswordIsAnInvalidLoginAndTheTestGoesOn()
		{
			// A rejected login leaves the account list empty, but the full server list is still
			// tested and 3 servers connect.
			Run(Login("wrong"), Support.LocalLink());
			Assert.False(Results.ValidMisaLioLogin);
			Assert.Equal(0, Results.Vpn.ServersInAccount);
			Assert.Equal(3, Results.Vpn.ConnectedServers);
			Assert.Contains("Fail - Invalid MisaLio Login.", Support.LogText());
		}

		[Fact]
		public void CancelEndsTheRunningAttemptsAndRemovesTheProxyFile()
		{
			// Connectivity runs first without a proxy. The proxy settings are added only
			// afterwards, for the VPN attempts.
			var context = new WizardContext();
			InternetConnectivityTests.Run(context, Support.LocalLink());
			// The proxy refuses this password: the TCP attempts retry until they are ended.
			context.ProxyServer = "127.0.0.1:3128";
			context.ProxyUser = "proxyuser";
			context.ProxyPassword = "wrong";
			var worker = new BackgroundWorker { WorkerReportsProgress = true, WorkerSupportsCancellation = true };
			worker.ProgressChanged += (sender, e) => lines.Enqueue(((TestSummary)e.UserState).Title);
			var done = new ManualResetEvent(false);
			worker.DoWork += (sender, e) => new VpnServers { report = new ReportProgress { worker = worker }, localConnection = Support.LocalLink(), context = context }.DoTest();
			worker.RunWorkerCompleted += (sender, e) => done.Set();
			var proxyFile = Path.Combine(OpenVpnInstance.WorkingDirectory, "proxy.txt");
			worker.RunWorkerAsync();
			var watch = Stopwatch.StartNew();
			// The appearance of proxy.txt shows that a TCP attempt has started; the wait gives up
			// after 20 seconds.
			while (!File.Exists(proxyFile) && watch.Elapsed < TimeSpan.FromSeconds(20))
				Thread.Sleep(50);
			// Cancelling only after the attempts have run for a while means the test covers ending
			// attempts that are already in progress.
			Thread.Sleep(3000);
			worker.CancelAsync();
			// RunWorkerCompleted sets done, and 20 seconds bounds how long ending the attempts may
			// take.
			Assert.True(done.WaitOne(TimeSpan.FromSeconds(20)));
			Assert.Contains("device.vpn16.vpnservice.example (TCP): UserCancelled", lines);
			Assert.Contains("device.vpn16.vpnservice.example (UDP): StartupError", lines);
			// Cancelling must leave no server counted as connected and must remove the proxy file,
			// the processes and the configs.
			Assert.Equal(0, Results.Vpn.ConnectedServers);
			Assert.False(File.Exists(proxyFile));
			Assert.Empty(OpenVpnClients());
			Assert.Empty(OpenVpnConfigs());
		}
	}
}
