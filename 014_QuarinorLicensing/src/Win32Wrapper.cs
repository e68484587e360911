/*
 * Queries Windows volume information for a drive root and returns it as strings, and derives a hex
 * key from the volume serial. GetInformations and GetVolumeName share the same call with
 * 256-character buffers and fall back to empty strings when the call fails, so callers can index
 * the result without null checks.
 */
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using System;
using System.Runtime.InteropServices;
using System.Text;
using Cake.Utilities;

namespace Quarinor.Licensing
{
    
    
    
    
    public sealed class Win32Wrapper
    {
        /// <summary>
        /// Return values of the Windows GetDriveType call, from unknown at 0 to RAM disk at 6.
        /// </summary>
        public const int DRIVE_UNKNOWN = 0;
        
        public const int DRIVE_NO_ROOT_DIR = 1;
        
        public const int DRIVE_REMOVABLE = 2;
        
        public const int DRIVE_FIXED = 3;
        
        public const int DRIVE_REMOTE = 4;
        
        public const int DRIVE_CDROM = 5;
        
        public const int DRIVE_RAMDISK = 6;
        
        /// <summary>
        /// Declares the kernel32 GetDriveType function; the result matches the DRIVE_ constants
        /// above.
        /// </summary>
        [DllImport("kernel32.dll", EntryPoint="GetDriveType")]
        private static extern uint GetDriveType(string lpRootPathName);
        
        /// <summary>
        /// Passes every argument through to the Kernel32.VolumeInformation wrapper, so buffer sizes
        /// must match the capacities of the builders passed in.
        /// </summary>
        private static bool GetVolumeInformation(string lpRootPathName, StringBuilder lpVolumeNameBuffer, int nVolumeNameSize, ref int lpVolumeSerialNumber, ref int lpMaximumComponentLength, ref int lpFileSystemFlags, StringBuilder lpFileSystemNameBuffer, int nFileSystemNameSize)
            => Kernel32.VolumeInformation.GetVolumeInformation(lpRootPathName, lpVolumeNameBuffer, nVolumeNameSize, ref lpVolumeSerialNumber, ref lpMaximumComponentLength, ref lpFileSystemFlags, lpFileSystemNameBuffer, nFileSystemNameSize);
        
        /// <summary>
        /// Returns the volume label of strRootPath, or an empty string when the query fails.
        /// </summary>
        internal static string GetVolumeName(string strRootPath)
        {
            string volumeName = default(string);
            StringBuilder volumeNameBuffer = new StringBuilder(256);
            StringBuilder fileSystemNameBuffer = new StringBuilder(256);
            int serialNumber = 0;
            int maxComponentLength = 0;
            int fileSystemFlags = 0;
            if (Win32Wrapper.GetVolumeInformation(strRootPath, volumeNameBuffer, 256, ref serialNumber, ref maxComponentLength, ref fileSystemFlags, fileSystemNameBuffer, 256))
            {
                volumeName = volumeNameBuffer.ToString();
            }
            else
            {
                volumeName = string.Empty;
            }
            return volumeName;
        }
        
        /// <summary>
        /// Returns five strings: label, file system name, serial, maximum component length and
        /// flags; all five stay empty when the query fails.
        /// </summary>
        internal static string[] GetInformations(string strRootPath)
        {
            StringBuilder volumeNameBuffer = new StringBuilder(256);
            StringBuilder fileSystemNameBuffer = new StringBuilder(256);
            int serialNumber = 0;
            int maxComponentLength = 0;
            int fileSystemFlags = 0;
            string[] informations = new string[] {"", "", "", "", ""};
            if (Win32Wrapper.GetVolumeInformation(strRootPath, volumeNameBuffer, 256, ref serialNumber, ref maxComponentLength, ref fileSystemFlags, fileSystemNameBuffer, 256))
            {
                informations[0] = volumeNameBuffer.ToString();
                informations[1] = fileSystemNameBuffer.ToString();
                // The serial comes from a signed int, so serials above 0x7FFFFFFF print as
                // negative decimal text.
                informations[2] = serialNumber.ToString();
                informations[3] = maxComponentLength.ToString();
                informations[4] = fileSystemFlags.ToString();
            }
            return informations;
        }
        
        /// <summary>
        /// Passes the decimal serial text of unit to Conversion.Hex; an empty serial gives an empty
        /// key, and any exception is logged and also gives an empty key.
        /// </summary>
        internal static string GetHardKey(string unit)
        {
            string hardKey = string.Empty;
            try
            {
                string serial = Win32Wrapper.GetInformations(unit)[2];
                if (!string.IsNullOrEmpty(serial))
                {
                    hardKey = Conversion.Hex(serial);
                }
            }
            catch (Exception ex)
            {
                ProjectData.SetProjectError(ex);
                LogV15.GetInstance().WriteException(ex);
                hardKey = string.Empty;
                ProjectData.ClearProjectError();
            }
            return hardKey;
        }
    }
}
