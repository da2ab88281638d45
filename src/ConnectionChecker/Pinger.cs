using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace ConnectionChecker
{
	public class Pinger
	{
		private const int TimeoutMs = 3000;
		public bool Success;

		public void Ping(string host)
		{
			try
			{
				using (var ping = new Ping())
				{
					Success = ping.Send(host, TimeoutMs).Status == IPStatus.Success;
				}
			}
			catch (PingException)
			{
				Success = false;
			}
			catch (SocketException)
			{
				// Mono reports a name that does not resolve without wrapping it.
				Success = false;
			}
		}
	}
}
