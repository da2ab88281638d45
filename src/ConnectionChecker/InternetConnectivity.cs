/*
 * Runs the internet part of the connection check, records outcomes in the shared Results state and
 * reports each step through report. DoTest first installs a process-wide certificate callback.
 * Unless a proxy is configured, it then pings public DNS servers and a well-known address. Next it
 * fetches a 204 test page, probes three AS endpoints and finally looks up the public IP. The AS
 * probes pass through CertificateValidation, which pins the root for two hosts and records whether
 * the chain matched. Their downloads can also fill Results.PublicIP, so the ipinfo.io and
 * icanhazip.com lookups run only when those probes left it null.
 */
using System;
using System.Configuration;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Text.RegularExpressions;
using NLog;

namespace ConnectionChecker
{
	public class InternetConnectivity
	{
		private static Logger log = LogManager.GetCurrentClassLogger();
		/// <summary>
		/// report and context must be set before DoTest; localConnection is read only on the path
		/// without a proxy.
		/// </summary>
		public ReportProgress report;
		public LocalConnection localConnection;
		public WizardContext context;

		public void DoTest()
		{
			// The handler replaces the one that an earlier run set, so repeated runs validate once.
			ServicePointManager.ServerCertificateValidationCallback =
				new RemoteCertificateValidationCallback(CertificateValidation);

			// ICMP pings do not go through an HTTP proxy, so with a proxy only the HTTP checks
			// below run.
			if (!context.HasProxy)
			{
				Pinger ping = new Pinger();

				// Ping DNS public servers
				foreach (var dnsAddress in localConnection.DnsAddresses.Where(ip => !LocalConnection.IsPrivateIPRange(ip)))
				{
					// Each public IPv4 DNS server gets its own test line; servers in private
					// ranges are dropped by IsPrivateIPRange in the loop header.
					report.NewTest();
					report.Progress(TestState.Running, String.Format("Pinging public DNS server {0}", dnsAddress));
					ping.Ping(dnsAddress.ToString());
					// The |= keeps these flags true once any check succeeds; nothing in this class
					// sets them back to false.
					Results.CanConnectInternet |= ping.Success;
					Results.CanPingWellKnownSite |= ping.Success;
					report.Progress(ping.Success ? TestState.Success : TestState.Fail,
						String.Format(ping.Success ? "Can ping public DNS server {0}" : "Cannot ping public DNS server {0}", dnsAddress));
				}
				report.CheckCancelPending();

				// Ping a wellknown server
				string googleDns = ConfigurationManager.AppSettings["WellKnownPingAddress"] ?? "8.8.8.8";
				// The well-known address is skipped when it is already a DNS server, because the
				// loop above pinged it then if it is public. IPAddress.Parse throws
				// FormatException if the setting is not an address.
				if (localConnection.DnsAddresses.Find(ip => ip.Equals(IPAddress.Parse(googleDns))) == null)
				{
					report.NewTest();
					report.Progress(TestState.Running, String.Format("Pinging wellknown public server {0}", googleDns));
					ping.Ping(googleDns);
					Results.CanConnectInternet |= ping.Success;
					Results.CanPingWellKnownSite |= ping.Success;
					report.Progress(ping.Success ? TestState.Success : TestState.Fail,
						String.Format(ping.Success ? "Can ping wellknown public server {0}" : "Cannot ping wellknown public server {0}", googleDns));
				}
				report.CheckCancelPending();
			}

			// Check we can reach a well-known page
			report.NewTest();
			report.Progress(TestState.Running, "HTTP test to wellknown public website");
			// GetGoogle204 maps every failure to Gone, so only a real 204 answer counts as
			// success.
			var success = GetGoogle204() == HttpStatusCode.NoContent;
			Results.CanConnectInternet |= success;
			Results.CanReachWellKnownSite80 |= success;
			report.Progress(success ? TestState.Success : TestState.Fail,
				success ? "Can read wellknown public website" : "Cannot read wellknown public website");
			report.CheckCancelPending();

			// Now contact the MisaLio servers
			CheckASConnectivity();

			// Runs after the AS checks because those may already have set Results.PublicIP, and
			// DeterminePublicIP then skips both of its lookups.
			DeterminePublicIP();
		}

		/// <summary>
		/// Validation of certif of MisaLio DEV is different from that of AS server : it uses its own Certification Authority (CA)
		/// With a MiTM proxy everything gets validated, that's why we do our own checks. This way we know how exactly are the cert
		/// being but with MiTM we don't know who validated the cert in the middle anyway.
		/// </summary>
		public bool CertificateValidation(object sender,
			X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
		{
			// The callback is process-wide and sees HTTPS requests made through
			// ServicePointManager; sender is cast to HttpWebRequest to read the target host.
			var url = ((HttpWebRequest)sender).Address.Host;

			// Only these two hosts get root pinning; any other host gets the platform's own
			// verdict.
			if (url == "device.api.service.example" || url == "as.pro.service.example")
			{
				bool success = false;

				if (url == "device.api.service.example") // Uses "CA 2035"
				{
					// The CA is read from base64 in resources and added only to ExtraStore, not to
					// the trusted store. AllowUnknownCertificateAuthority lets Build succeed with
					// that root, and revocation is not checked.
					byte[] bytes = Convert.FromBase64String(Properties.Resources.ca2035);
					var ca2035 = new X509Certificate2(bytes);
					var ch = new X509Chain();
					ch.ChainPolicy.ExtraStore.Add(ca2035);
					ch.ChainPolicy.RevocationMode = X509RevocationMode.NoCheck;
					ch.ChainPolicy.VerificationFlags = X509VerificationFlags.AllowUnknownCertificateAuthority;
					// Build alone is not enough: the last chain element must be byte-for-byte the
					// embedded CA, so a chain ending at any other root fails.
					success = ch.Build(new X509Certificate2(certificate))
						&& ch.ChainElements.Count > 0
						&& ch.ChainElements[ch.ChainElements.Count - 1].Certificate.RawData.SequenceEqual(ca2035.RawData); // root must be CA 2035
					// Stricter than success: the chain must also report exactly one status, and
					// that status must be NoError or UntrustedRoot; UntrustedRoot is what a root
					// supplied only through ExtraStore produces.
					Results.ExpectedASDeviceCert = success
						&& ch.ChainStatus.Length == 1
						&& (ch.ChainStatus[0].Status == X509ChainStatusFlags.NoError || ch.ChainStatus[0].Status == X509ChainStatusFlags.UntrustedRoot);
				}
				else // Uses the Verisign CA
				{
					// This branch reuses the chain the platform already built instead of building
					// one; an empty chain fails outright.
					var certLen = chain.ChainElements.Count;
					if (certLen <= 0)
					{
						success = false;
					}
					else
					{
						var knownCert = Convert.FromBase64String(Properties.Resources.verisign_ca);
						var otherCert = chain.ChainElements[certLen - 1].Certificate.GetRawCertData();
						// Every element before the last must have an empty status, and the last
						// element's raw bytes must equal the embedded CA; the root's own status is
						// not checked.
						success = CheckChainCertificateStatusExceptRoot(chain) // status of all certs except root should be no error
							&& knownCert.SequenceEqual(otherCert); // root certificate must be the approved one
					}
					Results.ExpectedASLegacyCert = success;
				}
					
				if (!success)
				{
					// The issuer's O= value is recorded, so "CN=Proxy, O=Example Org" yields
					// "Example Org", and an issuer without O= yields an empty string. The device
					// host always overwrites this value, while the legacy host fills it only when
					// it is empty. Because the device probe runs first, the device host's value
					// wins.
					if (url == "device.api.service.example" || Results.MitmIssuerOrganization == "")
						Results.MitmIssuerOrganization = Regex.Match(certificate.Issuer, @"O\s*=\s*([^,]+)").Groups[1].Value;
				}

				// A failed pin still lets the connection proceed when the platform reported no
				// policy errors; the pin outcome is only recorded in Results.
				return success || sslPolicyErrors == SslPolicyErrors.None;
			}
			else
			{
				return sslPolicyErrors == SslPolicyErrors.None;
			}
		}

		/// <summary>
		/// The last element is the root; only the elements before it are checked, and any reported
		/// status fails the chain.
		/// </summary>
		private bool CheckChainCertificateStatusExceptRoot(X509Chain chain)
		{
			for (var i = 0; i < chain.ChainElements.Count - 1; i++)
			{
				// Mono's chain leaves the status of an element null where it has nothing to report.
				var status = chain.ChainElements[i].ChainElementStatus;
				if (status != null && status.Length > 0)
					return false;
			}
			return true;
		}

		private HttpStatusCode GetGoogle204()
		{
			try
			{
				HttpWebRequest req = WebHelpers.CreateWebRequest("http://www.gstatic.com/generate_204", context);

				// Redirects are not followed, so a page that answers with a redirect returns its
				// 3xx status and fails the 204 test. Any exception is logged and turned into Gone.
				req.AllowAutoRedirect = false;
				using (HttpWebResponse response = (HttpWebResponse)req.GetResponse())
					return response.StatusCode;
			}
			catch (Exception ex)
			{
				log.Error("Error reading from Google wellknown test page: " + ex.Message);
				return HttpStatusCode.Gone;
			}
		}

		/// <summary>
		/// Reports a single test line; the two lookups are tried in turn, each only while
		/// Results.PublicIP is still null.
		/// </summary>
		private void DeterminePublicIP()
		{
			report.NewTest();
			report.Progress(TestState.Running, "Identifying your public IP address...");

			// Alternative method only if the first one didn't work - maybe less reliable as a public IP server may be offline
			if (Results.PublicIP == null)
				DeterminePublicIPUsingIpInfo();

			report.CheckCancelPending();

			if (Results.PublicIP == null)
				DeterminePublicIPUsingIcanhazip();

			if (Results.PublicIP == null)
			{
				report.Progress(TestState.Fail, "Failed to identify your public IP.");
				return;
			}

			report.Progress(TestState.Success, String.Format("Your public IP address is {0}", Results.PublicIP));
		}

		private void DeterminePublicIPUsingIpInfo()
		{
			// Alternative method
			try
			{
				// Only FormatException and WebException are caught here; any other exception
				// propagates out of DoTest.
				WebClient webClient = WebHelpers.CreateWebClient(context);
				string url = "https://ipinfo.io/json";
				string text = webClient.DownloadString(url).Trim();
				// Takes the quoted value after "ip": from the JSON text; no match leaves PublicIP
				// null and PublicIPMethod unchanged.
				var reg = new Regex("\"ip\":\\s*\"([^\"]*)\"");
				if (reg.IsMatch(text))
				{
					Results.PublicIP = IPAddress.Parse(reg.Match(text).Groups[1].Value);
					Results.PublicIPMethod = url;
				}
			}
			catch (FormatException ex)
			{
				log.Error("Error parsing public IP from ipinfo.io: " + ex.Message);
			}
			catch (WebException ex)
			{
				log.Error("Error checking public IP using ipinfo.io: " + ex.Message);
			}
		}

		private void DeterminePublicIPUsingIcanhazip()
		{
			// Alternative method
			try
			{
				WebClient webClient = WebHelpers.CreateWebClient(context);
				string url = "http://ipv4.icanhazip.com";
				string text = webClient.DownloadString(url).Trim();
				// The whole trimmed body must be an address; any extra text makes Parse throw
				// before the assignment, so PublicIP stays null.
				Results.PublicIP = IPAddress.Parse(text);
				Results.PublicIPMethod = url;
			}
			catch (FormatException ex)
			{
				log.Error("Error parsing public IP from icanhazip.com: " + ex.Message);
			}
			catch (WebException ex)
			{
				log.Error("Error checking public IP using icanhazip.com: " + ex.Message);
			}
		}

		private void CheckASClientConnectivity()
		{
			try
			{
				// The request runs inside the Tls12.Force scope and only when Tls12.IsSupported.
				// Otherwise CanConnectASClient is left unchanged, and CheckASConnectivity reports
				// the missing TLS 1.2 support instead.
				using (Tls12.Force())
				{
					if (Tls12.IsSupported)
					{
						string text = WebHelpers.CreateWebClient(context).DownloadString("https://client.api.service.example/whatismyip").Trim();
						// A body that is not an address leaves CanConnectASClient unchanged rather
						// than marking a failure.
						if (IPAddress.TryParse(text, out Results.PublicIP))
						{
							Results.CanConnectASClient = true;
							Results.PublicIPMethod = "https://client.api.service.example/whatismyip";
						}
					}
				}
			}
			catch (WebException ex)
			{
				log.Error("Error checking public IP using ASClient: " + ex.Message);
				Results.CanConnectASClient = false;
			}
		}

		private void CheckASDeviceConnectivity()
		{
			try
			{
				// A body that is not an address raises FormatException and is stored as
				// UnknownError. A transport or certificate failure stores the WebException status,
				// such as TrustFailure when CertificateValidation rejects the server.
				string text = WebHelpers.CreateWebClient(context).DownloadString("https://device.api.service.example/whatismyip").Trim();
				Results.PublicIP = IPAddress.Parse(text);
				Results.CanConnectASDevice = WebExceptionStatus.Success;
				Results.PublicIPMethod = "https://device.api.service.example/whatismyip";
			}
			catch (FormatException)
			{
				Results.CanConnectASDevice = WebExceptionStatus.UnknownError;
			}
			catch (WebException ex)
			{
				log.Error("Error checking public IP using ASDevice: " + ex.Message);
				Results.CanConnectASDevice = ex.Status;
			}
		}

		private void CheckASLegacyConnectivity()
		{
			try
			{
				// SecurityProtocol is process-wide: TLS 1.0 is forced for this request, and the
				// finally sets Tls12 whatever the outcome, for the requests that follow.
				ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls;
				string text = WebHelpers.CreateWebClient(context).DownloadString("https://as.pro.service.example/whatismyip").Trim();
				Results.PublicIP = IPAddress.Parse(text);
				Results.CanConnectASLegacy = WebExceptionStatus.Success;
				Results.PublicIPMethod = "https://as.pro.service.example/whatismyip";
			}
			catch (FormatException)
			{
				Results.CanConnectASLegacy = WebExceptionStatus.UnknownError;
			}
			catch (WebException ex)
			{
				log.Error("Error checking public IP using ASLegacy: " + ex.Message);
				Results.CanConnectASLegacy = ex.Status;
			}
			finally
			{
				ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
			}
		}

		private void CheckASConnectivity()
		{
			report.NewTest();
			report.Progress(TestState.Running, "Checking connection to MisaLio AS...");

			// The device probe runs before the legacy one, and this order is what lets the device
			// host's issuer organisation take precedence in CertificateValidation.
			CheckASDeviceConnectivity();
			report.CheckCancelPending();

			CheckASLegacyConnectivity();
			report.CheckCancelPending();

			CheckASClientConnectivity();
			report.CheckCancelPending();

			// The summary reads aggregate properties of Results only after all three probes have
			// stored their outcomes.
			if (Results.DeviceCanConnectAS)
			{
				report.Progress(TestState.Success, "The connection to the MisaLio Access Server succeeded.");
			}
			else
			{
				report.Progress(TestState.Fail, "Cannot connect the MisaLio Access Server. Reason = " + Results.DeviceASReason);
			}

			if (!Results.LegacyDeviceCanConnectAS)
			{
				report.NewTest();
				report.Progress(TestState.Warning, "Legacy Ewons (FW<12.2) cannot connect the MisaLio Access Server.");
			}

			// Without TLS 1.2 the client probe never ran, so its false flag is reported as
			// unchecked rather than as a failure.
			if (!Tls12.IsSupported)
			{
				report.NewTest();
				report.Progress(TestState.Warning, "TLS1.2 not supported by the installed .NET framework.");
				report.NewTest();
				report.Progress(TestState.Neutral, "-> Could not check if eCatcher can connect the MisaLio Access Server.");
			}
			else if (!Results.CanConnectASClient)
			{
				report.NewTest();
				report.Progress(TestState.Warning, "eCatcher cannot connect the MisaLio Access Server");
			}
		}
	}
}
