using talnenia.Common;
using SMCommon.EventToasters;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Timers;

namespace SMCommon.SystemEvents
{
    public class NetworkEventArgs : EventArgs
    {
        string _NewLANHost;
        string _HostName;

        public NetworkEventArgs() { }

        public string NewLANHost
        {
            get { return _NewLANHost; }
            set { _NewLANHost = value; }
        }

        public string Hostname
        {
            get { return _HostName; }
            set { _HostName = value; }
        }
    }

    public class NetworkEvents
    {
        // event based
        private static SystemEventHandler callbackEvent = null;
        private static SystemEventHandler callbackNetworkHostsFound = null;
        private static bool networkAddressChanged = false;
        private static System.Timers.Timer networkSSIDTimer = null;
        private static System.Timers.Timer networkChangeTimer = null;

        #region Network hosts connect monitoring

        /// <summary>
        ///  string to hold self address prefix to be used
        /// in pings to identify changes 
        /// </summary>
        private static string _selfAddress = null;

        /// <summary>
        /// IPAddress of self 
        /// </summary>
        private static IPAddress _selfIpAdd = null;

        /// <summary>
        /// New list of Hosts
        /// </summary>
        static List<string> networkHostsListNew = new List<string>();

        /// <summary>
        /// Old list of Hosts
        /// </summary>
        static List<string> networkHostsListOld = new List<string>();

        #endregion

        /// <summary>
        /// Open wifi connection notification
        /// </summary>
        /// <param name="callback"></param>
        public static void NotifyOpenWifiConnection(SystemEventHandler callback)
        {
            callbackEvent = callback;

            //Initialize wifi timer
            networkSSIDTimer = new System.Timers.Timer();
            // After an alert, further address changes are ignored for five seconds.
            networkSSIDTimer.Interval = 5000;
            networkSSIDTimer.Elapsed += new System.Timers.ElapsedEventHandler(_networkSSIDTimer_Elapsed);

            // Open-Wi-Fi checks run only on address changes, never on a schedule.
            NetworkChange.NetworkAddressChanged += new NetworkAddressChangedEventHandler(_NetworkAddressChanged);
        }

        /// <summary>
        /// Network hosts connect monitoring
        /// </summary>
        /// <param name="callback"></param>
        public static void NotifyNetworkHostChanges(SystemEventHandler callback)
        {
            callbackNetworkHostsFound = callback;
            //Initialize network change timer
            networkChangeTimer = new System.Timers.Timer();
            // Scans the local network once a minute.
            networkChangeTimer.Interval = 60000;
            networkChangeTimer.Elapsed += new System.Timers.ElapsedEventHandler(_networkHostChange_Elapsed);
            networkChangeTimer.Enabled = true;

            _selfIpAdd = talnenia.Common.CommonUtil.GetDefaultGateway();
            if (_selfIpAdd != null)
            {
                _selfAddress = _selfIpAdd.ToString();

                int lastDot = _selfAddress.LastIndexOf(".");
                if (lastDot > 0)
                {
                    _selfAddress = _selfAddress.Substring(0, lastDot + 1);
                }
            }
        }

        /// <summary>
        /// Checks if the network host changes and if there is any new host connected
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private static void _networkHostChange_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            // The handlers are taken off before they are added, so each stays subscribed once.
            PingUtils.OnLANHostFound -= new LANHostFoundDelegate(PingUtils_OnLANHostFound);
            PingUtils.OnLANHostScanFinished -= new LANHostFinishedDelegate(PingUtils_OnLANHostScanFinished);
            PingUtils.OnLANHostFound += new LANHostFoundDelegate(PingUtils_OnLANHostFound);
            PingUtils.OnLANHostScanFinished += new LANHostFinishedDelegate(PingUtils_OnLANHostScanFinished);            
            PingUtils.Ping(_selfAddress);
        }

        /// <summary>
        /// Get host entry 
        /// </summary>
        /// <param name="address"></param>
        /// <returns></returns>
        public static string DoGetHostEntry(System.Net.IPAddress address)
        {
            string result;
            try
            {
                System.Net.IPHostEntry ipHostEntry = System.Net.Dns.GetHostEntry(address);
                if (ipHostEntry != null)
                {
                    result = ipHostEntry.HostName;
                }
                else
                {
                    result = address.ToString();
                    return result;
                }
            }
            catch
            {
                result = string.Empty;
                return result;
            }
            return result;
        }

        /// <summary>
        /// Identify the list of new host ips that are not in the old host ips list and 
        /// pop up alert if there is one
        /// </summary>
        private static void PingUtils_OnLANHostScanFinished()
        {
            // check the list of new hosts to those in the old hosts list and make changes

            if (networkHostsListNew.Count == 0)
            {
                return;
            }
            else if (networkHostsListOld.Count == 0)
            {
                //until there are old hosts populated with network hosts
                // old host list is new host list and wait for next iteration
                networkHostsListOld.AddRange(networkHostsListNew);
            }
            else
            {
                // A parse or callback failure stops the loop for this scan, but the baseline is
                // still replaced below.
                try
                {
                    foreach (string ip in networkHostsListNew)
                    {
                        if (!networkHostsListOld.Any(p => p.Equals(ip)))
                        {
                            if (callbackNetworkHostsFound != null)
                            {
                                NetworkEventArgs nArgs = new NetworkEventArgs();
                                String hostName = DoGetHostEntry(IPAddress.Parse(ip));

                                nArgs.NewLANHost = ip;
                                nArgs.Hostname = hostName;

                                callbackNetworkHostsFound(null, nArgs);
                            }
                        }
                    }
                }
                catch (Exception)
                {
                }
                // The baseline becomes the latest scan, so a host that drops out and comes back is
                // reported again.
                networkHostsListOld.Clear();
                networkHostsListOld.AddRange(networkHostsListNew);
            }
            networkHostsListNew.Clear();           
            // Turns the timer back on after the host-found handler turned it off, so scans do not
            // overlap.
            networkChangeTimer.Enabled = true;
        }

        /// <summary>
        /// Copy new list of ip addresses to the new host list until
        /// the cycle is completed
        /// </summary>
        /// <param name="ip"></param>
        private static void PingUtils_OnLANHostFound(string ip)
        {
            // Pauses the scan timer until the scan-finished handler runs.
            networkChangeTimer.Enabled = false;
            bool ipExists = false;
            try
            {
                // Keeps the new-host list free of duplicates for this scan.
                ipExists = (from p in networkHostsListNew where p == ip select p).Any();
            }
            catch (Exception)
            {
                ipExists = false;
            }

            if (!ipExists)
            {
                try
                {
                    networkHostsListNew.Add(ip);
                }
                catch (Exception ex)
                {
                    talnenia.Common.Logging.Log("SamplePingLANHosts - PingUtils_OnLANHostFound : Error while adding new ip Address" + ex.StackTrace, ex);
                }
            }

        }

        /// <summary>
        /// Resets the address changed flag and stops the timer
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        static void _networkSSIDTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Ends the five-second quiet period that follows an alert.
            networkAddressChanged = false;
            networkSSIDTimer.Stop();
        }

        /// <summary>
        /// Network address changed callback
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private static void _NetworkAddressChanged(object sender, System.EventArgs e)
        {
            ////check if there is a change in the init wifi set and alert
            ///accordingly
            if (callbackEvent != null)
            {
                if (!networkAddressChanged)
                {
                    // Starts netsh each time, which blocks this event thread until netsh exits.
                    if (_DoProcessCheckNetsh())
                    {
                        //If calleBack is present and there is no change in address and ssid
                        //then call back with wifi information

                        callbackEvent(sender, e);

                        // The flag and timer keep a burst of address changes from causing repeated
                        // alerts.
                        networkAddressChanged = true;
                        networkSSIDTimer.Start();
                    }
                }
            }
        }

        /// <summary>
        /// Returns true and shows a toast when the first output line containing "!ssid" also
        /// contains "open"; the output is lowered before matching.
        /// </summary>
        private static bool _DoProcessCheckNetsh()
        {
            bool retVal = false;
            using Process p = new Process();           
            p.StartInfo.FileName = "netsh.exe";
            p.StartInfo.Arguments = "wlan show networks";
            p.StartInfo.UseShellExecute = false;
            p.StartInfo.CreateNoWindow = true;
            p.StartInfo.RedirectStandardOutput = true;
            p.Start();           
            
            // The whole output is read before WaitForExit so a full pipe cannot leave netsh stuck.
            while (!p.StandardOutput.EndOfStream)
            {
                string line = p.StandardOutput.ReadLine();                     
                line = line.ToLower();

                if (line.Contains("!ssid"))
                {
                    //case if new ssid added and it contains open
                    if (line.Contains("open"))
                    {
                        retVal = true;

                        // A single line holds no newline, so this yields the line itself, or null
                        // when it also contains "none".
                        string strNoOpenEncry = (from s in line.Split(new string[] {Environment.NewLine}, StringSplitOptions.RemoveEmptyEntries)
                                              where s.Contains("open") && !s.Contains("none") select s).FirstOrDefault();

                        //Tokenize with : and fetch second element
                        string openSSID = string.Empty;
                        if (strNoOpenEncry != null)
                        {
                            // Keeps the text after the first colon; TrimStart with an empty array
                            // trims whitespace.
                            openSSID = strNoOpenEncry.Split(new string[] { ":" }, StringSplitOptions.RemoveEmptyEntries)[1].TrimStart
                                (new char[]{});
                        }
                                                               
                        Show_Unsecure_Wifi_Popup(openSSID);

                    } 
                    // Only the first matching line is checked.
                    break;
                }
            }

            p.WaitForExit();
            return retVal;
        }

        private static void Show_Unsecure_Wifi_Popup(string openSSID)
        {
            string strMessageArgs = "";

            //Add ssid name
            strMessageArgs = (openSSID != string.Empty) ? openSSID : "the unnamed network";
            strMessageArgs = "\'" + strMessageArgs;

            dynamic vMsgDB = new System.Dynamic.ExpandoObject();
            vMsgDB.MessageArgs = strMessageArgs;


            EventLogger.LogMessage(MessagesSource.enSystemMechanic, MessagesIds.SM_UNSECURE_NETWORK_CONNECT, vMsgDB);

            // The toaster result is not used.
            EventToasters.ToasterUtils.DisplayToaster ((int)eventToastIds.UnsecureWifiNetwork, true,false);
        }
    }
}
