/*
 * States attached to each reported test step, as passed to report.Progress by VpnServers.
 */
namespace ConnectionChecker
{
	public enum TestState
	{
		Running,
		Success,
		Fail,
		WiFi,
		Ethernet,
		Warning,
		Neutral,
		EnableCancel,
		DisableCancel
	}
}
