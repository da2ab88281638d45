using CookComputing.XmlRpc;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace MisaLioXmlRpc
{
	/// <summary>
	/// Calls the MisaLio API over HTTPS on Hostname, path /xmlrpc. Login keeps the session token
	/// that the account calls and Logout use.
	/// </summary>
	public class Processor
	{
		public string Hostname;
		private string token;

		private string Url { get { return "https://" + Hostname + "/xmlrpc"; } }
		private IServers Servers { get { return XmlRpcProxyGen.Create<IServers>(Url); } }
		private ISession Session { get { return XmlRpcProxyGen.Create<ISession>(Url); } }

		public void Login(string account, string user, string password)
		{
			var version = (Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly()).GetName().Version.ToString();
			token = Session.start(user, password, account, new ClientInfo
			{
				uniqueID = Environment.MachineName,
				clientVersion = version,
				interfaceVersion = "1"
			});
		}

		public void Logout()
		{
			Session.stop(token);
			token = null;
		}

		/// <summary>
		/// The account's default server comes first, then its other servers.
		/// </summary>
		public IEnumerable<VPNServerInfo> GetVpnServersInAccount()
		{
			var servers = Servers.getVpnServerListInAccount(token);
			return new[] { servers.defaultServer }.Concat(servers.otherServers ?? new VPNServerInfo[0]).ToList();
		}

		public Location GetMyLocation()
		{
			return Servers.getMyLocation();
		}

		public IEnumerable<int> GetVpnServerIndexes()
		{
			return Servers.getVpnServerList();
		}

		public IEnumerable<Location> GetLocations(bool allServers)
		{
			return Servers.getLocations(allServers);
		}

		public Version GetLatestVersion()
		{
			return Servers.getConnectionCheckerVersion();
		}
	}
}
