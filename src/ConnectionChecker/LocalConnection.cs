/*
 * Finds the interface Windows would route internet traffic through and stores its type, SSID, IPv4
 * address, mask, gateway and DNS servers in public fields. DetermineLocalConnection must run
 * first; DhcpServerNotFound, CheckGatewayReachable and IsOK read what it stored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Runtime.InteropServices;

namespace ConnectionChecker
{
	public class LocalConnection
	{
		/// <summary>
		/// Used only as a routing destination for GetBestInterface; no traffic is sent to it.
		/// </summary>
		private string SomeInternetIPAddress = "203.0.113.10";

		public NetworkInterface InternetNic = null;
		public string NicTypeName;
		public TestState NicType;
		public string SSID;
		public IPAddress IPAddress;
		public bool IsStatic;
		public IPAddress SubnetMask;
		public IPAddress Gateway;
		public List<IPAddress> DnsAddresses;
		public bool HasDnsIPv4 { get { return DnsAddresses != null && DnsAddresses.Count > 0; } }
		public bool HasDnsIPv6;
		public bool CanPingGateway;

		[DllImport("Iphlpapi.dll", EntryPoint = "GetBestInterface")]
		static extern int GetBestInterface(UInt32 DestAddr, out UInt32 BestIfIndex);

		public void DetermineLocalConnection()
		{
			// BitConverter reinterprets the four address bytes without reordering them, so they
			// stay in network order in memory, as GetBestInterface expects.
			UInt32 interfaceIndex;

			// Find out which interface will be used to send IP packets to the internet.
			// We have to do this because we can't access default gateway metrics with .NET.
			GetBestInterface(BitConverter.ToUInt32(IPAddress.Parse(SomeInternetIPAddress).GetAddressBytes(), 0), out interfaceIndex);

			// Matches the IPv4 interface index among interfaces that are up; no match yields null
			// and the exception below.
			InternetNic =
				NetworkInterface.GetAllNetworkInterfaces()
					.Where(nic => nic.GetIPProperties() != null)
					.Where(nic => nic.OperationalStatus == OperationalStatus.Up)
					.Where(nic => nic.GetIPProperties().GetIPv4Properties() != null)
					.Where(nic => nic.GetIPProperties().GetIPv4Properties().Index == interfaceIndex)
					.FirstOrDefault();
			if (InternetNic == null)
				throw new Exception("Could not identify your active network interface.");

			NicTypeName = InternetNic.NetworkInterfaceType.ToString();
			NicType = TestState.Neutral;


			// Wireless gets the name WiFi and an SSID lookup. Any type whose enum name contains
			// Ethernet, such as GigabitEthernet, becomes Ethernet. Other types keep their enum
			// name and Neutral.
			if (InternetNic.NetworkInterfaceType == NetworkInterfaceType.Wireless80211)
			{
				NicTypeName = "WiFi";
				NicType = TestState.WiFi;
				GetWifiInformation();
			}
			else if (InternetNic.NetworkInterfaceType.ToString().Contains("Ethernet"))
			{
				NicTypeName = "Ethernet";
				NicType = TestState.Ethernet;
			}

			// First throws InvalidOperationException when there is no non-loopback IPv4 address,
			// and the gateway lookup below does the same when no gateway is listed.
			var ipv4Info = InternetNic.GetIPProperties().UnicastAddresses
				.Where(addr => addr.Address.AddressFamily == AddressFamily.InterNetwork && !IPAddress.IsLoopback(addr.Address))
				.First();

			IPAddress = ipv4Info.Address;
			SubnetMask = ipv4Info.IPv4Mask;
			IsStatic = ipv4Info.PrefixOrigin == PrefixOrigin.Manual;

			Gateway = InternetNic.GetIPProperties().GatewayAddresses.First().Address;

			// Only IPv4 servers are kept here, which feeds HasDnsIPv4 and the DNS ping tests; IPv6
			// servers only set HasDnsIPv6.
			DnsAddresses = InternetNic.GetIPProperties().DnsAddresses
				.Where(ip => ip.AddressFamily == AddressFamily.InterNetwork)
				.ToList();
			HasDnsIPv6 = InternetNic.GetIPProperties().DnsAddresses
				.Where(ip => ip.AddressFamily == AddressFamily.InterNetworkV6)
				.Any();
		}

		/// <summary>
		/// If no WLAN interface has the same name, SSID keeps its earlier value; any exception sets
		/// it to empty.
		/// </summary>
		private void GetWifiInformation()
		{
			try
			{
				using (var wifi = new NativeWifi.WlanClient())
				{
					var wifiInterface = wifi.Interfaces
						.Where(nic => nic.InterfaceName == InternetNic.Name)
						.FirstOrDefault();
					if (wifiInterface != null)
						SSID = wifiInterface.CurrentConnection.profileName;
				}
			}
			catch (Exception)
			{
				SSID = string.Empty; // wlan service disabled?
			}
		}

		/// <summary>
		/// A dynamic 169.254.x.x address means no DHCP lease was obtained; a static address in that
		/// range returns false.
		/// </summary>
		public bool DhcpServerNotFound()
		{
			return
				InternetNic != null &&
				(!IsStatic && IPAddress.ToString().StartsWith("169.254."));
		}

		public void CheckGatewayReachable()
		{
			Pinger ping = new Pinger();
			ping.Ping(Gateway.ToString());
			CanPingGateway = ping.Success;
		}

		public static bool IsPrivateIPRange(IPAddress ipAddress)
		{
			byte[] addr = ipAddress.GetAddressBytes();
			return (addr[0] == 10)
				|| (addr[0] == 172 && addr[1] >= 16 && addr[1] < 32)
				|| (addr[0] == 192 && addr[1] == 168);
		}

		public bool IsOK
		{
			get
			{
				return
					InternetNic != null
					&& !DhcpServerNotFound()
					&& HasDnsIPv4;
			}
		}
	}
}
