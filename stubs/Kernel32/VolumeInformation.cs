// Stand-in for the Windows kernel32 call GetVolumeInformation (014's Win32Wrapper), which does not
// exist under Mono on Linux: the volume of a root path (the root file system when the path is
// empty or a Windows drive) gives its label and file system from DriveInfo, and its serial number
// from the machine's identity (/etc/machine-id, first 8 hex digits), as Windows gives a serial per
// formatted volume.
using System;
using System.IO;
using System.Linq;
using System.Text;

namespace Kernel32
{
    public static class VolumeInformation
    {
        const string MachineIdPath = "/etc/machine-id";

        public static bool GetVolumeInformation(string rootPathName, StringBuilder volumeNameBuffer, int volumeNameSize, ref int volumeSerialNumber, ref int maximumComponentLength, ref int fileSystemFlags, StringBuilder fileSystemNameBuffer, int fileSystemNameSize)
        {
            string root = string.IsNullOrEmpty(rootPathName) || rootPathName.Contains(":") ? "/" : rootPathName;
            DriveInfo drive = DriveInfo.GetDrives().FirstOrDefault(d => d.Name == root);
            string machineId = File.Exists(MachineIdPath) ? File.ReadAllText(MachineIdPath).Trim() : string.Empty;
            if (drive == null || machineId.Length < 8)
                return false;
            volumeNameBuffer?.Append(drive.VolumeLabel);
            fileSystemNameBuffer?.Append(drive.DriveFormat);
            volumeSerialNumber = Convert.ToInt32(machineId.Substring(0, 8), 16);
            maximumComponentLength = 255;
            fileSystemFlags = 0;
            return true;
        }
    }
}
