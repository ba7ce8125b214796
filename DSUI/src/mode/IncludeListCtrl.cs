/*
 * Keeps the user's working-directory list checked for reachability in the background after login.
 * IncludeListCtrl owns a data-layer list control and starts one CheckAvailableThread at login.
 * That thread gathers the server and user include lists and probes each path with a short-lived
 * CheckExistThread under a timeout. It writes the reachable paths to AvailableList.ini when the
 * set differs from the file. updateList and logout both signal the thread's sleepEvent: the first
 * wakes it for an early recheck, the second ends its loop. checkPathExist runs a single probe
 * behind a cancellable waiting form.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.IO;
using System.Threading;
using DSUI.com.lanmeno.dsclient.ui.system;
using DSLib.com.lanmeno.dslib;
using DSLib.com.lanmeno.dslib.form;
using DSLib.com.lanmeno.dslib.form.include;
using System.Runtime.InteropServices;
using DSUI.com.lanmeno.dsclient.ui.property;
using DSShared.com.lanmeno.dsclient.util;
using DSShared.com.lanmeno.dsclient.property.online;
using DSLib.com.lanmeno.dslib.util;
using DSShared.com.lanmeno.dsclient.property.config;
using GUtilCtrl = DSShared.com.lanmeno.dsclient.util.GUtilCtrl;

namespace DSUI.com.lanmeno.dsclient.ui.mode
{
    /// <summary>
    /// Connects login, logout and online/offline events to the data-layer include list control, and
    /// holds the reference to the background checker.
    /// </summary>
    public class IncludeListCtrl : DSLib.com.lanmeno.dslib.form.include.IIncludeListFormOwner
    {
        #region field

        DSLib.com.lanmeno.dslib.form.include.data.IncludeListCtrl includeListCtrl;

        /// <summary>
        /// Null before the first login and again after logout, so each login starts a new checker
        /// thread.
        /// </summary>
        CheckAvailableThread caThread;

        #endregion

		#region constructor
		
		public IncludeListCtrl()
			: base()
		{
            includeListCtrl = new DSLib.com.lanmeno.dslib.form.include.data.IncludeListCtrl(GUICtrl.getInstance().dsFormLib, this);

            // Changes reported by the data layer come back through updateList, which wakes the
            // background checker.
            includeListCtrl.updateEvent += new DSLib.com.lanmeno.dslib.form.include.data.IncludeListCtrl.UpdateEventHandler(this.updateList);
		}
		
		#endregion

        #region method
        //----------------------------------------------------------
        public void updateList()
        {
            // Before login or after logout there is no checker, so the update is ignored.
            if (caThread != null)
            {
                // isUISet must be set before the event is signalled so the pass it wakes sees it
                // and may show the Windows 8 network-path notice; run clears it after each pass.
                caThread.isUISet = true;
                caThread.sleepEvent.Set();
            }
        }
        
        //----------------------------------------------------------
        public DSLib.com.lanmeno.dslib.DSLibResult checkPathExist(string path)
        {
            // The calling thread blocks in the loop below while the probe runs on another thread,
            // so cancelling is detected only by polling the form's flag.
            WaitingCancelForm waitingForm = GUICtrl.getInstance().dsFormLib.showWaitingCancelForm(
                "檢查路徑(" + path + ")中...");
            waitingForm.CancelImmediate = true;

            CheckExistThread ceThread = new CheckExistThread(path);
            bool isCancel = false;

            try
            {
                GUICtrl.getInstance().newThread(new ThreadStart(ceThread.run)).Start();

                // WaitOne(0) tests the event without blocking and WaitOne(100) caps each wait, so
                // cancel is noticed within about 100 ms; on cancel the probe thread is left
                // running and its result is not used.
                while (!waitingForm.isCancel && !ceThread.checkEvent.WaitOne(0))
                {
                    ceThread.checkEvent.WaitOne(100);
                }

                isCancel = waitingForm.isCancel;
            }
            finally
            {
                GUICtrl.getInstance().dsFormLib.closeWaitingCancelForm(waitingForm);
            }

            // Cancel returns result code 3; otherwise the probe's own result is returned (code 0
            // when the path was found).
            if (isCancel)
                return new DSLib.com.lanmeno.dslib.DSLibResult(3);
            else
                return ceThread.dsLibResult;
        }

        //----------------------------------------------------------
        // DSUI內部呼叫的方法
        public static void initUI()
        {
            GUICtrl.getInstance().mainForm.workDirMI.Enabled = false;
        }

        //----------------------------------------------------------
        // 當登入成功後才會觸發的
        public void setLoginSuccessUI()
        {
            // When the user may not set a personal list, IncludeList.ini is deleted; any failure,
            // such as a missing or locked file, is swallowed.
            if (!ConfigListCtrl.getInstance().isCanSetUserWorkingList())
            {                
                //如果不能設定, 原先就要清光!
                try
                {
                    System.IO.File.Delete(GUtilCtrl.getInstance().getUserSettingPath("IncludeList.ini"));
                }
                catch (Exception) { }
            }

            // Guards against a repeated login event starting a second checker thread.
            if (caThread == null)
            {
                DSDebug.getInstance().logDebug("IncludeListCtrl.setLoginSuccessUI", "start Check Available Thread...");

                caThread = new CheckAvailableThread();

                GUICtrl.getInstance().newThread(new ThreadStart(caThread.run)).Start();
            }
        }

        //----------------------------------------------------------
        // 當登出成功後才會觸發的
        public void setLogoutSuccessUI()
        {
            includeListCtrl.setLogoutSuccessUI();
            
            // isWork is cleared before the event is set so the woken wait sees the stop flag and
            // the loop exits; the thread ends by itself after finishing its current step.
            if (caThread != null)
            {
                caThread.isWork = false;
                caThread.sleepEvent.Set();

                caThread = null;
            }
        }

        #endregion

        #region interface IIncludeListFormOwner

        
        public void online_initLoginInfo()
        {
           
        }

        public void online_Do()
        {
            // Passes true when the user may not set a personal working list.
            includeListCtrl.online_Do(!ConfigListCtrl.getInstance().isCanSetUserWorkingList());
        }

        public void offline_Do()
        {
            // The offline path makes the same call with the same flag as the online path.
            includeListCtrl.online_Do(!ConfigListCtrl.getInstance().isCanSetUserWorkingList());
        }

        #endregion
    }

    //-------------------------------------------------------------------------------------------------
    public class NamePair
    {
        #region field

        public string name;
        public int value;

        #endregion

        #region constructor

        /// <summary>
        /// Splits on '=' and accepts exactly two parts: "a=5" gives ("a", 5), while "a=b=c" or "a"
        /// gives ("", 0); a non-numeric value such as "a=x" makes Convert.ToInt32 throw.
        /// </summary>
        public NamePair(string str)
        {
            string[] temp = str.Split("=".ToCharArray());

            if (temp == null || temp.Length != 2)
            {
                name = "";
                value = 0;
            }
            else
            {
                name = temp[0];
                value = Convert.ToInt32(temp[1]);
            }
        }

        #endregion
    }

    //-------------------------------------------------------------------------------------------------
    public class CheckAvailableThread
    {
        #region field

        /// <summary>
        /// isUISet is raised by updateList and cleared after each pass; isWork is cleared at
        /// logout; isFirst limits the missing-directory notice to the first pass.
        /// </summary>
        public bool isUISet = false;
        public bool isWork = true;

        public bool isFirst = true;

        private string filename;

        private DSLib.com.lanmeno.dslib.form.include.data.IncludeListDataModel dataModel;

        /// <summary>
        /// Manual reset, so once set it stays signalled until run resets it; until then every wait
        /// on it, including readFile's retry delay, returns at once.
        /// </summary>
        public ManualResetEvent sleepEvent = new ManualResetEvent(false);

        #endregion

        #region constructor

        public CheckAvailableThread()
        {
            this.filename = GUtilCtrl.getInstance().getUserSettingPath("AvailableList.ini");
            this.dataModel = new DSLib.com.lanmeno.dslib.form.include.data.IncludeListDataModel(GUICtrl.getInstance().dsFormLib);
        }

        #endregion

        /// <summary>
        /// Compares the list with the file contents as multisets, ignoring order. File [A,B]
        /// against list [B,A] matches and returns false. File [A,A] against list [A,B] fails on the
        /// second removal and returns true. A missing or unopenable file reads as empty, so any
        /// non-empty list counts as changed.
        /// </summary>
        protected bool checkNeedUpdate(List<string> list)
        {
            List<string> workingList = new List<string>();

            this.readFile(workingList);

            if (workingList.Count != list.Count)
                return true;

            if (workingList.Count == 0)
                return false; // 雙方都沒有資料

            List<string> copy = new List<string>();

            foreach (string s in list)
            {
                copy.Add(s);
            }

            foreach (string s in workingList)
            {
                if (copy.Remove(s) == false)
                    return true;
            }

            if (copy.Count != 0)
                return true;
            
            return false; // 兩陣列相同!
        }

        //----------------------------------------------------------
        public void writeFile(List<string> setList, bool isKernelNormalize)
        {
            // Drops duplicates and keeps first-seen order: [A,B,A] becomes [A,B].
            List<string> list = new List<string>();

            foreach (string s in setList)
            {
                if(!list.Contains(s))
                    list.Add(s);
            }

            if (!checkNeedUpdate(list))
                return;

            GUICtrl.getInstance().agent_Debug("[DSUI]發現工作路徑有變動, 進行更新.");

            FileStream fs = null;
            int count = 0;

            // On failure fs stays null. count reaches 11 on the eleventh failed open, so there are
            // at most 11 attempts with 1-second sleeps between them; clearing isWork also ends the
            // loop. FileShare.None makes the open exclusive.
            while (this.isWork)
            {
                try
                {
                    fs = new FileStream(this.filename, FileMode.Create, FileAccess.Write, FileShare.None);
                }
                catch (Exception) 
                {
                }

                if (fs != null)
                    break; // 表示成功!

                count++;

                if (count > 10)
                    break; // 運算超過十次還是不行, 就跳出.

                if (this.isWork)
                    Thread.Sleep(1000);
            }

            if (fs == null)
                return;

            StreamWriter sr = new StreamWriter(fs);

            try
            {
                foreach (string str in list)
                {
                    sr.WriteLine(str);
                }
            }
            finally
            {
                sr.Close();
                fs.Close();
            }

            // Reached only after an actual write. isKernelNormalize is false for run's first
            // unchecked write and true for writes made after checkAvailable.
            GUICtrl.getInstance().eventCtrl.workingDir_writeFile(list, isKernelNormalize);
        }

        //----------------------------------------------------------
        public void readFile(List<string> list)
        {
            // A missing file leaves the caller's list unchanged.
            if (!File.Exists(this.filename))
                return;

            FileStream fs = null;
            int count = 0;

            while (this.isWork)
            {
                try
                {
                    fs = new FileStream(this.filename, FileMode.Open, FileAccess.Read, FileShare.Read);
                }
                catch (Exception) 
                {
                }

                if (fs != null)
                    break; // 表示成功!

                count++;

                if (count > 10)
                    break; // 運算超過十次還是不行, 就跳出.

                if (this.isWork)
                    this.sleepEvent.WaitOne(1000);
            }

            if (fs == null)
                return;

            StreamReader sr = new StreamReader(fs);

            try
            {
                string line = sr.ReadLine();

                while (line != null)
                {                    
                    list.Add(line);
                    
                    line = sr.ReadLine();
                }
            }
            finally
            {
                sr.Close();
                fs.Close();
            }

        }

        //----------------------------------------------------------
        public void prepareList(List<string> list)
        {
            // Server entries go first, then user entries. Environment variables are expanded, so
            // %USERPROFILE%\Docs becomes the full profile path. Duplicates are kept here and
            // removed later by writeFile.
            this.dataModel.readServerIncludeList();
            this.dataModel.readIncludeList();

            foreach (string s in this.dataModel.serverIncludeList)
            {
                string path = Environment.ExpandEnvironmentVariables(s);

                list.Add(path);
            }

            foreach (string s in this.dataModel.includeList)
            {
                string path = Environment.ExpandEnvironmentVariables(s);

                list.Add(path);
            }

            GUICtrl.getInstance().eventCtrl.workingDir_prepareList(list);
        }

        //----------------------------------------------------------
        
        public void checkAvailable(List<string> list)
        {
            bool isNetworkPath = false;
            bool isNotExist = false;

            List<string> availableList = new List<string>();

            foreach (string s in list)
            {
                // Wildcard paths are never probed and always count as available.
                if (this.dataModel.isWildCharPath(s))
                {
                    availableList.Add(s);
                    continue;
                }

                CheckExistThread ceThread = new CheckExistThread(s);

                Thread thread = GUICtrl.getInstance().newThread(new ThreadStart(ceThread.run));
                thread.Start();

                // Waits up to init_PingTimeOut for the probe, then aborts it. If the wait timed
                // out, isExist is still false and the path counts as missing.
                ceThread.checkEvent.WaitOne(DSSettingCtrl.getInstance().init_PingTimeOut);
                thread.Abort();

                if (ceThread.isExist)
                {
                    availableList.Add(s);
                }
                else
                {
                    isNotExist = true;

                    // Tracks whether any missing path was probed as a network path, for the
                    // Windows 8 notice below.
                    if (ceThread.isNetworkPath)
                        isNetworkPath = true;
                }
            }

            // Writes only the reachable subset; the file is rewritten only when that set changed.
            writeFile(availableList, true);

            // The missing-directory notice appears at most once per checker thread, that is once
            // per login.
            if (this.isFirst)
            {
                this.isFirst = false;
                
                if (isNotExist)
                {
                    DirNotFound_TaskbarMsg msg = new DirNotFound_TaskbarMsg(GUICtrl.getInstance().dsFormLib);

                    msg.title = GUICtrl.getInstance().getResString("SystemMsg_Title");
                    msg.content = GUICtrl.getInstance().getResString("InfoMsg_IncludeListCtrl_Msg1");

                    GUICtrl.getInstance().dsFormLib.showTaskbarMsg(msg);
                }
            }

            // Shown on Windows 8 only when this pass was triggered through updateList and at least
            // one missing path was probed as a network path.
            if (isUISet && SystemCtrl.getInstance().isWin8OS() && isNetworkPath)
            {
                DirNotFound_TaskbarMsg msg = new DirNotFound_TaskbarMsg(GUICtrl.getInstance().dsFormLib);

                msg.title = GUICtrl.getInstance().getResString("SystemMsg_Title");
                msg.content = GUICtrl.getInstance().getResString("InfoMsg_IncludeListCtrl_Msg2");

                GUICtrl.getInstance().dsFormLib.showTaskbarMsg(msg);
            }
        }

        //----------------------------------------------------------
        public void run()
        {
            // Order: replay the previous file to the event controller, build the current list,
            // write it without probing, then start the periodic probe loop.
            List<string> oldAvailableList = new List<string>();

            this.readFile(oldAvailableList); // 先讀取舊檔案, 如果有的話....

            GUICtrl.getInstance().eventCtrl.workingDir_firest_ReloadOldAvailableList(oldAvailableList);

            List<string> list = new List<string>();

            prepareList(list);

            writeFile(list, false);

            while (this.isWork)
            {
                checkAvailable(list);

                // '要設定為false'是為了知道背景的check thread是執行了幾次
                isUISet = false;

                if (this.isWork)
                {
                    //隔60秒(一分鐘)去跑一次
                    sleepEvent.WaitOne(1000 * 60);
                }

                if (this.isWork)
                {
                    // Re-arms the event so the next wait actually blocks.
                    sleepEvent.Reset();
                }

                if (this.isWork)
                {
                    //重新跑一次prepare, 偵測workdir 列表是否有變動.
                    list.Clear();

                    // Rebuilding the list picks up edits to the server or user include lists.
                    prepareList(list);

                }
            }
        }
    }

    //-------------------------------------------------------------------------------------------------
    public class CheckExistThread
    {
        #region field

        /// <summary>
        /// Starts as result code 0; the probe replaces it on failure or exception.
        /// </summary>
        public DSLib.com.lanmeno.dslib.DSLibResult dsLibResult = null;

        public bool isNetworkPath = false;

        public string path;

        public bool isExist = false;

        /// <summary>
        /// Set on both the normal and the exception path so waiters wake either way.
        /// </summary>
        public ManualResetEvent checkEvent = new ManualResetEvent(false);

        #endregion

        #region constructor

        public CheckExistThread(string p)
        {
            this.path = p;
            this.dsLibResult = new DSLib.com.lanmeno.dslib.DSLibResult(0);
        }

        #endregion

        #region method

        public void run()
        {
            try
            {
                // A leading double backslash marks a UNC path such as \\server\share, which goes
                // straight to the network check.
                if (path.StartsWith("\\\\"))
                {
                    isExist = networkExist(path);
                }
                else
                {
                    isExist = pathExist(path);
                }

                this.checkEvent.Set();
            }
            catch (System.Exception ex)
            {
                this.dsLibResult = new DSLib.com.lanmeno.dslib.DSLibResult(ex);
                this.isExist = false;
                this.checkEvent.Set();
            }
        }

        [DllImport("mpr.dll")]
        private static extern UInt32 WNetGetConnection(string lpLocalName, StringBuilder lpRemoteName, ref Int32 lpnLength);
        /// <summary>
        /// Maps a local drive name such as "Z:" to its remote name through mpr.dll. The return code
        /// is ignored, and an empty buffer yields null.
        /// </summary>
        public string GetUNCPath2(string driveName) {
        Int32 pathLength = 1024; //Length of the path.
        StringBuilder uncPath = new StringBuilder(pathLength);
        WNetGetConnection(driveName, uncPath, ref pathLength);
        return uncPath.Length > 0 ? uncPath.ToString() : null;
        }
        //----------------------------------------------------------
        public bool pathExist(string path)
        {
            string driveUNCPath = null;

            try
            {
                // 先嚐試是否為網路磁碟機
                DirectoryInfo folder = new DirectoryInfo(path);
                // The drive type is read from the path's root, so a mapped network drive is
                // checked through its UNC name instead of Directory.Exists.
                DriveInfo drive = new DriveInfo(folder.Root.ToString());

                if (drive.DriveType.ToString() == "Network")
                {
                    // Substring(0, 2) keeps "Z:" from a root such as "Z:\".
                    driveUNCPath = this.GetUNCPath2(folder.Root.ToString().Substring(0, 2));

                    if (driveUNCPath != null)
                    {
                        return networkExist(driveUNCPath);
                    }
                    
                    this.dsLibResult = new DSLib.com.lanmeno.dslib.DSLibResult(1, "網路磁碟機無法對應出正確的網路資源路徑.(請用 net use 確認該網路磁碟機狀況)");

                    return false;
                }
            }
            catch (System.Exception ex)
            {
                // Failures such as an invalid path string or an unreadable drive produce false,
                // with the exception kept as the result.
                this.dsLibResult = new DSLib.com.lanmeno.dslib.DSLibResult(ex);
                DSDebug.getInstance().logDebug("IncludeListCtrl", "call pathExist(" + path + ")");
                DSDebug.getInstance().logDebug("IncludeListCtrl", ex.ToString());

                return false;
            }
            
            // Reached only for non-network drives.
            if (Directory.Exists(path))
            {
                this.dsLibResult = new DSLib.com.lanmeno.dslib.DSLibResult(0);

                return true;
            }

            this.dsLibResult = new DSLib.com.lanmeno.dslib.DSLibResult(1,
                "Directory.Exists(" + path + ") return not exist.");

            return false;
        }

        //----------------------------------------------------------
        
        public bool networkExist(string path)
        {
            // Marked before the check, so a network path that fails still counts as a network path
            // in checkAvailable.
            this.isNetworkPath = true;

            this.dsLibResult = SystemCtrl.getInstance().platform.check_networkWorkingPathExist(path);

            // Result code 0 from the platform check means the path exists.
            if (this.dsLibResult.result == 0)
                return true;
            else
                return false;
        }

        #endregion
    }

    //------------------------------------------------------------------------------
    public class DirNotFound_TaskbarMsg : TaskbarNotifierMsg
    {
        #region constructor

        public DirNotFound_TaskbarMsg(DSLib.com.lanmeno.dslib.DSFormLib lib)
            : base(lib)
        {
        }

        #endregion

        #region method

        /// <summary>
        /// Clicking the notice opens the working-directory setup.
        /// </summary>
        public override void msgClick()
        {
            GUICtrl.getInstance().menuSetWorkDir();
        }

        #endregion
    }
}
