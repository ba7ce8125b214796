using System;
using System.Collections.Generic;
using Microsoft.Win32;
using System.IO;
using LorviTo;


namespace DSAux
{
    internal class DSCleaner
    {
        private static string mDSHome = null;
        public static string DSHome
        {
            get
            {
                if (mDSHome == null)
                {
                    if (Environment.GetEnvironmentVariable("PROCESSOR_ARCHITECTURE") == "AMD64")
                    {
                        mDSHome = Environment.ExpandEnvironmentVariables(@"%ProgramFiles(x86)%\D-Security");
                    }
                    else
                    {
                        mDSHome = Environment.ExpandEnvironmentVariables(@"%ProgramFiles%\D-Security");
                    }
                }
                return mDSHome;
            }
        }

        /*
         *  Remove one file
         */
        private static void RemoveFile(string file)
        {
            try
            {
                if (File.Exists(file))
                {
                    Console.WriteLine("Delete File {0}", file);
                    File.Delete(file);
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
            }
        }

        /*
         *  Remove the file.
         */
        private static void RemoveFiles()
        {
            try
            {
                string[] files = new string[]{
                    Environment.ExpandEnvironmentVariables(@"%windir%\System32\OsrDsManager.sys"),
                    Environment.ExpandEnvironmentVariables(@"%windir%\System32\OsrDMK.sys"),
                    Environment.ExpandEnvironmentVariables(@"%windir%\System32\OsrDisk.sys"),
                    Environment.ExpandEnvironmentVariables(@"%windir%\System32\OsrDt.sys")
                };

                foreach (string file in files)
                {
                    RemoveFile(file);
                }

                if (Directory.Exists(DSHome))
                {
                    Console.WriteLine("Delete Directory {0} (recursive).", DSHome);
                    try
                    {
                        Directory.Delete(DSHome, true);
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine(e.Message);
                    }
                }

            }
            catch (Exception e)
            {
                Console.WriteLine(e);
            }
        }

        /// <summary>
        /// Lists the registered ClassIds beginning with {97189845-0001
        /// </summary>
        /// <returns></returns>
        private static string[] listClassIds()
        {
            List<string> classids = new List<string>();

            RegistryKey registry = Registry.ClassesRoot.OpenSubKey(@"CLSID");
            string[] names = registry.GetSubKeyNames();

            foreach (string name in names)
            {
                if ((name.IndexOf(@"{97189845-0001") == 0))
                {
                    classids.Add(@"CLSID\" + name);
                }
            }

            registry.Close();

            return classids.ToArray();
        }

        private static bool IsKeyExist(RegistryKey key, string path)
        {
            try
            {
                RegistryKey test = key.OpenSubKey(path);
                test.Close();
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Remove one registry
        /// </summary>
        /// <param name="path"></param>
        private static void RemoveReg(RegistryKey key, string path)
        {
            try
            {
                if (IsKeyExist(key, path))
                {
                    Console.WriteLine("Remove Registry {0}", path);
                    key.DeleteSubKeyTree(path);
                }
                    
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
            }
        }

        /// <summary>
        /// Find and remove useless registry/shell extensions
        /// </summary>
        private static void RemoveRegs()
        {
            try
            {
                string[] regNames = new string[]{
                    @"SYSTEM\CurrentControlSet\Services\OsrDmk",
                    @"SYSTEM\CurrentControlSet\Services\OsrDmkDisk",
                    @"SYSTEM\CurrentControlSet\Services\OsrDs",
                    @"SYSTEM\CurrentControlSet\Services\OsrDt",
                };

                foreach (string regName in regNames)
                {
                    RemoveReg(Registry.LocalMachine, regName);
                }

                string[] localMachineNames = new string[]{
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\ShellIconOverlayIdentifiers\_WjfsIcon1",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\ShellIconOverlayIdentifiers\_WjfsIcon2"
                };

                foreach (string name in localMachineNames)
                {
                    RemoveReg(Registry.LocalMachine, name);
                }

                string[] classesRootNames = new string[]{
                    @"*\shellex\ContextMenuHandlers\BelroVio",
                    @"Directory\shellex\ContextMenuHandlers\BelroVio",
                    @"Folder\shellex\ContextMenuHandlers\BelroVio"
                };

                foreach (string name in classesRootNames)
                {
                    RemoveReg(Registry.ClassesRoot, name);
                }

                //Remove ClassIds{}
                string[] result = listClassIds();
                foreach (string path in result)
                {
                    RemoveReg(Registry.ClassesRoot, path);
                }

            }
            catch (Exception e)
            {
                Console.WriteLine(e);
            }
        }

        /// <summary>
        /// Remove Gac
        /// </summary>
        /// <param name="gac"></param>
        private static void RemoveGac(string gac)
        {
            try
            {
                Console.WriteLine("Remove GAC {0}", gac);
                GACTool.RemoveAssemblyFromCache(gac);
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
            }
        }

        public static void RemoveGacs()
        {
            string[] gacs = new string[]{
                "ClientStub_CSharp",
                "D-Interface",
                "MINOZA",
                "SecuAPI",
                "LorviTo",
                "DSVBAux",
                "ISharpCode.SharpZipLib"
            };

            foreach (string gac in gacs)
            {
                RemoveGac(gac);
            }
        }

        /// <summary>
        /// Run the installed uninstall program silently
        /// </summary>
        private static void ExecuteUninstall()
        {
            string file = string.Format(@"{0}\unins000.exe", DSHome);

            if (File.Exists(file))
            {
                System.Diagnostics.Process p =
                    System.Diagnostics.Process.Start(file, "/VERYSILENT /NORESTART");
                p.WaitForExit();
            }
        }

        /// <summary>
        /// Uninstall the product and remove what is left of it
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        public static int Run(string[] args)
        {            
            try
            {
                //In first, execute UI uninstall program
                ExecuteUninstall(); 

                // Low Level DS Remover
                RemoveGacs();
                RemoveFiles();
                RemoveRegs();
                Console.WriteLine("{0} Remove Success.", DSRuntime.ProductName);
                return 0;
           }
            catch (Exception e)
            {
                Console.WriteLine(e); 
                return -1;
            }
        }
    }
}
