/*
 * Holds the proxy and account details entered in the wizard, plus the test runner. HasMisaLioLogin
 * depends only on the account name being non-empty, and HasProxy only on the proxy server.
 */
using System;

namespace ConnectionChecker
{
	public class WizardContext
	{
		public string ProxyServer;
		public string ProxyUser;
		public string ProxyPassword;
		public string T2MAccount;
		public string T2MUser;
		public string T2MPassword;
		public TestRunner Test;
		public bool HasMisaLioLogin { get { return !String.IsNullOrEmpty(T2MAccount); } }
		public bool HasProxy { get { return !String.IsNullOrEmpty(ProxyServer); } }
	}
}
