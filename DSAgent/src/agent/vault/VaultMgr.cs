/*
 * Tracks protected vault locations and the vault explorer processes in the current session, and
 * pushes protection rules into the native DSVault layer through DSClibInterface. loadVault fills
 * vaultList from virtual disks, file-server vaults, configured vault paths and the Office cache
 * folder, registering entries natively as it goes. setPolicyToDSVault replaces the native
 * secure-application list with the server policy. startVault and stopVault mount and unmount
 * virtual disks through DSAux.exe around the lifetime of the monitoring thread, and vExploerTable
 * records the running vault explorers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;

using DSShared.com.lanmeno.dsclient.sharpCUtil;
using DSShared.com.lanmeno.dsclient.shell;
using DSAgent.com.lanmeno.dsclient.debug;
using DSShared.com.lanmeno.dsclient.property.ds;
using DSShared.com.lanmeno.dsclient.util;
using System.IO;
using DSShared.com.lanmeno.dsclient.exception;
using DSShared.com.lanmeno.dsclient.property.config;

using DSAgent.com.lanmeno.dsclient.agent;
using DSAgent.com.lanmeno.dsclient.agent.platform;
using DSShared.com.lanmeno.dsclient.vault;
using DSShared.com.lanmeno.dsclient.sessionfile;
using System.Diagnostics;
using DSShared.com.lanmeno.dsclient.device;

using DSAgent.com.lanmeno.dsclient.agent.mode;
using ClientStub_CSharp;



namespace DSAgent.com.lanmeno.dsclient.agent.vault
{
    public class VaultMgr
    {
        
        public DriveDetector driveDetector;
        public VaultListCtrl vaultListCtrl;
        public List<Vault> vaultList;

        /// <summary>
        /// Keys are process ids converted to strings (pid + ""), so every lookup, insert and
        /// removal must use that string form; an int key would never match.
        /// </summary>
        public Hashtable vExploerTable;

        public CheckVaultKernalAliveThread cvkaThread;

        public object vaultExplorerLock = new object();


        public VaultMgr()
        {
            vaultList = new List<Vault>();
            vaultListCtrl = new VaultListCtrl(this);
            vExploerTable = new System.Collections.Hashtable();
            driveDetector = new DriveDetector();
        }

        public void dump()
        {
            DebugConsole.debug(DebugConsole.debugColor, "VaultList Count:" + vaultList.Count);
            for (int i = 0; i < vaultList.Count; i++)
            {
                // Vaults backed by a virtual disk file show the file after the path; the rest show
                // only the path.
                if (vaultList[i].vhdFile != null && vaultList[i].vhdFile != "")
                {
                    DebugConsole.debug(DebugConsole.debugColor, i + ". " + vaultList[i].path + " - " + vaultList[i].vhdFile);
                }
                else
                {
                    DebugConsole.debug(DebugConsole.debugColor, i + ". " + vaultList[i].path);
                }
            }
            DebugConsole.debug(DebugConsole.debugColor, "");


            DebugConsole.debug(DebugConsole.debugColor, "VaultExplorer Count:" + vExploerTable.Count);
            int iealive = 0;
            foreach (VaultExplorer ie in vExploerTable.Values)
            {
                DebugConsole.debug(DebugConsole.debugColor, iealive++ + ". " + ie.proc.Id);
            }
            DebugConsole.debug(DebugConsole.debugColor, "");

        }

        public void setPolicyToDSVault()
        {
            Logger.getInstance().logMsg("[VaultMgr] set the policy to the DSVault.");
            Logger.getInstance().logMsg("[VaultMgr] DSVault_SecuAppsClear()");
            DSClibInterface.getInstance().DSVault_SecuAppsClear(); // 清Policy

            try
            {
                // The native list was already cleared above, so with no server policy or an empty
                // policy list the DSVault layer ends up with no secure applications.
                if (AgentMgr.getInstance().policyMgr.serverPolicy != null && AgentMgr.getInstance().policyMgr.serverPolicy.Policys != null && AgentMgr.getInstance().policyMgr.serverPolicy.Policys.Length > 0)
                {
                    Hashtable applicationNameTable = new Hashtable();

                    foreach (SecurityPolicy p in AgentMgr.getInstance().policyMgr.serverPolicy.Policys)
                    {
                        String name = p.ApplicationName.Substring(2);// 開頭兩個字元為@ "@apps名稱"，需把"@"拿掉 

                        Logger.getInstance().logMsg("[VaultMgr] DSVault_SecuAppsAdd({0})", name);
                        DSClibInterface.getInstance().DSVault_SecuAppsAdd(name);

                        // Names are stored lowercased so the process scan below matches regardless
                        // of case. A name shorter than two characters makes Substring throw, and
                        // the catch then ends the whole update with only the names added so far.
                        applicationNameTable[name.ToLower()] = name;
                    }


                    // Fixed @ 2019.7.18 當 DSLoader 啟動慢時, 可能會導致 vault explorer 無法取的 user policy 設定。
                    // 因此需調整將當下 session 已啟動的 application 取出, 並直接設定到 DSVault.dll。
                    foreach (Process p in Process.GetProcesses())
                    {
                        // ProcessName has no extension, so it is lowercased and given .exe before
                        // the lookup; a process named Editor is checked as editor.exe. Each
                        // running process that matches has its id registered.
                        String name = p.ProcessName.ToLower() + ".exe";
                        if (!applicationNameTable.ContainsKey(name))
                            continue;

                        Logger.getInstance().logMsg("[VaultMgr] DSVault_SecuPidAdd({0}) - [{1}]", p.Id, name);
                        DSClibInterface.getInstance().DSVault_SecuPidAdd(p.Id);
                    }
                }


            }
            catch (Exception e)
            {
                Logger.getInstance().logException(e);
            }



        }

        public void cleanDSVaultPolicy() {
            DSClibInterface.getInstance().DSVault_SecuAppsClear(); // 清Policy
        }

        public void loadVault()
        {
            // Registers the agent's own process id with the native layer before any vault is
            // loaded.
            int ret = DSClibInterface.getInstance().DSVault_SecuPidAdd(System.Diagnostics.Process.GetCurrentProcess().Id);
            Logger.getInstance().logMsg("[DSAgent] [VaultMgr] DSVault_SecuPidAdd(" + System.Diagnostics.Process.GetCurrentProcess().Id + ") - ret:" + ret);

            // Drive arrival and removal are forwarded to vaultListCtrl. A second loadVault call
            // would subscribe again and deliver each event twice.
            driveDetector.DeviceArrived += new DriveDetectorEventHandler(vaultListCtrl.OnDriveArrived);
            driveDetector.DeviceRemoved += new DriveDetectorEventHandler(vaultListCtrl.OnDriveRemoved);


            try
            {
                // A failure while enumerating virtual disks is logged and skipped, so the
                // remaining vault sources still load.
                VDiskCtrl vcc = new VDiskCtrl();
                foreach (Vault v in vcc.vdiskList)
                {
                    vaultList.Add(v);
                }
            }
            catch (Exception e)
            {
                Logger.getInstance().logException(e);
            }

            // The native IP list is cleared before file-server vaults are added, so it holds only
            // the current configuration.
            ret = DSClibInterface.getInstance().DSVault_ProtectIPsClear();
            Logger.getInstance().logMsg("[DSAgent] [VaultMgr] DSVault_ProtectIPsClear() - ret:" + ret);

            foreach (FSVault fv in FileServerVaultListCtrl.getInstance().fsVaultList)
            {
                Vault v = new Vault();
                v.path = fv.path;
                v.lowPath = v.path.ToLower();
                // Every file-server vault joins vaultList, but only UNC paths are also sent to the
                // native IP list.
                vaultList.Add(v);
                dsvault_ProtectIPsAdd(v);
            }

            // The native path list is also emptied first. Configured vaults enter vaultList even
            // when their folder is missing, but only existing folders are registered natively.
            dsvault_ProtectPathsClear();

            foreach (FSVault fv in DSShared.com.lanmeno.dsclient.property.config.VaultListCtrl.getInstance().fsVaultList)
            {
                Vault v = new Vault();
                v.path = fv.path;
                v.lowPath = v.path.ToLower();
                vaultList.Add(v);
                dsvault_ProtectPathsAdd(v);
            }


            string ietempFolder = Environment.GetFolderPath(Environment.SpecialFolder.InternetCache);
            Vault newV = new Vault();
            // The Content.MSO folder under the Internet cache is always treated as a vault,
            // without native path registration.
            newV.path = ietempFolder + @"\Content.MSO";
            newV.lowPath = newV.path.ToLower();// new add 2019.3.26
            vaultList.Add(newV);


            // Written only after all sources are merged, so the list reflects every vault gathered
            // above.
            vaultListCtrl.writeAvailableVaultList();

        }

        private void dsvault_ProtectIPsAdd(Vault vault)
        {
            if (!vault.path.StartsWith(@"\\"))// UNC Path.
                return;
            
            // Drops the two leading backslashes, so \\server\share is registered as server\share.
            int ret = DSClibInterface.getInstance().DSVault_ProtectIPsAdd(vault.path.Substring(2));
            Logger.getInstance().logMsg("[DSAgent] [VaultMgr] DSVault_ProtectIPsAdd(" + vault.path.Substring(2) + ") - ret:" + ret);
        }

        private void dsvault_ProtectPathsClear()
        {
            int ret = DSClibInterface.getInstance().DSVault_ProtectPathClear();
            Logger.getInstance().logMsg("[DSAgent] [VaultMgr] DSVault_ProtectPathClear() - ret:" + ret);
        }

        private void dsvault_ProtectPathsAdd(Vault vault)
        {
            if (!Directory.Exists(vault.path))
            {
                Logger.getInstance().logMsg("[DSAgent] [VaultMgr] path not exist, don't DSVault_ProtectPathAdd(). ("+vault.path+")");
                return;
            }

            int ret = DSClibInterface.getInstance().DSVault_ProtectPathAdd(vault.path);
            Logger.getInstance().logMsg("[DSAgent] [VaultMgr] DSVault_ProtectPathAdd(" + vault.path + ") - ret:" + ret);
        }


        /**
         * 啟動時要做的動作
         */
        public void startVault()
        {
            try
            {
                SessionFileMgr.getInstance(AgentMgr.getInstance().uiMode.getUIMode()).startProcess("DSAux.exe", "VDisk MountAll");
            }
            catch (Exception e)
            {
                Logger.getInstance().logMsg("啟動 DSAux.exe 失敗, VDisk Mount Error.");
                Logger.getInstance().logException(e);
            }

            // The monitoring thread starts only outside debug mode and not on the PC_XP platform;
            // stopVault allows for it never having been created.
            if (!AgentMgr.getInstance().dsSettingCtrl.isDebug() && !(PlatformCtrl.getInstance() is PC_XP) )
            {
                // 啟動線程監控是否有存取 vault. 如有則關閉該項存取的程序。
                cvkaThread = new CheckVaultKernalAliveThread();
                cvkaThread.start();
            }
        }

        /**
         * 結束時要做的動作
         */
        public void stopVault()
        {
            // 終止線程
            if (cvkaThread != null)
                cvkaThread.stop();

            // 終止 vaultExplorer
            killAllVaultExplorer();

            // vdisk 卸除
            try
            {
                // Unmounting comes last, after the thread is stopped and the explorers are killed.
                SessionFileMgr.getInstance(AgentMgr.getInstance().uiMode.getUIMode()).startProcess("DSAux.exe", "VDisk UnmountAll");
            }
            catch (Exception e)
            {
                Logger.getInstance().logMsg("啟動 DSAux.exe 失敗, VDisk Unmount Error.");
                Logger.getInstance().logException(e);
            }

        }


        public void killAllVaultExplorer()
        {
            foreach (VaultExplorer ve in this.vExploerTable.Values)
            {
                Logger.getInstance().logMsg("[VaultMgr] 強制停止 VaultExplorer. (PID:" + ve.proc.Id + ")");
                try
                {
                    ve.proc.Kill();
                }
                catch (Exception e)
                {
                    Logger.getInstance().logException(e);
                }
            }

            // The table is cleared even when some Kill calls fail, so those processes are no
            // longer tracked.
            vExploerTable.Clear();
        }


        public VaultExplorer isVaultExplorer(int pid)
        {
            // Returns null when the pid is not tracked.
            return vExploerTable[pid + ""] as VaultExplorer;
        }


        public VaultExplorer event_VaultExplorerStarted(int pid)
        {
            if (!AgentMgr.getInstance().uiMode.isSupportVault())
            {
                DebugConsole.debug("[VaultMgr] 不為 Vault Mode, 不支援 vault explorer.");
                return null;
            }

            // An already tracked pid returns its existing entry. A new entry is added only if
            // GetProcessById succeeds, and a process that has already exited yields null.
            VaultExplorer ve = vExploerTable[pid + ""] as VaultExplorer;
            if (ve == null)
            {
                try
                {
                    ve = new VaultExplorer();
                    ve.proc = Process.GetProcessById(pid);

                    vExploerTable[pid + ""] = ve;
                }
                catch (Exception e)
                {
                    DebugConsole.writeException(e);
                    ve = null;
                }

            }


            DebugConsole.debug("[VaultMgr] 啟動 VaultExplorer. (pid:" + pid + ")");

            return ve;
        }


        public void event_VaultExplorerStopted(VaultExplorer ve)
        {
            DebugConsole.debug("[VaultMgr] 結束 VaultExplorer. (pid:" + ve.proc.Id + ")");

            // Removal builds the key from the entry's own process id, the same string form used
            // when it was added.
            vExploerTable.Remove(ve.proc.Id + "");
        }


        public void stopVaultExplorer(int pid)
        {
            VaultExplorer ve = isVaultExplorer(pid);
            if (ve != null)
            {
                event_VaultExplorerStopted(ve);
            }
        }


        public int startVaultExplorer(bool isForeStart, String cmd, String args)
        {
            try
            {
                ProcessStartInfo info = new ProcessStartInfo();

                info.FileName = cmd;
                if(AgentMgr.getInstance().uiMode.isSupportVault())
                {
                    // Outside vault mode the command is started with no arguments.
                    info.Arguments = args;
                }

                Process.Start(info);

                // Returns 0 once the process is started and -1 after any failure, which is logged.
                // The started process is not added to vExploerTable here.
                return 0;

            }
            catch (Exception e)
            {
                Logger.getInstance().logException(e);

                DebugConsole.writeException(e);
                DebugConsole.debug(DebugConsole.debugColor, "[錯誤] 啟動 {0} {1} 失敗.", cmd, args);

                return -1;
            }
        }

    }

}
