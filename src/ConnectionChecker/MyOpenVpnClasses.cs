/*
 * Enumerations for OpenVPN runs: how a connection attempt ended, the states a client reports, the
 * transport protocol, and the proxy authentication method.
 */
namespace ConnectionChecker
{
	public enum OpenVpnOutcome
	{
		Success,
		NameResolution,
		Timeout,
		StartupError,
		MgmtPortNotAvailable,
		UserCancelled,
		DontKnow
	}

	/// <summary>
	/// Explicit int base; members take consecutive values, from Idle at 0 through Unknown at 13.
	/// </summary>
	public enum OpenVpnState : int
	{
		Idle,
		Info,
		Resolve,
		Tcp_Connect,
		Connecting,
		Wait,
		Auth,
		Get_Config,
		Assign_Ip,
		Add_Routes,
		Connected,
		Reconnecting,
		Exiting,
		Unknown
	};

	public enum OpenVpnProtocol
	{
		Udp,
		Tcp
	};

	public enum OpenVpnProxyAuthMethod
	{
		NotSpecified,
		None,
		Basic,
		Ntlm,
		Digest,
		AutoNTLM
	}
}
