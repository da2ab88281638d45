/*
 * Builds the OpenVPN http-proxy config line from a host:port string, a credentials file name and
 * an auth method, and picks the method itself when it is AutoNTLM.
 */
using System;
using System.Linq;
using System.Text;

namespace ConnectionChecker
{
    public class OpenVpnProxy
    {
        
        public string Server { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
        public OpenVpnProxyAuthMethod AuthMethod { get; set; }
        public string AuthFileTitle { get; set; }
        

        public string GetConfigString()
        {
            // A null or empty Server yields an empty string.
            if (string.IsNullOrEmpty(Server))
            {
                return string.Empty;
            }

            var parsed = Server.Split(new[] {':'}, 2);
            var address = parsed[0];
            var port = parsed.Length == 2 ? int.Parse(parsed[1]) : 80;

            var authMethod = AuthMethod;
            // AutoNTLM becomes None without a username, Ntlm when the username holds a backslash
            // or slash (domain form), and Basic otherwise.
            if (AuthMethod == OpenVpnProxyAuthMethod.AutoNTLM)
            {
                if (string.IsNullOrEmpty(Username))
                {
                    authMethod = OpenVpnProxyAuthMethod.None;
                }
                else
                {
                    if (Username.IndexOf('\\') >=0 || Username.IndexOf('/')>=0)
                    {
                        authMethod = OpenVpnProxyAuthMethod.Ntlm;
                    }
                    else
                    {
                        authMethod = OpenVpnProxyAuthMethod.Basic;
                    }
                }
            }

            var stb = new StringBuilder()
                .AppendFormat("http-proxy {0} {1}", address, port);
            if (authMethod == OpenVpnProxyAuthMethod.Basic ||
                authMethod == OpenVpnProxyAuthMethod.Ntlm ||
                authMethod == OpenVpnProxyAuthMethod.Digest)
            {
                // Appends the credentials file name and the lowercased method, for example
                // "http-proxy proxy 8080 proxy.txt ntlm".
                stb.AppendFormat(" {0} {1}", AuthFileTitle, authMethod.ToString().ToLower());
            }
            else if (authMethod == OpenVpnProxyAuthMethod.None)
            {
                // Nothing follows the port: OpenVPN would read a third word as the credentials file.
            }
            else
            {
                // Any method other than None, Basic, Ntlm or Digest throws here.
                throw new NotImplementedException(string.Format("OpenVpnProxy does not currently support auth method {0}",
                    authMethod));
            }
            return stb.ToString();
        }
    }
}
