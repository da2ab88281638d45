/*
 * Run executes on the worker thread and reports through report, which must be set before Run is
 * called. context is handed on to the later tests. Each line first opens a new index with NewTest
 * and then reports against it, so a Running line is later replaced in place by its outcome.
 */
using System;

namespace ConnectionChecker
{
	/// <summary>
	/// The whole run: the local connection first, then, when it is usable, the Internet and the
	/// MisaLio tests.
	/// </summary>
	public class TestRunner
	{
		public LocalConnection localConnection = new LocalConnection();
		public ReportProgress report;
		public WizardContext context;

		public void Run()
		{
			report.NewTest();
			report.Progress(TestState.Running, "Checking your local network connection...");
			try
			{
				localConnection.DetermineLocalConnection();
				// Reuses the Running line's index, with the NIC type as its state.
				report.Progress(localConnection.NicType, String.Format("Active network interface: {0} ({1})",
					localConnection.InternetNic.Name, localConnection.NicTypeName));
				if (localConnection.DhcpServerNotFound())
				{
					report.NewTest();
					report.Progress(TestState.Fail, "No IP address received from a DHCP server.");
				}
				if (!localConnection.HasDnsIPv4)
				{
					report.NewTest();
					report.Progress(TestState.Fail, "No DNS server found in your configuration.");
				}
				report.NewTest();
				report.Progress(TestState.Running, String.Format("Pinging your gateway {0}", localConnection.Gateway));
				localConnection.CheckGatewayReachable();
				report.Progress(localConnection.CanPingGateway ? TestState.Success : TestState.Warning,
					localConnection.CanPingGateway ? "Can ping your gateway" : "Cannot ping your gateway");
			}
			catch (Exception ex)
			{
				report.Progress(TestState.Fail, ex.Message);
			}
			// A cancel requested during the local checks ends the run here with
			// OperationCanceledException, before the longer tests start.
			report.CheckCancelPending();

			if (localConnection.IsOK)
			{
				new InternetConnectivity { report = report, localConnection = localConnection, context = context }.DoTest();
				new VpnServers { report = report, localConnection = localConnection, context = context }.DoTest();
			}
		}
	}
}
