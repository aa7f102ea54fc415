// Stand-in for the Windows components of DeviceId (DeviceId.Windows and DeviceId.Windows.Wmi,
// which no registry serves at this version): the five builder calls Utils.GetDeviceID makes.
// Each adds, through AddComponent, a component that reads this machine's real value; where the
// Windows source (WMI) is absent, the same fact is read from the system's own files.
using System;
using System.IO;
using System.Linq;
using DeviceId.Components;
using Microsoft.Win32;

namespace DeviceId
{
    public static class WindowsDeviceIdBuilderExtensions
    {
        public static DeviceIdBuilder AddProcessorId(this DeviceIdBuilder builder)
        {
            // The processor's identifying lines, without the ones that change while it runs.
            return builder.AddComponent("ProcessorId", new DeviceIdComponent(() =>
                string.Join("\n", ReadLines("/proc/cpuinfo").Where(l => l.Contains(":") && !l.Contains("MHz") && !l.ToLower().Contains("bogomips")).Distinct())));
        }

        public static DeviceIdBuilder AddMotherboardSerialNumber(this DeviceIdBuilder builder)
        {
            return builder.AddComponent("MotherboardSerialNumber", new DeviceIdComponent(() => ReadText("/sys/class/dmi/id/board_serial")));
        }

        /// <summary>
        /// The UUID of the file system that holds the root folder.
        /// </summary>
        public static DeviceIdBuilder AddSystemDriveSerialNumber(this DeviceIdBuilder builder)
        {
            return builder.AddComponent("SystemDriveSerialNumber", new CommandComponent("findmnt -no UUID /", CommandExecutors.CommandExecutor.Bash));
        }

        public static DeviceIdBuilder AddSystemUUID(this DeviceIdBuilder builder)
        {
            return builder.AddComponent("SystemUUID", new DeviceIdComponent(() => ReadText("/sys/class/dmi/id/product_uuid")));
        }

        public static DeviceIdBuilder AddRegistryValue(this DeviceIdBuilder builder, string hive, string keyPath, string valueName)
        {
            string root = hive == "HKLM" ? Registry.LocalMachine.Name : hive == "HKCU" ? Registry.CurrentUser.Name : hive;
            return builder.AddComponent("Registry:" + valueName, new DeviceIdComponent(() => Registry.GetValue(root + @"\" + keyPath, valueName, null)?.ToString()));
        }

        private static string ReadText(string path)
        {
            try
            {
                return File.ReadAllText(path).Trim();
            }
            catch (Exception)
            {
                return null;
            }
        }

        private static string[] ReadLines(string path)
        {
            return (ReadText(path) ?? string.Empty).Split('\n');
        }
    }
}
