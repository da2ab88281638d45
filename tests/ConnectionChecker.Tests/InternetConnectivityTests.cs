/*
 * xUnit tests that run InternetConnectivity.DoTest with a given context and local link, then check
 * the static Results fields it writes. xUnit builds a new class instance for each test, so the
 * constructor resets those shared values before every test.
 */
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using Xunit;

namespace ConnectionChecker.Tests
{
	/// <summary>
	/// Runs against the stand-ins of stubs/standins.sh.
	/// </summary>
	public class InternetConnectivityTests
	{
		public InternetConnectivityTests()
		{
			Support.ResetResults();
		}

		public static void Run(WizardContext context, LocalConnection link)
		{
			// A ReportProgress without a worker only logs and never signals a cancel, so DoTest
			// runs without the UI.
			new InternetConnectivity { report = new ReportProgress(), localConnection = link, context = context }.DoTest();
		}

		[Fact]
		public void DirectRunReachesEveryService()
		{
			Run(new WizardContext(), Support.LocalLink());
			Assert.True(Results.CanPingWellKnownSite);
			Assert.True(Results.CanReachWellKnownSite80);
			Assert.True(Results.DeviceCanConnectAS, Results.DeviceASReason);
			Assert.True(Results.LegacyDeviceCanConnectAS);
			Assert.True(Results.CanConnectASClient);
			Assert.True(Results.ExpectedASDeviceCert);
			Assert.True(Results.ExpectedASLegacyCert);
			Assert.Equal(IPAddress.Loopback, Results.PublicIP);
			// The test expects PublicIPMethod to hold the URL that answered with the address.
			Assert.Equal("https://client.api.service.example/whatismyip", Results.PublicIPMethod);
		}

		[Fact]
		public void WellKnownAddressIsPingedWhenNoPublicDnsServer()
		{
			// A private DNS server is not pinged; the well-known address (App.config) is.
			Run(new WizardContext(), Support.LocalLink("10.1.1.10", "192.168.1.1"));
			Assert.True(Results.CanPingWellKnownSite);
			Assert.True(Results.CanConnectInternet);
		}

		[Fact]
		public void ProxyThatDoesNotAnswerFailsEveryWebCheck()
		{
			// A proxy on loopback port 9 with empty credentials. The web checks are expected to
			// fail with ConnectFailure, and the ping check is expected to report false as well.
			Run(new WizardContext { ProxyServer = "127.0.0.1:9", ProxyUser = "", ProxyPassword = "" }, Support.LocalLink());
			Assert.False(Results.CanPingWellKnownSite);
			Assert.False(Results.CanConnectInternet);
			Assert.Equal(WebExceptionStatus.ConnectFailure, Results.CanConnectASDevice);
			Assert.False(Results.CanConnectASClient);
			Assert.Null(Results.PublicIP);
		}

		[Fact]
		public void DeviceCertificateFromAnotherCAIsReportedAsInterception()
		{
			var sender = WebRequest.Create("https://device.api.service.example/whatismyip");
			var certificate = new X509Certificate2(Support.Certificate("public.crt"));
			// Calls the validation callback directly with a chain error. The test expects the
			// certificate to be rejected and the issuer's organization to be recorded.
			var accepted = new InternetConnectivity().CertificateValidation(sender, certificate, new X509Chain(), SslPolicyErrors.RemoteCertificateChainErrors);
			Assert.False(accepted);
			Assert.False(Results.ExpectedASDeviceCert);
			Assert.Equal("Stand-in Public Trust", Results.MitmIssuerOrganization);
		}
	}
}
