/*
 * Builds WebClient and HttpWebRequest objects that share one proxy setup, bypass the cache and
 * apply a 15-second default timeout.
 */
using System;
using System.Net;
using System.Net.Cache;

namespace ConnectionChecker
{
	internal class MyWebClient : WebClient
	{
		public TimeSpan Timeout { get; set; }

		protected override WebRequest GetWebRequest(Uri address)
		{
			WebRequest request = base.GetWebRequest(address);
			// A zero Timeout leaves the request's own default in place.
			if (Timeout != TimeSpan.Zero)
				request.Timeout = (int)Timeout.TotalMilliseconds;
			return request;
		}
	}

	public class WebHelpers
	{
		public static TimeSpan DefaultTimeout = TimeSpan.FromSeconds(15); // Max duration for a web query

		public static WebProxy CreateProxy(WizardContext context)
		{
			if (!context.HasProxy)
			{
				return null;
			}

			string[] parts = context.ProxyUser.Split(new[] { '\\' }, 2);
			var cred = (parts.Length == 2) ?
				new NetworkCredential { Domain = parts[0], UserName = parts[1], Password = context.ProxyPassword } :
				new NetworkCredential { UserName = context.ProxyUser, Password = context.ProxyPassword };

			return new WebProxy
				{
					Address = new Uri("http://" + context.ProxyServer),
					Credentials = cred
				};
		}

		public static WebClient CreateWebClient(WizardContext context)
		{
			return new MyWebClient
			{
				Proxy = CreateProxy(context),
				CachePolicy = new RequestCachePolicy(RequestCacheLevel.NoCacheNoStore),
				Timeout = DefaultTimeout
			};
		}

		/// <summary>
		/// Applies the same proxy, cache and timeout settings as CreateWebClient, for callers that
		/// need HttpWebRequest properties such as AllowAutoRedirect.
		/// </summary>
		public static HttpWebRequest CreateWebRequest(string url, WizardContext context)
		{
			var req = (HttpWebRequest)WebRequest.Create(url);
			req.Proxy = CreateProxy(context);
			req.CachePolicy = new RequestCachePolicy(RequestCacheLevel.NoCacheNoStore);
			if (DefaultTimeout != TimeSpan.Zero)
				req.Timeout = (int)DefaultTimeout.TotalMilliseconds;
			return req;
		}
	}
}
