using System;
using System.Linq;
using System.Management;
using System.Net.NetworkInformation;

namespace JalveBex
{
    // Machine identity read for MachineID. Each value comes back empty when it can't be read, and
    // never holds '|' or '/', which MachineID and the key text use as separators.
    public partial class Dravirio_License
    {
        private static string GetBaseBoardID()
        {
            return ReadWmi("SELECT SerialNumber FROM Win32_BaseBoard", "SerialNumber");
        }

        private static string GetHDD_ID()
        {
            // Disk 0 is the system disk, so a plugged-in USB drive does not change the value.
            return ReadWmi("SELECT SerialNumber FROM Win32_DiskDrive WHERE Index = 0", "SerialNumber");
        }

        private static string GetProcessorID()
        {
            return ReadWmi("SELECT ProcessorId FROM Win32_Processor", "ProcessorId");
        }

        private static string GetSMBIOS_UUID()
        {
            return ReadWmi("SELECT UUID FROM Win32_ComputerSystemProduct", "UUID");
        }

        private static string GetMACaddress()
        {
            try
            {
                // The smallest address of the physical-kind adapters, so the order in which
                // Windows lists them does not matter.
                return NetworkInterface.GetAllNetworkInterfaces()
                    .Where(ni => ni.NetworkInterfaceType != NetworkInterfaceType.Loopback && ni.NetworkInterfaceType != NetworkInterfaceType.Tunnel)
                    .Select(ni => Clean(ni.GetPhysicalAddress().ToString()))
                    .Where(mac => mac.Length == 12)
                    .OrderBy(mac => mac, StringComparer.Ordinal)
                    .FirstOrDefault() ?? "";
            }
            catch
            {
                return "";
            }
        }

        // First non-empty value of the property in the query's results
        private static string ReadWmi(string query, string property)
        {
            try
            {
                using ManagementObjectSearcher searcher = new(query);
                foreach (ManagementBaseObject mo in searcher.Get())
                {
                    using (mo)
                    {
                        string value = Clean(mo[property]?.ToString());
                        if (value.Length > 0) return value;
                    }
                }
            }
            catch
            {
            }
            return "";
        }

        // Printable ASCII only (the key text is ASCII-encoded), without the separators
        private static string Clean(string value)
        {
            if (value == null) return "";
            return new string(value.Where(c => c >= ' ' && c < 127 && c != '|' && c != '/').ToArray()).Trim();
        }
    }
}
