using System.Net;

namespace IPHelpers
{
	/// <summary>
	/// An IPv4 subnet from an address and a dotted mask.
	/// </summary>
	public class IPSubnet
	{
		private readonly uint address;
		private readonly uint mask;

		public IPSubnet(string ip, string mask)
		{
			address = ToUInt(ip);
			this.mask = ToUInt(mask);
		}

		private static uint ToUInt(string ip)
		{
			byte[] b = IPAddress.Parse(ip).GetAddressBytes();
			return (uint)(b[0] << 24 | b[1] << 16 | b[2] << 8 | b[3]);
		}

		/// <summary>
		/// Two subnets overlap when they agree on the bits of the shorter mask.
		/// </summary>
		public static bool Conflict(IPSubnet a, IPSubnet b)
		{
			uint common = a.mask & b.mask;
			return (a.address & common) == (b.address & common);
		}
	}
}
