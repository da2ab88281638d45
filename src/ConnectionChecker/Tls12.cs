using System;
using System.Net;

namespace ConnectionChecker
{
	/// <summary>
	/// Force() switches web requests to TLS 1.2 until the returned object is disposed, which
	/// restores the protocols in force before.
	/// </summary>
	public static class Tls12
	{
		public static bool IsSupported
		{
			get { return Enum.IsDefined(typeof(SecurityProtocolType), "Tls12"); }
		}

		public static IDisposable Force()
		{
			return new Restorer();
		}

		private class Restorer : IDisposable
		{
			private readonly SecurityProtocolType previous = ServicePointManager.SecurityProtocol;

			public Restorer()
			{
				if (IsSupported)
					ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
			}

			public void Dispose()
			{
				ServicePointManager.SecurityProtocol = previous;
			}
		}
	}
}
