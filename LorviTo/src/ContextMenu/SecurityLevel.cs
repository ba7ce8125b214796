/*
 * Defines named security levels and the operation that relabels files with one of them.
 * SecurityLevelList is a lazily created shared list: when the ShowSecurityLevelMenuItem setting is
 * on, it reads seculvls.xml under DSHome, sorts the levels by descending Level, and reloads on
 * every logon change. ProcessFiles asks the user for confirmation. For each file it then encrypts
 * if needed, copies the file to a name carrying the level suffix, writes the level into the top
 * byte of the header's token id, and removes the original. A failure on one file is reported and
 * the loop moves on to the next.
 */
using System;
using System.IO;
using System.Xml;
using System.Collections.Generic;
using System.Windows.Forms;
using LorviTo.Tools;
using Microsoft.Win32;
using MINOZA;
using MINOZA.Headers;
using D_Interface;

namespace LorviTo.ContextMenu
{
    class SecurityLevel
    {
        private String mName;
        private int mLevel;

        public String Name
        {
            get { return mName; }
        }

        public int Level
        {
            get { return mLevel; }
        }

        public SecurityLevel(String name, int level)
        {
            this.mName = name;
            this.mLevel = level;
        }

        /// <summary>
        /// Returns false only when the user declines the prompt; otherwise it returns true, even if
        /// every file was skipped or failed.
        /// </summary>
        public bool ProcessFiles(String[] filenames)
        {
            if (DSPromptBox.Show(String.Format("是否確定要將檔案的機密等級調整為 {0} ?", this.Name), DSRuntime.ProductName) == false)
                return false;

            foreach (String filename in filenames)
            {
                try
                {
                    FileNamingRule rule = new FileNamingRule(filename);
                    SecurityLevel l = rule.CurrentLevel;

                    // A file already labelled with a higher Level than this one is skipped; an
                    // equal or lower label proceeds.
                    if (l != null)
                    {
                        if (l.Level > this.Level)
                        {                           
                            DSMessageBox.Show(String.Format("系統不允許調降機密等級。", filename), DSRuntime.ProductName); continue;
                        }
                    }
                    else
                    {
                        // For an unlabelled file, plaintext is encrypted in place first: through
                        // the core API when LoadDSCore is set, otherwise with the private key. An
                        // already-encrypted file whose payload type is not 0 is rejected.
                        if (false == DSCoreAPI.IsSecuFile(filename))
                        {
                            if (DSRuntime.ReadExplorerPropsAsBool("LoadDSCore", false))
                                DSCoreAPI.EncryptFile(filename, -1);
                            else
                                FileFormat.EncryptFileEx(DSRuntime.PrivateKey, filename, filename);
                        }
                        else if (DSCoreAPI.GetPayloadType(filename) != 0)
                        {
                            DSMessageBox.Show(String.Format("{0} 非預設加密格式，無法處理。",
                                                            filename),
                                 DSRuntime.ProductName);
                            continue;
                        }
                    }

                    String outfilename = rule.GetFullnameWithLevel(this.Name);

                    // If the target name equals the source, meaning the file already carries this
                    // level's suffix, the copy goes to a ".tmp" name and is moved back at the end.
                    // File.Copy without overwrite fails when the target exists.
                    bool rename = false;
                    if (filename == outfilename)
                    {
                        rename = true;
                        outfilename += ".tmp";
                    }

                    File.Copy(filename, outfilename);

                    // A labelled file skipped the earlier encryption step, so the copy is checked
                    // here and encrypted if it is plaintext.
                    if (false == DSCoreAPI.IsSecuFile(outfilename))
                    {
                        String targetfile = outfilename;
                        DebugMgr.Info("{0} 為明文，需先進行加密。", targetfile);
                        DSCoreAPI.EncryptFile(targetfile, -1);
                    }

                    DTFileHeader HEADER = new DTFileHeader();

                    HEADER.Read(new MemoryStream(DSCoreAPI.GetRawHeader(outfilename)));

                    // The level sits in the top 8 bits of TokenId; for example, 0x03001234 gives
                    // level 3.
                    int currentLevel = HEADER.TokenId >> 24;

                    // The new-name copy has already been made at this point, so skipping removes it
                    // and keeps the original.
                    if (currentLevel == this.Level)
                    {
                        File.Delete(outfilename);
                        DSMessageBox.Show(String.Format("{0} 已經是{1}了，無需處理。", filename, this.Name), DSRuntime.ProductName);
                        continue;
                    }

                    // Only the top byte is replaced. With Level 5, 0x03001234 becomes 0x05001234
                    // and the low 24 bits are kept.
                    HEADER.TokenId = (HEADER.TokenId & 0x00ffffff) | (this.Level << 24);

                    byte[] rawHEADER = new byte[512];

                    HEADER.Write(new MemoryStream(rawHEADER));
                    
                    // Only the token id is written back to the copied file, through the core API.
                    DSCoreAPI.SetSecuLvlTokenId(outfilename, (uint)HEADER.TokenId);

                    D_InterfaceBroker.DS_FireCustomizeLog(1025, 0, filename, "變更機密等級" + this.Name);

                    // The original is deleted only after the copy carries the new level; an
                    // exception before this point leaves the original in place.
                    File.Delete(filename);

                    if (rename)
                    {
                        // In the same-name case, the relabelled ".tmp" copy takes back the
                        // original name.
                        File.Move(outfilename, filename);
                    }
                }
                catch (Exception e)
                {
                    // The full exception text is shown for this file, and processing continues
                    // with the next one.
                    DSMessageBox.Show(String.Format("{0} 轉檔失敗\n {1}", filename, e.ToString()), DSRuntime.ProductName); continue;
                }
            }

            return true;
        }
    }

    class SecurityLevelList
    {

        static SecurityLevelList mInstance;

        /// <summary>
        /// Created on the first call and reused afterwards. Creating it loads the list and
        /// subscribes to logon changes.
        /// </summary>
        public static SecurityLevelList GetInstance()
        {
            if (mInstance == null) 
               mInstance = new SecurityLevelList();
            return mInstance;

        }

        private List<SecurityLevel> mList = new List<SecurityLevel>();
        

        /// <summary>
        /// Any instance built here loads its own list and adds its own logon handler.
        /// </summary>
        public SecurityLevelList()
        {
            LoadList();
            LogonChangedNotifier.LogonChanged += new LogonChangedDelegate(LogonChangedNotifier_LogonChanged);
        }

        /// <summary>
        /// Reloads on both logon and logoff, so the levels follow the current settings file and
        /// switch.
        /// </summary>
        private void LogonChangedNotifier_LogonChanged(bool login)
        {
            DebugMgr.Warning("[SecurityLevelList][LogonChangedNotifier_LogonChanged] login={0}", login);

            LoadList();
        }

        /// <summary>
        /// The list is cleared first. If the setting is off or the file is missing it ends up
        /// empty, and if parsing throws midway it keeps the entries added before the exception.
        /// </summary>
        private void LoadList()
        {
            mList.Clear();


            if (!DSRuntime.ReadExplorerPropsAsBool("ShowSecurityLevelMenuItem", false))
            {
                DebugMgr.Warning("讀取explorer.exe.ini, 未設定ShowSecurityLevelMenuItem, 不啟用機密等級選單");
                return;
            }

            try
            {
                String filename = DSRuntime.DSHome + "\\.config\\seculvls.xml";

                DebugMgr.Warning("載入機密等級 " + filename);

                if (DSCoreAPI.FileExists(filename))
                {
                    XmlDocument xdocument = new XmlDocument();
                    xdocument.Load(filename);
                    XmlNodeList list = xdocument.GetElementsByTagName("SecuLvl");
                                   
                    foreach (XmlNode node in list)
                    {                       
                        
                        // Each SecuLvl element needs an "id" attribute parseable as an int; a
                        // missing or bad id throws and ends the load.
                        String id = node.Attributes["id"].Value;
                        String name = node.InnerText;
                        DebugMgr.Info("載入機密等級{0}={1}", name, id);
                        mList.Add(new SecurityLevel(name, Convert.ToInt32(id)));
                        
                    }
                }
                else
                {
                    DebugMgr.Warning("{0}不存在", filename);
                }
                
            }
            catch (Exception e)
            {
                DebugMgr.Error(e);
            }

            // The sort runs even after a load error, so index 0 always holds the highest Level
            // present.
            mList.Sort(new SecurityLevelComparer());      //呼叫SecurityLevelComparer 比較器，進行lv由大至小的排序
        }

        private class SecurityLevelComparer : IComparer<SecurityLevel>
        {
            public int Compare(SecurityLevel x, SecurityLevel y)
            {
                // Comparing y to x gives descending order: Levels 1, 3, 2 sort as 3, 2, 1.
                // List.Sort is unstable, so equal Levels keep no fixed order.
                return y.Level.CompareTo(x.Level);
            }

        }

        public SecurityLevel this[int index]
        {
            get { return mList[index]; }
        }

        public int Count
        {
            get { return mList.Count; }
        }

    }
}
