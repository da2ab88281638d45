using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;

namespace ConnectionChecker.Tests
{
	static class Support
	{
		/// <summary>
		/// Results holds one run's findings: each run starts from its initial values.
		/// </summary>
		public static void ResetResults()
		{
			foreach (var field in typeof(Results).GetFields())
				field.SetValue(null, field.FieldType.IsValueType ? Activator.CreateInstance(field.FieldType) : null);
			typeof(Results).TypeInitializer.Invoke(null, null);
			// Configuration files left by an earlier run that was killed before its attempts ended.
			foreach (var config in Directory.GetFiles(OpenVpnInstance.WorkingDirectory, "*.ovpn"))
				File.Delete(config);
		}

		/// <summary>
		/// The values that LocalConnection.DetermineLocalConnection finds on Windows, which Mono
		/// cannot (it has no GetBestInterface). No traffic goes to the local address or the gateway.
		/// </summary>
		public static LocalConnection LocalLink(string ip = "10.1.1.10", params string[] dns)
		{
			var list = new List<IPAddress>();
			foreach (var address in dns.Length == 0 ? new[] { "127.0.0.1" } : dns)
				list.Add(IPAddress.Parse(address));
			return new LocalConnection
			{
				InternetNic = NetworkInterface.GetAllNetworkInterfaces().First(),
				NicType = TestState.Ethernet,
				NicTypeName = "Ethernet",
				IPAddress = IPAddress.Parse(ip),
				SubnetMask = IPAddress.Parse("255.255.255.0"),
				Gateway = IPAddress.Parse("127.0.0.1"),
				DnsAddresses = list,
				CanPingGateway = true
			};
		}

		/// <summary>
		/// What the run wrote to the file of the NLog target "lastLog".
		/// </summary>
		public static string LogText()
		{
			var file = ((NLog.Targets.FileTarget)NLog.LogManager.Configuration.FindTargetByName("lastLog")).FileName.Render(new NLog.LogEventInfo());
			return File.ReadAllText(file);
		}

		public static string Certificate(string name)
		{
			return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../../stubs/certs", name);
		}
	}
}
