/*
 * Shows the final results page of the wizard: it reads the finished test outcome from context.Test
 * and Results and turns it into icons, labels and a tree of status lines. InitPage drives
 * everything by storing the context, hiding the dynamic sections, then filling the
 * local-connection section, the version notice and the remote-connectivity tree in that order.
 * Each tree line goes through AddMisaLioResultLine, which also writes it to the NLog logger, so
 * the log file linked on the page holds the same text as the screen. The link handlers open the
 * log location, the support page or the recommended download.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Windows.Forms;
using NLog;

namespace ConnectionChecker {
	public partial class PageResult : UserControl, IWizardPage {
		/// <summary>
		/// Set by InitPage; every Display method reads it, so they must not run before InitPage.
		/// </summary>
		private WizardContext context;
		/// <summary>
		/// Holds the designer's "{0}" template for linkLatestVersion, captured once before any
		/// formatting, so String.Format always starts from the placeholder.
		/// </summary>
		private string latestVersionText;
		/// <summary>
		/// Filled by DisplayConnectionCheckerVersionInfo and read only by
		/// linkLatestVersion_LinkClicked; the link is shown only after this is set.
		/// </summary>
		private string latestVersionDownloadPage;

		private static Logger log = LogManager.GetCurrentClassLogger();

		/// <summary>
		/// Looks up the NLog target named "lastLog", which the configuration must provide as a
		/// FileTarget, renders its file-name layout with an empty event, and turns forward slashes
		/// into backslashes for Windows Explorer.
		/// </summary>
		private static string NLogFilename {
			get {
				return ((NLog.Targets.FileTarget)LogManager.Configuration.FindTargetByName("lastLog"))
					.FileName.Render(new NLog.LogEventInfo()).Replace("/", "\\");
			}
		}

		public PageResult() {
			InitializeComponent();
			linkLogFile.Text = NLogFilename;
			// Must follow InitializeComponent so the designer text, not an empty string, is saved
			// as the template.
			latestVersionText = linkLatestVersion.Text;
		}

		public int GetNextPage() {
			return 0;
		}

		public int GetPreviousPage() {
			return 0;
		}

		public string GetNextButtonText() {
			return "Finish";
		}

		public void Validate(WizardContext context) {
		}

		public void Cancel(WizardContext context) {
		}

		/// <summary>
		/// Fills the top section from context.Test.localConnection; it may call SetConclusion,
		/// which DisplayMisaLioConnectivity can later replace or hide.
		/// </summary>
		private void DisplayLocalConnection() {
			var localConnection = context.Test.localConnection;
			pictureLocalConnection.Image = localConnection.IsOK ? global::ConnectionChecker.Properties.Resources.green32 : global::ConnectionChecker.Properties.Resources.Failed;
			// With no internet interface there is nothing more to report, so the detail label
			// keeps its designer text and only the conclusion is set.
			if (localConnection.InternetNic == null) {
				pictureLocalConnectionType.Image = global::ConnectionChecker.Properties.Resources.ethernet16;
				lblActiveNic.Text = "No active network connection found.";
				SetConclusion(
					"Please check your cable or WiFi connection to the network.");
			}
			else {
				// NIC types other than WiFi and Ethernet show no type icon at all.
				switch (localConnection.NicType) {
					case TestState.WiFi:
						pictureLocalConnectionType.Image = global::ConnectionChecker.Properties.Resources.wifi16;
						break;
					case TestState.Ethernet:
						pictureLocalConnectionType.Image = global::ConnectionChecker.Properties.Resources.ethernet16;
						break;
					default:
						pictureLocalConnectionType.Image = null;
						break;
				}

			        // The label's own designer text is the format string, so "{0}" becomes the
			        // interface name, for example "Active Network Interface: Wi-Fi".
			        lblActiveNic.Text = string.Format(lblActiveNic.Text, localConnection.InternetNic.Name);
				var msg = new System.Text.StringBuilder();

				if (!string.IsNullOrEmpty(localConnection.SSID)) {
					msg.AppendLine("WiFi Network (SSID): " + localConnection.SSID);
				}

				// When no DHCP answer was found the address, gateway and DNS lines are skipped,
				// since there is no address to show.
				if (localConnection.DhcpServerNotFound()) {
					msg.AppendLine("Although your computer is reportedly connected to the WiFi network,\n"
								   + "it did not receive an IP address.\n\n");
					SetConclusion("Please check your configuration and/or WiFiRouter.");
				}
				else {
					msg.AppendLine(string.Format("IP Address: {0}/{1} ({2})",
						localConnection.IPAddress,
						localConnection.SubnetMask,
						localConnection.IsStatic ? "static" : "DHCP"));
					msg.AppendLine(string.Format("Gateway: {0}", localConnection.Gateway));
					// Only IPv4 DNS entries count as a DNS server here; an IPv6-only setup gets
					// the "No DNS server" line plus a note.
					if (localConnection.HasDnsIPv4) {
						msg.AppendLine("DNS Server(s): " + String.Join(",", localConnection.DnsAddresses.Select(addr => addr.ToString()).ToArray()));
					}
					else {
						msg.AppendLine("No DNS server found in your configuration.");
						if (localConnection.HasDnsIPv6)
							msg.AppendLine("Note: Your config contains a DNS IPv6, which is not supported by Ewons.");
					}
				}

				// Checked in both branches above, so this line can appear even when no IP address
				// was received.
				if (!localConnection.CanPingGateway)
					msg.AppendLine("Your computer cannot ping its gateway.");

				lblLocalConnectionInfo.Text = msg.ToString();
			}
		}

		/// <summary>
		/// Clears the tree first so only this run's lines show, then picks one of three stories:
		/// internet reached (public IP known), only basic resources reached, or nothing reached.
		/// </summary>
		private void DisplayMisaLioConnectivity() {
			treeMisaLio.Nodes.Clear();
			if (context.Test.localConnection.IsOK) {
				pictureMisaLioConnectivity.Visible = true;
				lblMisaLioConnectivity.Visible = true;
				treeMisaLio.Visible = true;
				pictureMisaLioConnectivity.Image = Results.AllGreen
					? global::ConnectionChecker.Properties.Resources.green32
					: global::ConnectionChecker.Properties.Resources.Failed;
				// A known public IP is the proof of working internet; only then are the
				// access-server and VPN checks reported, in that order.
				if (Results.PublicIP != null) {
					AddMisaLioResultLine(TestState.Success, String.Format("Connection to Internet OK. Your public IP = {0}", Results.PublicIP));

					DisplayASConnectivity();
					DisplayVpnConnectivity();

					if (Results.AllGreen) {
						HideConclusion();
					}
					else
						SetConclusion("We detected some MisaLio connectivity issues.",
							"Please ask your IT department to allow access to *.misalio.com (TCP 443).");
				}
				else {
					// Without a public IP, CanConnectInternet separates very limited access from
					// none; both end in the same conclusion.
					if (Results.CanConnectInternet) {
						AddMisaLioResultLines(
							"Very restricted Internet connectivity.",
							"We could reach only very basic Internet resources.",
							"We were not even able to determine your public IP address.");
					}
					else {
						AddMisaLioResultLines(
							"No Internet connectivity.",
							"Even though your computer has local connectivity, we",
							"could not reach any public Internet resource.");
						// The proxy hint is added only in the no-connectivity case, where a wrong
						// proxy setting could explain it.
						if (context.HasProxy) {
							AddMisaLioResultLines(
								String.Format("You specified a Proxy server: {0}. Please", context.ProxyServer),
								"check its address, port and login.");
						}
					}
					SetConclusion(
						"Please ensure you have correct Internet connectivity.",
						"Please ask your IT department to allow access to *.misalio.com (TCP 443).");
				}
			}
			else {
				// Without a working local link, the whole MisaLio section is hidden.
				pictureMisaLioConnectivity.Visible = false;
				lblMisaLioConnectivity.Visible = false;
				treeMisaLio.Visible = false;
				return;
			}
		}

		/// <summary>
		/// Reports VPN coverage through one if/else chain checked from best to worst, so only the
		/// first matching case writes a line. Example: 60% connected, not globally or regionally
		/// connected, 2 of 5 regional servers reached, gives the warning "Could connect to only 60%
		/// VPN servers (including 2/5 in your region)."
		/// </summary>
		private void DisplayVpnConnectivity() {
			VpnResults vpn = Results.Vpn;
			// Set only on the branches that report good coverage; later it gates the "Despite good
			// coverage" default-server failure.
			bool issueFound = false;
			if (vpn.PercentageServersConnected == 100) {
				issueFound = true;
				AddMisaLioResultLine(TestState.Success, "Successful connection to all VPN servers.");
			} else if (vpn.GloballyConnected) {
				// Global success without valid AS info can't be judged against the region, so only
				// the percentage and a warning are shown.
				if (!vpn.InfoFromASIsValid) {
					AddMisaLioResultLine(TestState.Success, string.Format("Successful connection to {0}% VPN servers,", vpn.PercentageServersConnected));
					AddMisaLioResultLine(TestState.Warning, "We could not retrieve the necessary info from MisaLio to do more accurate tests.");
				} else if (vpn.RegionGloballyConnected) {
					issueFound = true;
					AddMisaLioResultLine(TestState.Success, "Connection to the MisaLio VPN Servers successful.");
				} else {
					AddMisaLioResultLine(TestState.Fail,
						String.Format("Could connect to only {0}/{1} servers in your region,", vpn.ConnectedServersInRegion, vpn.ServersInRegion));
					AddMisaLioResultLine(String.Format("which is surprising since you have good coverage ({0}%) globally)", vpn.PercentageServersConnected));
					if (context.HasMisaLioLogin) {
						AddLineReRunWithCredentials();
					}
				}
			} else if (vpn.RegionGloballyConnected) {
				issueFound = true;
				AddMisaLioResultLine(TestState.Success, "Good local coverage.");
				AddMisaLioResultLine(String.Format("However, global coverage is weak (only {0}% servers worldwide).", vpn.PercentageServersConnected));
				if (context.HasMisaLioLogin) {
					AddLineReRunWithCredentials();
				}
			} else if (vpn.ConnectedServersInRegion > 0) {
				AddMisaLioResultLine(TestState.Warning, 
					String.Format("Could connect to only {0}% VPN servers (including {1}/{2} in your region).", vpn.PercentageServersConnected, vpn.ConnectedServersInRegion, vpn.ServersInRegion));
				AddMisaLioResultLine("This is not enough to guarantee the MisaLio service.");
				if (context.HasMisaLioLogin) {
					AddLineReRunWithCredentials();
				}
			} else if (vpn.ConnectedServers > 0) {
				AddMisaLioResultLine(TestState.Warning, 
					String.Format("Could connect to only {0}/{1} VPN servers, none in your region.", vpn.ConnectedServers, vpn.ServersCount));
				AddMisaLioResultLine("This is not enough to guarantee the MisaLio service.");
				if (context.HasMisaLioLogin) {
					AddLineReRunWithCredentials();
				}
			} else {
				AddMisaLioResultLine(TestState.Fail, "Could not connect to any MisaLio VPN server.");
			}

			// Independent of the chain above, so the UDP warning can follow any globally connected
			// outcome.
			if (vpn.GloballyConnected
			    && !vpn.CanConnectUsingUdp) {
				AddMisaLioResultLine(TestState.Warning, "UDP connection not allowed.");
			}

			// Account-specific checks need both a MisaLio login and the expected AS device
			// certificate.
			if (context.HasMisaLioLogin
			    && Results.ExpectedASDeviceCert) {
				if (!Results.ValidMisaLioLogin) {
					AddMisaLioResultLine(TestState.Warning, "Invalid MisaLio login.");
				} else {
					if (vpn.ConnectedServers > 0) {
						if (vpn.ServersInAccount == 0) {
							AddMisaLioResultLine(TestState.Warning, "Connectivity to AS is required to verify access to your VPN servers.");
						} else {
							// defaultServerLineAdded makes sure the neutral default-server line below is
							// added only if neither earlier default-server line was written.
							bool defaultServerLineAdded = false;
							// Example: coverage at 100% but the default server unreachable writes
							// the Fail line and sets the flag, so the neutral line at the end is
							// skipped.
							if (issueFound
							    && vpn.CanConnectDefaultServer == false) {
								defaultServerLineAdded = true;
								AddMisaLioResultLine(TestState.Fail, String.Format("Despite good coverage, the default VPN server (vpn{0}) of your account cannot be connected.", vpn.AccountDefaultServerId));
							}
							if (Results.Vpn.AccountDefaultServerIPConflict) {
								defaultServerLineAdded = true;
								AddMisaLioResultLine(TestState.Warning, String.Format("The default VPN server (vpn{0}) of your account cannot be connected", vpn.AccountDefaultServerId));
								AddMisaLioResultLines("because of a conflict with your local IP address.",
								                     "MisaLio will automatically redirect your Telvaza to another VPN server.");
							}
							// The neutral default-server line is added only below 100% coverage
							// and only if neither line above was written; its text depends on
							// whether CanConnectDefaultServer equals true.
							if ((vpn.PercentageServersConnected < 100) && !defaultServerLineAdded) {
								defaultServerLineAdded = true;
								AddMisaLioResultLine(((vpn.CanConnectDefaultServer == true) ? string.Format("The default VPN server (vpn{0}) of your account can be connected.", vpn.AccountDefaultServerId) : string.Format("The default VPN server (vpn{0}) of your account cannot be connected.", vpn.AccountDefaultServerId)));
							}
						}
					}
				}
			}

			// Added after all other VPN lines so the caveat applies to everything above it.
			if (!vpn.InfoFromASIsValid) {
				AddMisaLioResultLine(TestState.Warning, "We could not retrieve the necessary info from the MisaLio AS server.");
				AddMisaLioResultLines (
					"Therefore, the results above about VPN servers are only indicative.");
			}
		}

		private void AddLineReRunWithCredentials() {
			AddMisaLioResultLines("Run the MisaLio connection checker again by entering your account credentials",
				"    to test the connectivity to your server specifically.");
		}

// ReSharper disable once FunctionComplexityOverflow
		private void DisplayASConnectivity() {
			// Success is judged by the device connection; legacy-device, TLS 1.2 and client
			// results only add warnings under it.
			if (Results.DeviceCanConnectAS) {
				AddMisaLioResultLine(TestState.Success, "Connection to the MisaLio Access Server successful.");
				if (!Results.LegacyDeviceCanConnectAS) {
					AddMisaLioResultLine(TestState.Warning, "However, legacy Ewons (FW<12.2) cannot connect the Access Server");
				}
				// The client check is reported only where the runtime supports TLS 1.2; otherwise
				// it is flagged as not checked rather than as failed.
				if (!Tls12.IsSupported) {
					AddMisaLioResultLine(TestState.Warning, "TLS1.2 not supported by the installed .NET framework.");
					AddMisaLioResultLine("-> Could not check if eCatcher can connect the MisaLio Access Server.");
				} else {
					if (!Results.CanConnectASClient)
						AddMisaLioResultLine(TestState.Warning, "eCatcher cannot connect the MisaLio Access Server");
				}
			} else {
				AddMisaLioResultLine(TestState.Fail, "Connection to the MisaLio Access Server failed.");
				// On failure the WebExceptionStatus decides the detail: DNS failure, a timeout or
				// refused connection, or else the stored reason text.
				if (Results.CanConnectASDevice == WebExceptionStatus.NameResolutionFailure) {
					AddMisaLioResultLine("DNS Error: device.api.misalio.com could not be resolved");
				}
				else if (Results.CanConnectASDevice == WebExceptionStatus.Timeout
				         || Results.CanConnectASDevice == WebExceptionStatus.ConnectFailure) {
					AddMisaLioResultLine("Connection to the AS is mandatory to guarantee MisaLio connectivity.");
				}
				else {
					// A certificate that is not the expected one and has an issuer organization
					// recorded is reported as SSL interception by a firewall.
					if (!Results.ExpectedASDeviceCert
					    && Results.MitmIssuerOrganization != null) {
						AddMisaLioResultLines("Reason of error: " + Results.DeviceASReason,
							String.Format("Enterprise firewall SSL interception - {0}", Results.MitmIssuerOrganization),
							"Not supported by Ewons.");
					}
					else {
						AddMisaLioResultLine("Reason of error: " + Results.DeviceASReason);
					}
				}
			}
		}

		/// <summary>
		/// Joins the parts with newlines into one label and shows the support link with it, so
		/// every conclusion offers further help.
		/// </summary>
		private void SetConclusion(params string[] text) {
			lblConclusion.Text = string.Join("\n", text);
			lblConclusion.Visible = true;
			linkToSupportWebsite.Visible = true;
		}
		
		/// <summary>
		/// Hides the support link together with the conclusion, as it is only useful next to one.
		/// </summary>
		private void HideConclusion() {
			lblConclusion.Visible = false;
			linkToSupportWebsite.Visible = false;
		}

		private void AddMisaLioResultLines(params string[] text) {
			foreach (var l in text)
				AddMisaLioResultLine(l);
		}

		/// <summary>
		/// Lines without a status use TestState.Neutral, which also leaves the status prefix out of
		/// the log.
		/// </summary>
		private void AddMisaLioResultLine(string text) {
			AddMisaLioResultLine(TestState.Neutral, text);
		}

		/// <summary>
		/// The numeric TestState value is used directly as an index into treeImages, so the enum's
		/// values must match the image order set in InitializeComponent.
		/// </summary>
		private void AddMisaLioResultLine(TestState status, string text) {
			TreeNode node = new TreeNode() {
				ImageIndex = (int)status,
				SelectedImageIndex = (int)status,
				Text = text
			};
			treeMisaLio.Nodes.Add(node);
			// Selecting the new node and calling EnsureVisible keeps the newest line on screen as
			// the tree grows.
			treeMisaLio.SelectedNode = node;
			node.EnsureVisible();
			if (status == TestState.Neutral) {
				log.Info (text);
			} else {
				log.Info (status + " - " + text);
			}
		}

		/// <summary>
		/// Hides every section that the Display methods reveal only when they have something to
		/// show.
		/// </summary>
		private void InitDisplay()
		{
			pictureMisaLioConnectivity.Visible = false;
			lblMisaLioConnectivity.Visible = false;
			treeMisaLio.Visible = false;
			lblConclusion.Visible = false;
			linkLatestVersion.Visible = false;
		}

		/// <summary>
		/// Called when the wizard shows this page; the context is stored before any Display method
		/// needs it.
		/// </summary>
		public void InitPage(IWizard wizard, WizardContext context) {
			this.context = context;
			InitDisplay();

			// A cancelled test ends the application instead of showing results.
			if (Results.Cancelled) {
				Application.Exit();
			}

			// The order matters. DisplayLocalConnection may set a conclusion, and
			// DisplayMisaLioConnectivity runs last so it can replace or hide it when the local link
			// is OK. When the local link is not OK, the local conclusion stays.
			DisplayLocalConnection();
			DisplayConnectionCheckerVersionInfo();
			DisplayMisaLioConnectivity();
		}

		/// <summary>
		/// An outdated version blocks with a modal dialog pointing to the latest download and then
		/// exits; a recommended version only shows the link at the top.
		/// </summary>
		private void DisplayConnectionCheckerVersionInfo() {
			if (Results.ThisVersionIsOutdated) {
				var form = new FormOutdatedVersion();
				form.Url = Results.LatestVersionUrl;
				form.ShowDialog();
				Application.Exit();
			} else if (!String.IsNullOrEmpty(Results.RecommendedVersion)) {
				linkLatestVersion.Text = String.Format(latestVersionText, Results.RecommendedVersion);
				latestVersionDownloadPage = Results.LatestVersionUrl;
				linkLatestVersion.Visible = true;
			} else {
				linkLatestVersion.Visible = false;
			}
		}

		private void linkLogFile_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e) {
			try {
				// The "/e,/select," argument opens Explorer with the log file selected rather than
				// opening the file itself.
				Process.Start("explorer.exe", "/e,/select," + PageResult.NLogFilename);
			} catch {
				MessageBox.Show("Failed to open Windows Explorer. The file is here:\n" 
				    + PageResult.NLogFilename, 
				    "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
		}

		private void linkToSupportWebsite_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e) {
			const string url = "https://support.example/en/page/support/troubleshooting?q=misalio-connection-checker";
			try {
				// On failure the URL is shown in a message box so it can be typed in by hand.
				Process.Start(url);
			} catch {
				MessageBox.Show("Failed to open your browser. Please navigate to:\n" 
				                + url, 
				                "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
		}

		private void linkLatestVersion_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e) {
			// Reads the URL saved by DisplayConnectionCheckerVersionInfo when the link was made
			// visible.
			var url = latestVersionDownloadPage;
			try {
				Process.Start(url);
			} catch {
				MessageBox.Show("Failed to open your browser. Please navigate to:\n" 
				                + url, 
				                "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
		}
	}
}
