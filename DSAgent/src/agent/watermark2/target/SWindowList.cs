/*
 * Builds a snapshot of target windows for one scan and compares it with the previous snapshot to
 * decide whether watermarks must be redrawn. Scanning feeds windows in through SCP_CheckMainWnd,
 * addWnd and addMainWnd. prepareSWList then splits the collected windows into a foreground group
 * and a background group, and setSWInfo and updateSWInfo compute or carry over the watermark info
 * of each main window. The isBackChange, isForeChange and isForeWatermarkChange checks compare two
 * such snapshots. SWindowList forwards most calls to the level on top of its stack, while
 * updateSWInfo pairs every level; SWInfo holds one main window's access value and watermark list
 * and lazily builds its paint objects.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DSAgent.com.lanmeno.dsclient.agent.policy;
using DSAgent.com.lanmeno.dsclient.agent.util;
using DSAgent.com.lanmeno.dsclient.agent.watermark2.wnd;
using System.Management;
using DSAgent.com.lanmeno.dsclient.agent.mode;
using DSAgent.com.lanmeno.dsclient.debug;
using DSAgent.com.lanmeno.dsclient.agent.watermark.mark;
using ClientStub_CSharp;
using DSShared.com.lanmeno.dsclient.property.config;

namespace DSAgent.com.lanmeno.dsclient.agent.watermark2.target
{
    public class SWindowList
    {
        /// <summary>
        /// The constructor pushes one level, so TopLevel can be read right after construction;
        /// Stack.Peek throws InvalidOperationException on an empty stack.
        /// </summary>
        public Stack<SWindowList_StackLevel> listStack = new Stack<SWindowList_StackLevel>();

        public SWindowList_StackLevel TopLevel
        {
            get
            {
                return listStack.Peek();
            }
        }

        public SWindowList()
        {
            SWindowList_StackLevel level = new SWindowList_StackLevel(this);
            listStack.Push(level);
        }

        public SWInfo getSWInfoByMainWnd(IntPtr mainWnd)
        {
            return TopLevel.getSWInfoByMainWnd(mainWnd);
        }

        public void dumpTargetWindow()
        {
            TopLevel.dumpTargetWindow();
        }

        public void dumpTargetWindow(DumpFile dumpFile)
        {
            TopLevel.dumpTargetWindow(dumpFile);
        }

        public void dumpForeWnd()
        {
            TopLevel.dumpForeWnd();
        }

        public void prepareSWList()
        {
            TopLevel.prepareSWList();
        }

        public void setSWInfo()
        {
            TopLevel.setSWInfo();
        }

        public void updateSWInfo(SWindowList oldList)
        {
            // Stack.ToArray returns levels top first, so index i pairs the i-th level from the top
            // of each list; levels of this list deeper than oldList are skipped.
            SWindowList_StackLevel[] thisArr = this.listStack.ToArray();
            SWindowList_StackLevel[] oldArr = oldList.listStack.ToArray();
            for (int i = 0; i < thisArr.Length; i++)
            {
                SWindowList_StackLevel level2 = null;
                if (oldArr.Length > i)
                {
                    level2 = oldArr[i];
                }
                if (level2 == null)
                {
                    continue;
                }
                thisArr[i].updateSWInfo(level2);
            }
        }

        public bool isBackChange(SWindowList list)
        {
            return this.TopLevel.isBackChange(list.TopLevel);
        }

        public bool isForeChange(SWindowList list)
        {
            return this.TopLevel.isForeChange(list.TopLevel);
        }

        public bool isForeWatermarkChange(SWindowList list, bool isBackChange, bool isForeChange)
        {
            return this.TopLevel.isForeWatermarkChange(list.TopLevel, isBackChange, isForeChange);
        }

        public bool needDetectScreenWatermark()
        {
            return this.TopLevel.needDetectScreenWatermark();
        }

        public void SCP_CheckMainWnd(MainWindowScanner mwScanner, SWProcess targetProcess, ArrayList checkList, IntPtr mainWnd, int zOrder)
        {
            this.TopLevel.SCP_CheckMainWnd(mwScanner, targetProcess, checkList, mainWnd, zOrder);
        }

        public void addWnd(IntPtr wnd, int zOrder)
        {
            this.TopLevel.addWnd(wnd, zOrder);
        }

        public void addMainWnd(SWProcess targetProcess, SWMain swMain)
        {
            this.TopLevel.addMainWnd(targetProcess, swMain);
        }

    }

    public class SWindowList_StackLevel
    {
        /// <summary>
        /// Keyed by the process id from swPolicyProcess.getProcessID(), holding one SWProcess per
        /// id.
        /// </summary>
        public Hashtable swProcessTable = new Hashtable();
        /// <summary>
        /// Keyed by main window handle (IntPtr); used by getSWInfoByMainWnd and to match the same
        /// window across two snapshots.
        /// </summary>
        public Hashtable allMainTable = new Hashtable();
        public List<SWMain> allMainList = new List<SWMain>();
        /// <summary>
        /// Every added window, main or plain, in order of addition; prepareSWList walks it in this
        /// order.
        /// </summary>
        public List<SWWnd> allWndList = new List<SWWnd>();
        public List<SWWnd> foreWndList = new List<SWWnd>();
        public List<SWMain> foreMainList = new List<SWMain>();
        public List<SWWnd> backWndList = new List<SWWnd>();
        public List<SWMain> backMainList = new List<SWMain>();
        public Boolean needSWFloatingWindow = false;
        /// <summary>
        /// Set to the first main window flagged isSWProcessForeMainWnd; it marks where the
        /// foreground group ends.
        /// </summary>
        public SWMain foreSWMain;
        /// <summary>
        /// The last main window placed in the back list, which prepareSWList_TruncateTail trims to.
        /// </summary>
        public SWMain backSWMain;
        private SWindowList swList;

        public SWindowList_StackLevel(SWindowList list)
        {
            swList = list;
        }

        public SWInfo getSWInfoByMainWnd(IntPtr mainWnd)
        {
            // The Hashtable indexer yields null for a missing key, so an unknown handle returns
            // null instead of throwing.
            SWMain swMain = (SWMain)allMainTable[mainWnd];
            if (swMain == null)
            {
                return null;
            }
            return swMain.getSWInfo();
        }

        public void dumpTargetWindow()
        {
            foreach (DictionaryEntry enu in this.swProcessTable)
            {
                (enu.Value as SWProcess).dumpTargetWindow();
                DebugConsole.debug(DebugConsole.debugColor, "");
            }
        }

        public void dumpTargetWindow(DumpFile dumpFile)
        {
            foreach (DictionaryEntry enu in this.swProcessTable)
            {
                (enu.Value as SWProcess).dumpTargetWindow(dumpFile);
                dumpFile.dumpMsg("");
            }
        }

        public void dumpForeWnd()
        {
            foreach (SWWnd wnd in this.foreWndList)
            {
                wnd.dumpTargetWindow();
            }
        }

        /// <summary>
        /// Floating windows count only when a non-CysatoFrame main window needs them and they are
        /// not filtered as hidden.
        /// </summary>
        public void prepareSWList_Fore(SWWnd wnd)
        {
            // Floating windows only ever enter foreWndList; they never reach foreMainList and
            // can't end the foreground group.
            if (wnd.getWndType() == SWType.SWTYPE_FLOATING)
            {
                if (this.needSWFloatingWindow)
                {
                    if (!wnd.isFilterByFilterHiddenWndList())
                    {
                        this.foreWndList.Add(wnd);
                    }
                }
            }
            else
            {
                // Non-floating entries are expected to be SWMain instances, because
                // isSWProcessForeMainWnd is read from the cast result.
                SWMain mainWnd = wnd as SWMain;
                this.foreWndList.Add(wnd);
                this.foreMainList.Add(mainWnd);
                if (mainWnd.isSWProcessForeMainWnd)
                {
                    // Setting foreSWMain ends the foreground phase: prepareSWList sends every
                    // later window to the back lists, while this window stays in the foreground
                    // list.
                    this.foreSWMain = mainWnd;
                    this.foreSWMain.setSWForeMainWnd();
                }
            }
        }

        public void prepareSWList_Back(SWWnd wnd)
        {
            if (wnd.getWndType() == SWType.SWTYPE_FLOATING)
            {
                if (this.needSWFloatingWindow)
                {
                    if (!wnd.isFilterByFilterHiddenWndList())
                    {
                        this.backWndList.Add(wnd);
                    }
                }
            }
            else
            {
                SWMain mainWnd = wnd as SWMain;
                this.backWndList.Add(wnd);
                this.backMainList.Add(mainWnd);
                // Each later main window overwrites backSWMain, so after the walk it names the
                // last main window in the back list.
                this.backSWMain = mainWnd;
            }
        }

        public void prepareSWList_TruncateTail()
        {
            // No main window reached the back lists, so any floating windows gathered there are
            // discarded.
            if (this.backSWMain == null)
            {
                this.backWndList.Clear();
                this.backMainList.Clear();
                return;
            }
            // Removes trailing entries until the last one's mainWnd matches backSWMain's; for
            // example [M1, F1, M2, F2, F3] with backSWMain M2 becomes [M1, F1, M2]. The loop stops
            // because backSWMain itself was added to this list; backMainList is not trimmed.
            SWWnd wnd = this.backWndList[this.backWndList.Count - 1];
            while (wnd.mainWnd != this.backSWMain.mainWnd)
            {
                this.backWndList.Remove(wnd);
                wnd = this.backWndList[this.backWndList.Count - 1];
            }

        }

        public void prepareSWList()
        {
            foreach (DictionaryEntry enu in this.swProcessTable)
            {
                (enu.Value as SWProcess).prepareSWProcess();
            }
            // foreSWMain starts null, so windows up to and including the first process-foreground
            // main window go to the fore lists, and every window after it goes to the back lists.
            foreach (SWWnd item in this.allWndList)
            {
                if (this.foreSWMain == null)
                {
                    prepareSWList_Fore(item);
                }
                else
                {
                    prepareSWList_Back(item);
                }
            }
            prepareSWList_TruncateTail();
        }

        public void setSWInfo()
        {
            foreach (DictionaryEntry enu in this.allMainTable)
            {
                IntPtr key = (IntPtr)enu.Key;
                (enu.Value as SWMain).setSWInfo();
            }
        }

        public void updateSWInfo(SWindowList_StackLevel list)
        {
            foreach (DictionaryEntry enu in this.allMainTable)
            {
                IntPtr key = (IntPtr)enu.Key;
                SWMain newMain = enu.Value as SWMain;
                // Matching is by window handle; a main window absent from the old snapshot gives
                // null, which is passed on to SWMain.updateSWInfo as is.
                SWMain oldMain = (SWMain)list.allMainTable[key];
                newMain.updateSWInfo(oldMain);
            }
        }

        public bool isBackChange(SWindowList_StackLevel list)
        {
            // A different length counts as a change; otherwise entries are compared pairwise by
            // position with SWWnd.isChange.
            if (this.backWndList.Count != list.backWndList.Count)
            {
                return true;
            }
            for (int i = 0; i < this.backWndList.Count; i++)
            {
                SWWnd wnd1 = this.backWndList[i];
                SWWnd wnd2 = list.backWndList[i];
                if (wnd1.isChange(wnd2))
                {
                    return true;
                }
            }
            return false;
        }

        public bool isForeChange(SWindowList_StackLevel list)
        {
            if (this.foreWndList.Count != list.foreWndList.Count)
            {
                return true;
            }
            for (int i = 0; i < this.foreWndList.Count; i++)
            {
                SWWnd wnd1 = this.foreWndList[i];
                SWWnd wnd2 = list.foreWndList[i];
                if (wnd1.isChange(wnd2))
                {
                    return true;
                }
            }
            return false;
        }

        public bool isForeWatermarkChange(SWindowList_StackLevel list, bool isBackChange, bool isForeChange)
        {
            // A change in either window list already calls for a redraw, so the watermark
            // comparison is skipped.
            if (isBackChange || isForeChange)
            {
                return true;
            }
            // Without a foreground main window on both sides, or when they are different windows,
            // this check reports no change; only the same foreground window's watermark is
            // compared.
            if (this.foreSWMain == null || list.foreSWMain == null ||
                this.foreSWMain.mainWnd != list.foreSWMain.mainWnd)
            {
                return false;
            }
            return this.foreSWMain.isWatermarkChange(list.foreSWMain);
        }

        public bool needDetectScreenWatermark()
        {
            // True as soon as any registered main window asks for screen watermark detection; an
            // empty table gives false.
            foreach (DictionaryEntry enu in this.allMainTable)
            {
                if ((enu.Value as SWMain).needDetectScreenWatermark())
                {
                    return true;
                }
            }
            return false;
        }

        public void SCP_CheckMainWnd(MainWindowScanner mwScanner, SWProcess targetProcess, ArrayList checkList, IntPtr mainWnd, int zOrder)
        {
            // The process's factory builds the main window object, which is then checked against
            // checkList; if the check leaves it empty, the handle is recorded as a plain window
            // with the same zOrder instead.
            SWMain swMain = targetProcess.factorySWMain(swList, mainWnd, zOrder);
            swMain.SCP_CheckMainWnd(mwScanner, checkList);

            if (!swMain.isEmpty())
            {
                addMainWnd(targetProcess, swMain);
            }
            else
            {
                this.addWnd(mainWnd, zOrder);
            }
        }

        public void addWnd(IntPtr wnd, int zOrder)
        {
            allWndList.Add(new SWWnd(swList, wnd, zOrder));
        }

        public void addMainWnd(SWProcess targetProcess, SWMain swMain)
        {
            // The first SWProcess registered for a process id is kept; a later targetProcess with
            // the same id is not stored, and the main window joins the stored one.
            SWProcess prcs = (SWProcess)swProcessTable[targetProcess.swPolicyProcess.getProcessID()];
            if (prcs == null)
            {
                prcs = targetProcess;
                swProcessTable[targetProcess.swPolicyProcess.getProcessID()] = prcs;
            }
            // For processes that support CysatoFrame, main windows are converted before
            // registration so the tables hold the converted object.
            if (prcs.IsSupportSCysatoFrame() == true && !(swMain is SWMain_CysatoFrame))
            {
                swMain = swMain.changeToSWMain_CysatoFrame();
            }
            prcs.addMainWnd(swMain);
            // allMainTable replaces an earlier entry with the same handle, while allMainList and
            // allWndList append, so a handle added twice appears twice in the lists.
            allMainTable[swMain.mainWnd] = swMain;
            allMainList.Add(swMain);
            allWndList.Add(swMain);

            if (!(swMain is SWMain_CysatoFrame))
            {
                this.needSWFloatingWindow = true;
            }
        }
    }

    public class SWInfo
    {
        public PolicyProcess policyProcess;
        public string activeFilename;
        public Boolean isFinalAcl;
        public long acl;
        public DateTime aclChangeTime;
        public List<WatermarkInfo> wmInfoList;
        public List<FrameSW> paintInstanceList;
        public com.lanmeno.dsclient.agent.watermark2.viewpoint.SWViewPointPaint_Spotlight viewPointPaint;

        public Boolean isShowWatermark()
        {
            // An acl of -1 defers to the policy's AccessFlags, testing bit 0x10000; any other acl
            // is tested on its own bit 0x1000. For example acl = 0x1001 shows the watermark and
            // acl = 0x0001 does not.
            if (acl == -1 && policyProcess != null && policyProcess.policyEntry != null && policyProcess.policyEntry.policy != null && (policyProcess.policyEntry.policy.AccessFlags & 65536) != 0)
            {
                return true;
            }
            if (acl != -1 && (acl & 4096) != 0)
            {
                return true;
            }
            return false;
        }

        public Boolean isChange(SWInfo info2)
        {
            // A missing counterpart counts as a change. Only acl, activeFilename and the watermark
            // list are compared; policyProcess, isFinalAcl and aclChangeTime are not.
            if (info2 == null)
            {
                return true;
            }
            if (this.acl != info2.acl ||
                       this.activeFilename != info2.activeFilename)
            {
                return true;
            }
            // Two null lists are equal and one null list is a change; otherwise the lists must
            // match in length and element by element through WatermarkInfo.Equals.
            if (wmInfoList == null && info2.wmInfoList == null)
            {
                return false;
            }
            if (wmInfoList == null || info2.wmInfoList == null)
            {
                return true;
            }
            if (wmInfoList.Count != info2.wmInfoList.Count)
            {
                return true;
            }
            for (int i = 0; i < wmInfoList.Count; i++)
            {
                if (!wmInfoList[i].Equals(info2.wmInfoList[i]))
                {
                    return true;
                }
            }
            return false;
        }

        public List<FrameSW> getPaintInstanceList()
        {
            // Built once and cached, so later calls return the same list even if wmInfoList is
            // replaced; wmInfoList must be non-null on the first call.
            if (this.paintInstanceList != null)
            {
                return this.paintInstanceList;
            }
            // selectInTwo counts processed watermarks, so the view-point factory receives false
            // for the first watermark and true for every later one.
            int selectInTwo = 0;
            paintInstanceList = new List<FrameSW>();
            foreach (WatermarkInfo info in wmInfoList)
            {
                FrameSW fsw = FrameSW.factoryFrameSWByWatermarkInfo(info);
                fsw.initFrameSWByWMInfo(info);
                fsw.prepareWatermark(this.policyProcess);
                paintInstanceList.Add(fsw);

                // viewPointPaint comes from the first watermark for which the factory returns
                // non-null while the feature is enabled; if the first call returns null, the
                // second is tried with true.
                if (ConfigListCtrl.getInstance().SW_SupportViewPoint() && this.viewPointPaint == null) {
                    viewPointPaint = FrameSW.FactoryViewPointByPaintMode(fsw.paintMode, selectInTwo != 0);
                }
                selectInTwo++;
            }
            return this.paintInstanceList;
        }

        public Boolean isViewPoint()
        {
            if (!isShowWatermark())
            {
                return false;
            }
            // Called for its side effect: building the paint list is what fills viewPointPaint.
            this.getPaintInstanceList();
            if (this.viewPointPaint != null)
            {
                return true;
            }
            return false;
        }
    }

}
