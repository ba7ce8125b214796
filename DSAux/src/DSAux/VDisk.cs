/*
 * Manages encrypted virtual disks by running the VeraCrypt tools as child processes. Run maps a
 * command-line verb to CreateDisk, DeleteDisk, MountDisk or UnmountDisk. For MountAll and
 * UnmountAll it walks the disk list that VDisks reads lazily from the Disks section of
 * DSSetting.ini through getPrivateProfileSection. Each operation first asks DiskOnused whether the
 * drive letter is present, then starts the tool, waits for it and throws on a nonzero exit code.
 * CreateDisk ends by mounting the new volume, and DeleteDisk dismounts before deleting the file.
 */
using System;
using System.Runtime.InteropServices;
using System.IO;
using LorviTo;
using System.Windows.Forms;
using System.Diagnostics;
using System.Collections.Generic;

namespace DSAux
{
    public class VDisk
    {
        /// <summary>
        /// Holds one entry of the Disks section, parsed from a "letter=path" line.
        /// </summary>
        private class VDiskProps
        {
            public string DriverLetter;
            public string PhyicalPath;

            /// <summary>
            /// Splits on '=': the drive letter is the first character of the key, and the path is
            /// the text after the first '=' up to any second one. For example "R=C:\DSVault.dsv"
            /// gives R and C:\DSVault.dsv. A line with no '=' throws IndexOutOfRangeException.
            /// </summary>
            public VDiskProps(string line)
            {
                string[] tmp = line.Split('=');
                DriverLetter = tmp[0].Substring(0, 1);
                PhyicalPath = tmp[1];
            }
        }

        /// <summary>
        /// Cache for VDisks; it stays null until the first access loads it.
        /// </summary>
        static List<VDiskProps> mVDisks;

        [DllImport("kernel32.dll", EntryPoint = "GetPrivateProfileSection", CharSet = CharSet.Unicode)]
        static extern uint GetPrivateProfileSection([In] [MarshalAs(UnmanagedType.LPWStr)] string lpAppName,
           IntPtr lpReturnedString, uint nSize, [In] [MarshalAs(UnmanagedType.LPWStr)] 
            string lpFileName);

        /// <summary>
        /// Reads every key=value line of one INI section through the Win32 API and returns them as
        /// separate strings. It returns null when the file is missing, when the section is empty or
        /// absent, or when the section did not fit in the buffer. size is counted in characters,
        /// not bytes.
        /// </summary>
        public static string[] getPrivateProfileSection(string lpAppName, string lpFileName, uint size = 327670)
        {
            string[] result = null;
            if (File.Exists(lpFileName) == false) return null;
            // The buffer is unmanaged, so each path that leaves after this point frees it
            // explicitly.
            IntPtr pReturnedString = Marshal.AllocCoTaskMem((int)size * sizeof(char));
            uint bytesReturned = GetPrivateProfileSection(lpAppName, pReturnedString, size, lpFileName);
            // GetPrivateProfileSection returns size - 2 when the buffer is too small, so a
            // truncated section is treated like a missing one.
            if (bytesReturned == (size - 2) || bytesReturned == 0)
            {
                Marshal.FreeCoTaskMem(pReturnedString);
                return null;
            }

            // Entries come back separated by '\0'. The count includes the null after the last
            // entry but not the final terminator, so dropping one character avoids an empty last
            // element. For example "R=C:\a\0S=D:\b\0\0" returns 14, and the 13 characters kept
            // split into two entries.
            string local = Marshal.PtrToStringUni(pReturnedString, (int)bytesReturned - 1);
            result = local.Split(new[] { '\0' });
            Marshal.FreeCoTaskMem(pReturnedString);
            return result;
        }

        /// <summary>
        /// Loads the disk list from DSSetting.ini on first use and returns the cached list after
        /// that. It throws if the file is missing or the Disks section cannot be read, and it skips
        /// blank lines.
        /// </summary>
        static List<VDiskProps> VDisks
        {
            get
            {
                if (mVDisks == null)
                {
                    string dssetting = Path.Combine(DSRuntime.DSHome, "DSSetting.ini");
                    if (File.Exists(dssetting) == false)
                    {
                        System.Diagnostics.Trace.WriteLine(string.Format("{0} does not exist!", dssetting));
                        throw new Exception(string.Format("{0} does not exist!", dssetting));
                    }
                    mVDisks = new List<VDiskProps>();
                    string[] secData = getPrivateProfileSection("Disks", dssetting);
                    if (secData == null)
                    {
                        throw new Exception("Unable to get VDisks section in DSSetting.ini");
                    }
                    foreach (string line in secData)
                    {
                        if (line == null) continue;
                        if (line.Trim().Length == 0) continue;
                        mVDisks.Add(new VDiskProps(line));
                    }

                }
                return mVDisks;
            }
        }

        /// <summary>
        /// Reports whether the name of any current drive, such as "R:\", contains driver_letter. A
        /// failure while listing the drives is reported as false.
        /// </summary>
        public static bool DiskOnused(string driver_letter)
        {
            try
            {
                DriveInfo[] allDrives = DriveInfo.GetDrives();
                foreach (DriveInfo d in allDrives)
                {
                    if (d.Name.Contains(driver_letter))
                        return true;
                }
            }
            catch(Exception)
            {
                return false;
                // To handle empty floppy or CD-rom
            }
            return false;
        }

        /// <summary>
        /// Creates an encrypted VeraCrypt volume file and mounts it.
        /// </summary>
        /// <param name="dsv"></param>
        /// <param name="driver_letter"></param>
        /// <param name="size_m"></param>
        public static void CreateDisk(string dsv, string driver_letter, string size_m)
        {
            // Refuses to format when the letter is already present, because the new volume is
            // mounted on that letter at the end.
            if (DiskOnused(driver_letter))
            {
                throw new Exception(string.Format("Create {0} fail!! disk already exists.", driver_letter));
            }

            ProcessStartInfo info = new ProcessStartInfo();
            info.FileName = Path.Combine(DSRuntime.DSHome, @"vault\veracrypt-format.exe");
            // Formats a Serpent-encrypted NTFS volume file at dsv with size_m megabytes; for
            // example size_m "10240" gives /size 10240M. /force and /silent keep it
            // non-interactive, so the exit code is the only failure signal.
            info.Arguments = string.Format(@"/create ""{0}"" /password ==VAULT_PASSWORD== /hash sha512 /encryption serpent /filesystem NTFS /size {1}M /force /silent", dsv, size_m);
            Process p = Process.Start(info);
            p.WaitForExit();
            if (p.ExitCode != 0)
            {
                throw new Exception(string.Format("Create {0}: failed!! error={1}", driver_letter, p.ExitCode));
            }
            MountDisk(dsv, driver_letter);
        }

        /// <summary>
        /// Unmounts the disk if it is mounted and deletes its volume file (*.dsv).
        /// </summary>
        /// <param name="dsv"></param>
        /// <param name="driver_letter"></param>
        public static void DeleteDisk(string dsv, string driver_letter)
        {
            if (DiskOnused(driver_letter))
            {
                UnmountDisk(driver_letter);
            }
            System.IO.File.Delete(dsv);
        }

        /// <summary>
        /// Mounts a VeraCrypt volume file to the given drive letter.
        /// </summary>
        /// <param name="dsv"></param>
        /// <param name="driver_letter"></param>
        public static void MountDisk(string dsv,string driver_letter)
        {
            Console.WriteLine("Mount {0}: => {1}", driver_letter, dsv);
            if (DiskOnused(driver_letter))
            {
                throw new Exception(string.Format("MountDisk {0} fail!! disk already exists.", driver_letter));
            }

            ProcessStartInfo info = new ProcessStartInfo();
            info.FileName = Path.Combine(DSRuntime.DSHome, @"vault\VeraCrypt.exe");
            // /s and /q make the mount silent and quit afterwards, so the exit code after
            // WaitForExit reports the result.
            info.Arguments = string.Format(@"/v ""{0}"" /l {1} /p ==VAULT_PASSWORD== /m label=DSVault /s /q", dsv, driver_letter);
            Process p = Process.Start(info);
            p.WaitForExit();
            if (p.ExitCode != 0)
            {
                throw new Exception(string.Format("Mount {0}: failed!! error={1}", driver_letter, p.ExitCode));
            }

            // wait 500ms for system notified.
            System.Threading.Thread.Sleep(500);

            // Attach the DSVault filter driver to the mounted disk.
            string fltmc_path = Path.Combine(Environment.GetEnvironmentVariable("windir"), @"System32\fltmc.exe");
            // fltmc attaches the DSVault filter to the new volume. It is started hidden and
            // awaited, so MountDisk returns only after the attach command finishes.
            p = Process.Start(new ProcessStartInfo
            {
                FileName = fltmc_path,
                Arguments = string.Format("attach DSVault {0}:", driver_letter),
                WindowStyle = ProcessWindowStyle.Hidden
            });
            p.WaitForExit();
        }

        /// <summary>
        /// Dismounts the VeraCrypt volume mounted at the given drive letter.
        /// </summary>
        /// <param name="driver_letter"></param>
        public static void UnmountDisk(string driver_letter)
        {
            if (DiskOnused(driver_letter) == false)
            {
                throw new Exception(string.Format("UnmountDisk {0} fail!! disk does not exists.", driver_letter));
            }
            System.Console.WriteLine("Unmount {0}:", driver_letter);
            ProcessStartInfo info = new ProcessStartInfo();
            info.FileName = Path.Combine(DSRuntime.DSHome, @"vault\VeraCrypt.exe");
            info.Arguments = string.Format(@"/d {0} /s /q", driver_letter);
            Process p = Process.Start(info);
            p.WaitForExit();
            if (p.ExitCode != 0)
            {
                throw new Exception(string.Format("Unmount {0} failed!! error={1}", driver_letter, p.ExitCode));
            }
        }

        public static void printUsage()
        {
            Console.WriteLine(@"DSAux.exe VDisk <MountAll|UnmountAll|Mount|Unmount|Create|Delete>");   
        }

        /// <summary>
        /// Dispatches on args[0]. It returns -1 for no arguments or a wrong argument count, and 0
        /// otherwise, including after printing usage for an unknown verb. Exceptions from the disk
        /// operations are not caught, so in MountAll or UnmountAll the first disk that fails stops
        /// the loop and the exception propagates out.
        /// </summary>
        public static int Run(string[] args)
        {
            if (args.Length == 0)
            {
                printUsage();
                return -1;  // 輸入不正確
            }

            if (args[0] == "MountAll")
            {
                foreach(VDiskProps vd in VDisks)
                {
                    MountDisk(vd.PhyicalPath, vd.DriverLetter);
                }
            }
            else if (args[0] == "UnmountAll")
            {
                foreach (VDiskProps vd in VDisks)
                {
                    UnmountDisk(vd.DriverLetter);
                }
            }
            else if (args[0] == "Create")
            {
                if (args.Length != 4)
                {
                    Console.WriteLine(@"DSAux.exe VDisk Create <dsv_path> <driver_letter> <size_m>");
                    Console.WriteLine(@"DSAux.exe VDisk Create C:\DSVault.dsv R 10240");
                    return -1;
                }
                CreateDisk(args[1], args[2], args[3]);
            }
            else if (args[0] == "Delete")
            {
                if (args.Length != 3)
                {
                    Console.WriteLine(@"DSAux.exe VDisk Delete <dsv_path> <driver_letter>");
                    Console.WriteLine(@"DSAux.exe VDisk Delete C:\DSVault.dsv R");
                    return -1;
                }
                DeleteDisk(args[1], args[2]);
            }
            else if (args[0] == "Mount")
            {
                if (args.Length != 3)
                {
                    Console.WriteLine(@"DSAux.exe VDisk Mount <dsv_path> <driver_letter>");
                    Console.WriteLine(@"DSAux.exe VDisk Mount C:\DSVault.dsv R");
                    return -1;
                }
                MountDisk(args[1], args[2]);
            }
            else if (args[0] == "Unmount")
            {
                if (args.Length != 2)
                {
                    Console.WriteLine(@"DSAux.exe VDisk Unmount <driver_letter>");
                    Console.WriteLine(@"DSAux.exe VDisk Unmount R");
                    return -1;
                }
                UnmountDisk(args[1]);
            }
            else
            {
                printUsage();
            }
            return 0;
        }
    }
}
