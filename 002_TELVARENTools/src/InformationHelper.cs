/*
 * Gathers machine and process facts. WMI queries through System.Management supply processor IDs,
 * adapter MAC addresses and logical-disk volume serials, while Environment and the executing
 * assembly supply names, paths and versions. The GetFirst methods wrap the array versions and
 * return an empty string when nothing was found. GetSystemHDDID chains GetSystemDir into GetHDDID,
 * and ExceptionSender uses GetFirstMAC as its machine id.
 */
using System;
using System.Management;
using System.Reflection;
using System.Security.Principal;
using System.Linq;

namespace TELVAREN.Tools
{
    public class InformationHelper
    {
        #region CPU

        public static string GetFirstCPUID()
        {
            string[] cpuids = GetCPUIDs();
            if (cpuids.Length > 0)
            {
                return cpuids[0];
            }
            return "";
        }

        public static string[] GetCPUIDs()
        {
            System.Collections.Generic.List<string> ret = new System.Collections.Generic.List<string>();
            ManagementClass mc = new ManagementClass("win32_processor");
            ManagementObjectCollection moc = mc.GetInstances();
            foreach (ManagementObject mo in moc)
            {
                try
                {
                    // When a processor has no processorID, Value is null and ToString throws; the
                    // catch then leaves that processor out of the result.
                    ret.Add(mo.Properties["processorID"].Value.ToString());
                }
                catch (Exception)
                {
                }
            }
            return ret.ToArray();
        }
        #endregion

        #region HDD

        public static string GetHDDID(string drive)
        {
            string d = drive;
            // Accepts either a root path or a bare letter: "C:\\" is cut to "C" and "C" stays as
            // it is. Either way the query key becomes deviceid "C:".
            if (d.EndsWith(":\\"))
            {
                d = d.Substring(0, d.Length - 2);
            }
            ManagementObject disk = new ManagementObject("win32_logicaldisk.deviceid=\"" + d + ":\"");
            disk.Get();
            // Get loads the WMI object first, so this property holds the logical drive's volume
            // serial.
            string volumeSerial = disk["VolumeSerialNumber"].ToString();
            return volumeSerial;
        }

        public static string GetSystemHDDID()
        {
            string systemroot = GetSystemDir();
            // A system directory such as "C:\\Windows\\system32" yields "C", the text before the
            // first colon.
            int firstcolon = systemroot.IndexOf(":");
            return GetHDDID(systemroot.Substring(0, firstcolon));
        }
        #endregion

        #region Network
        public static string GetFirstMAC()
        {
            string[] macs = GetMACs();
            if (macs.Length > 0)
            {
                return macs[0];
            }
            return "";
        }

        public static string[] GetMACs()
        {
            System.Collections.Generic.List<string> ret = new System.Collections.Generic.List<string>();
            ManagementClass mc = new ManagementClass("Win32_NetworkAdapter");
            ManagementObjectCollection moc = mc.GetInstances();
            foreach (ManagementObject mo in moc)
            {
                // Adapters with no MAC address are skipped, so "first" in GetFirstMAC means the
                // first adapter WMI returned that has one.
                if ((mo != null) && (mo["MacAddress"] != null))
                {
                    ret.Add(mo["MACAddress"].ToString());
                }
            }
            return ret.ToArray();
        }
        #endregion

        public static string GetMachineName()
        {
            return Environment.MachineName;
        }

        public static string GetUserName()
        {
            return Environment.UserName;
        }

        public static string GetSystemDir()
        {
            return Environment.SystemDirectory;
        }

        public static string GetOSVersion()
        {
            return Environment.OSVersion.ToString();
        }

        public static string GetUserDomain()
        {
            return Environment.UserDomainName;
        }

        public static string GetAppVersion()
        {
            // GetExecutingAssembly is the assembly that holds this code, so these two methods
            // report this tools library, not the application that calls it.
            return Assembly.GetExecutingAssembly().GetName().Version.ToString();
        }

        public static string GetAppName()
        {
            return Assembly.GetExecutingAssembly().GetName().Name;
        }

        public static Architecture GetArchitecture() // get system architecture
        {
            Architecture opsys = Architecture.x32;
            string processorIdentifier = System.Environment.GetEnvironmentVariable("PROCESSOR_IDENTIFIER");
            // Only a PROCESSOR_IDENTIFIER containing "x86" gives x32; any other value is reported
            // as x64.
            if (!processorIdentifier.Contains("x86"))
                opsys = Architecture.x64;

            return opsys;
        }
    }
}
