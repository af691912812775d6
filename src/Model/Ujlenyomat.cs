using System;
using System.Management;
using System.Security.Cryptography;
using System.Text;

namespace Ixnenex.Model
{
    /// <summary>
    /// The machine's fingerprint, which a licence file is issued for.
    /// </summary>
    public static class Ujlenyomat
    {
        /// <summary>
        /// The processor id and the board and BIOS serial numbers hashed (SHA-256) together with
        /// the program name, as four groups of four hexadecimal digits, e.g. "1A2B-3C4D-5E6F-7A8B".
        /// </summary>
        public static string GenerateUID(string programNev)
        {
            string adatok = programNev + WmiErtek("Win32_Processor", "ProcessorId") + WmiErtek("Win32_BaseBoard", "SerialNumber") + WmiErtek("Win32_BIOS", "SerialNumber");
            using (SHA256 sha256 = SHA256.Create())
            {
                string hex = BitConverter.ToString(sha256.ComputeHash(Encoding.UTF8.GetBytes(adatok)), 0, 8).Replace("-", "");
                return hex.Substring(0, 4) + "-" + hex.Substring(4, 4) + "-" + hex.Substring(8, 4) + "-" + hex.Substring(12, 4);
            }
        }

        /// <summary>The property of the first instance of the WMI class, or "" if it has none.</summary>
        private static string WmiErtek(string osztaly, string mezo)
        {
            using (ManagementObjectSearcher kereso = new ManagementObjectSearcher("SELECT " + mezo + " FROM " + osztaly))
            {
                foreach (ManagementBaseObject obj in kereso.Get())
                {
                    return obj[mezo]?.ToString().Trim() ?? "";
                }
            }
            return "";
        }
    }
}
