/*
 * Scans the running processes for a Chrome, Edge or Firefox process whose command line carries
 * that browser's private-mode switch. It reads each candidate's command line through a WMI query
 * on Win32_Process via the GetCommandLine extension.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Management;

namespace SMCommon
{
    internal static class ProcessExamniner
    {
        /// <summary>
        /// Returns true at the first match. The process name is lower-cased before matching, but
        /// the switch text is matched case-sensitively, so "inprivate" matches and "InPrivate" does
        /// not.
        /// </summary>
        public static bool IsPrivateBrowsing()
        {
            Process[] ListOfProcesses = Process.GetProcesses();
            foreach (var p in ListOfProcesses)
            {
                try
                {
                    var nm = p.ProcessName;
                    nm.ToLower().Contains("system");
                    if (nm.ToLower().Contains("chrome") && p.GetCommandLine().Contains("incognito"))
                    {
                        return true;
                    }
                    if (nm.ToLower().Contains("msedge") && p.GetCommandLine().Contains("inprivate"))
                    {
                        return true;
                    }
                    if (nm.ToLower().Contains("firefox") && p.GetCommandLine().Contains("private-window"))
                    {
                        return true;
                    }
                }
                catch (System.ComponentModel.Win32Exception x) when (x.HResult == -2147467259)       // Skip system process
                {
                }
                catch (InvalidOperationException x) when (x.HResult == -2146233079)       // Skip dead processes
                {
                }
            }
            return false;
        }
        public static string GetCommandLine(this Process process)
        {
            String cmdLine = null;
            // The query filters on one process id, so the loop reads the first row and breaks. A
            // missing CommandLine property leaves the result null.
            using (var searcher = new ManagementObjectSearcher(String.Format("SELECT CommandLine FROM Win32_Process WHERE ProcessId = {0}", process.Id)))
            {
                foreach (var @object in searcher.Get())
                {
                    cmdLine = @object["CommandLine"]?.ToString();
                    break;
                }
            }

            if (null == cmdLine)
            {
                var mainModule = process.MainModule;
            }

            return cmdLine;
        }
    }
}
