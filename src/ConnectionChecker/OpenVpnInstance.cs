/*
 * Main runs one attempt on ExecutingThread. It writes a temporary config, starts openvpn, connects
 * to its management port and maps the management output to an OpenVpnOutcome. Wait, called from
 * another thread, bounds the attempt. Main and Wait share Result, finished and process under
 * resultLock, so whichever calls Finish first fixes Result. Both sides call Stop, so Stop must
 * cope with a process that has already exited.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using ConnectionChecker.Properties;
using NLog;

namespace ConnectionChecker
{
	/// <summary>
	/// One OpenVPN connection attempt to one server over one protocol. Main starts openvpn held
	/// on its management interface, releases it and follows its state: the server has answered
	/// once the state reaches AUTH.
	/// </summary>
	public class OpenVpnInstance
	{
		static Logger log = LogManager.GetCurrentClassLogger();
		private static readonly TimeSpan MaxDuration = TimeSpan.FromSeconds(30);
		private static readonly TimeSpan ManagementWait = TimeSpan.FromSeconds(10);

		public int ServerId;
		public string Server;
		public OpenVpnProtocol Protocol;
		/// <summary>
		/// 0 means pick one. Run asks the OS for a free loopback port, then releases it for openvpn
		/// to bind.
		/// </summary>
		public int ManagementPort;
		public OpenVpnProxy Proxy;
		public Thread ExecutingThread;
		/// <summary>
		/// Stays DontKnow until the first Finish call. Later calls to Finish do not change it.
		/// </summary>
		public OpenVpnOutcome Result = OpenVpnOutcome.DontKnow;

		private readonly Stopwatch watch = new Stopwatch();
		private readonly object resultLock = new object();
		private bool finished;
		private Process process;

		public static string WorkingDirectory
		{
			get
			{
				// Evaluated on every read. CreateDirectory does nothing when the directory already
				// exists.
				string dir = Path.Combine(Path.GetTempPath(), "MisaLioConnectionChecker");
				Directory.CreateDirectory(dir);
				return dir;
			}
		}

		public TimeSpan Elapsed
		{
			get { return watch.Elapsed; }
		}

		public string FullHostname
		{
			get { return String.Format("{0} ({1})", Server, Protocol.ToString().ToUpper()); }
		}

		public void Main()
		{
			watch.Start();
			// The file is named by server and protocol, so UDP and TCP attempts on the same server
			// write separate files.
			string config = Path.Combine(WorkingDirectory, String.Format("{0}-{1}.ovpn", Server, Protocol));
			try
			{
				Finish(Run(config));
			}
			catch (Exception ex)
			{
				log.Trace(FullHostname + ": " + ex.Message);
				Finish(OpenVpnOutcome.DontKnow);
			}
			finally
			{
				// Stop runs on every path, exceptions included, so no openvpn process outlives
				// Main.
				Stop();
				File.Delete(config);
			}
			log.Trace("{0}: {1} after {2:0.0} s", FullHostname, Result, Elapsed.TotalSeconds);
		}

		/// <summary>
		/// Ends an attempt still running after timeout: Timeout when it has had its 30 seconds,
		/// else UserCancelled.
		/// </summary>
		public void Wait(TimeSpan timeout)
		{
			if (ExecutingThread.Join(timeout))
				return;
			// The clock starts when Main starts. Suppose the join gives up 31 s in: 31 ≥ 30 gives
			// Timeout. If it gives up 12 s in, the result is UserCancelled. Either outcome counts
			// only if Main has not finished first.
			Finish(Elapsed >= MaxDuration ? OpenVpnOutcome.Timeout : OpenVpnOutcome.UserCancelled);
			Stop();
			// Killing openvpn ends Run's read loop, so Main can clean up and return. The join then
			// waits for that cleanup.
			ExecutingThread.Join();
		}

		private void Finish(OpenVpnOutcome outcome)
		{
			lock (resultLock)
			{
				// The first outcome wins. A late Success from Run, arriving after Wait chose
				// Timeout, is dropped.
				if (!finished)
					Result = outcome;
				finished = true;
			}
		}

		private void Stop()
		{
			lock (resultLock)
			{
				try
				{
					if (process != null && !process.HasExited)
						process.Kill();
				}
				catch (Exception ex) when (ex is InvalidOperationException || ex is Win32Exception)
				{
					// It exited after HasExited was read: there is nothing left to stop.
				}
			}
		}

		private OpenVpnOutcome Run(string config)
		{
			if (ManagementPort == 0)
			{
				var listener = new TcpListener(IPAddress.Loopback, 0);
				listener.Start();
				ManagementPort = ((IPEndPoint)listener.LocalEndpoint).Port;
				listener.Stop();
			}

			// The embedded resource supplies the shared options. The added lines set this
			// attempt's protocol, the server on port 1194 and the management interface.
			// management-hold makes openvpn wait for "hold release", so no state change is missed
			// before "state on" is sent.
			var lines = new List<string>
			{
				Encoding.UTF8.GetString(Resources.OpenVpnConfig),
				"proto " + (Protocol == OpenVpnProtocol.Tcp ? "tcp-client" : "udp"),
				String.Format("remote {0} 1194", Server),
				String.Format("management 127.0.0.1 {0}", ManagementPort),
				"management-hold"
			};
			if (Proxy != null)
				lines.Add(Proxy.GetConfigString());
			File.WriteAllLines(config, lines);

			var info = new ProcessStartInfo("openvpn", String.Format("--config \"{0}\"", config))
			{
				WorkingDirectory = WorkingDirectory,
				UseShellExecute = false,
				CreateNoWindow = true,
				RedirectStandardOutput = true
			};
			try
			{
				// finished is checked under the same lock that Stop takes. A cancel that comes
				// first therefore prevents the start, and one that comes later finds process set
				// and kills it.
				lock (resultLock)
				{
					if (finished)
						return Result;
					process = Process.Start(info);
				}
			}
			catch (Win32Exception ex)
			{
				log.Error("Cannot start openvpn: " + ex.Message);
				return OpenVpnOutcome.StartupError;
			}
			// stdout is drained asynchronously so a full pipe cannot block openvpn. The lines go
			// only to the trace log.
			process.OutputDataReceived += (sender, e) => { if (e.Data != null) log.Trace(FullHostname + ": " + e.Data); };
			process.BeginOutputReadLine();

			TcpClient management = null;
			// Retries every 100 ms until the port accepts a connection. If openvpn exits first,
			// the result is StartupError. Once 10 s have passed since Main started, including the
			// time spent writing the config, the result is MgmtPortNotAvailable.
			while (management == null)
			{
				if (process.HasExited)
					return OpenVpnOutcome.StartupError;
				try
				{
					management = new TcpClient("127.0.0.1", ManagementPort);
				}
				catch (SocketException)
				{
					if (Elapsed > ManagementWait)
						return OpenVpnOutcome.MgmtPortNotAvailable;
					Thread.Sleep(100);
				}
			}

			using (management)
			using (var reader = new StreamReader(management.GetStream()))
			using (var writer = new StreamWriter(management.GetStream()) { AutoFlush = true, NewLine = "\n" })
			{
				// "state on" and "log on" make openvpn push >STATE: and >LOG: lines. "hold
				// release" then lets it start connecting.
				writer.WriteLine("state on");
				writer.WriteLine("log on");
				writer.WriteLine("hold release");
				string line;
				while ((line = reader.ReadLine()) != null)
				{
					if (line.StartsWith(">LOG:") && line.Contains("Cannot resolve host address"))
						return OpenVpnOutcome.NameResolution;
					OpenVpnState state;
					// A line like ">STATE:1234,AUTH,..." yields "AUTH" at index 1, parsed ignoring
					// case. Any state from Auth to Connected, in OpenVpnState's order, counts as
					// success. A >STATE: line without a comma throws, and Main records that as
					// DontKnow.
					if (line.StartsWith(">STATE:") && Enum.TryParse(line.Split(',')[1], true, out state)
						&& state >= OpenVpnState.Auth && state <= OpenVpnState.Connected)
						return OpenVpnOutcome.Success;
				}
			}
			// Reached when the socket closes without a deciding line, for example after openvpn
			// exits or Stop kills it.
			return OpenVpnOutcome.DontKnow;
		}
	}
}
