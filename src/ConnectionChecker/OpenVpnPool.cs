/*
 * Starts OpenVPN instances on their own threads, keeps them in one list, and waits for them to
 * finish. SetProxy writes the proxy credentials file and stores the proxy, and RunInstance hands
 * that proxy to each new instance, so SetProxy must be called first. WaitForAll polls the list
 * until the instances end, time out or the worker is cancelled, then deletes the credentials file.
 * A stopwatch starts when an instance is added to an empty list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Diagnostics;
using System.ComponentModel;
using System.Threading;
using System.Security.Permissions;
using NLog;

namespace ConnectionChecker
{
    public class OpenVpnPool
    {
        
        public List<OpenVpnInstance> instances = new List<OpenVpnInstance>();
        public OpenVpnProxy Proxy;
        private Stopwatch watch;
        
        static Logger log = LogManager.GetCurrentClassLogger();

        public TimeSpan Elapsed
        {
            // Zero until the first RunInstance call starts the stopwatch.
            get { return watch != null ? watch.Elapsed : TimeSpan.Zero; }
        }

        public void RunInstance(int serverId, OpenVpnProtocol protocol)
        {
            RunInstance(serverId, null, protocol, 0);
        }

        public void RunInstance(int serverId, OpenVpnProtocol protocol, int managementPort)
        {
            RunInstance(serverId, null, protocol, managementPort);
        }

        public void RunInstance(string server, OpenVpnProtocol protocol, int managementPort)
        {
            RunInstance(0, server, protocol, managementPort);
        }

        public void RunInstance(int serverId, string server, OpenVpnProtocol protocol, int managementPort)
        {
            // The stopwatch restarts only when the list is empty, so Elapsed is measured from the
            // first instance of a batch.
            if (instances.Count == 0)
            {
                watch = Stopwatch.StartNew();
            }

            // When server is null, a host name is built from serverId; the string-server overload
            // passes 0 as serverId, so only the name it gives is used.
            var instance = new OpenVpnInstance()
            {
                ManagementPort = managementPort,
                Protocol = protocol,
                ServerId = serverId,
                Server = server ?? string.Format("device.vpn{0}.vpnservice.example", serverId),
                Proxy = Proxy
            };
            instance.ExecutingThread = new Thread(instance.Main);
            
            // The instance is added before its thread starts, so WaitForAll already sees it while
            // it runs.
            instances.Add(instance);
            instance.ExecutingThread.Start();
        }

        public void SetProxy(OpenVpnProxy proxy)
        {
            Proxy = proxy;
            // Credentials are written only when a username is set; otherwise AuthFileTitle keeps
            // whatever value it had, and no file is written.
            if (!string.IsNullOrEmpty(proxy.Username))
            {
                proxy.AuthFileTitle = "proxy.txt";
                File.WriteAllLines(Path.Combine(OpenVpnInstance.WorkingDirectory, proxy.AuthFileTitle),
                    new[]{proxy.Username, proxy.Password});
            }
        }
        
        /// <summary>
        /// Waits for the instances to finish. On timeout or cancellation, closes the ones still running.
        /// </summary>
        public void WaitForAll(BackgroundWorker worker)
        {
            log.Trace("Waiting for instances to finish...");
            // Polls every half second while some instance is alive and under 30 seconds by its own
            // Elapsed, unless the worker is cancelled; a null worker can never cancel.
            while (instances.Any(o => o.ExecutingThread.IsAlive && o.Elapsed < TimeSpan.FromSeconds(30)) &&
                   (worker == null || !worker.CancellationPending))
            {
                Thread.Sleep(500);
            }

            if (instances.Any(o => o.ExecutingThread.IsAlive))
            {
                if (worker != null && worker.CancellationPending)
                {
                    log.Trace("User cancelled the test. Close the running instances.");
                }
                else
                {
                    log.Trace("We waited enough. Close the running instances.");
                }
                foreach (var instance in instances)
                {
                    // Wait is called with a zero timeout on every instance, whether finished or
                    // not.
                    instance.Wait(TimeSpan.Zero);
                }
            }

            // Removes the credentials file that SetProxy wrote.
            if (Proxy != null && !string.IsNullOrEmpty(Proxy.AuthFileTitle))
            {
                File.Delete(Path.Combine(OpenVpnInstance.WorkingDirectory, Proxy.AuthFileTitle));
            }
            log.Trace("All instances are finished.");
        }
    }
}
