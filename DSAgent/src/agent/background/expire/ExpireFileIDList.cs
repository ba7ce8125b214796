/*
 * Holds the expire list in memory as ExpireFileID entries read from the file that ExpireMgr names,
 * along with that file's MD5, and answers membership queries for hex file IDs.
 * readExpireFileIDList reloads from disk, updateExpireFileIDListByTemp swaps the downloaded .tmp
 * file in first, and isInList searches. All three share fileIDListLock, so a lookup never sees a
 * half-loaded list. The lock is re-entrant, which lets the swap call the reload while holding it.
 */
using System;
using System.Collections.Generic;
using DSShared.com.lanmeno.dsclient.util;
using DSShared.com.lanmeno.dsclient.property.config;
using DSAgent.com.lanmeno.dsclient.debug;
using System.Security.Cryptography;
using System.IO;

namespace DSAgent.com.lanmeno.dsclient.agent.background.expire {
    /// <summary>
    /// 負責管理 expire list 內容的管理員
    /// </summary>
    public class ExpireFileIDList {
        private ExpireMgr expireMgr;

        public List<ExpireFileID> fileIDList;
        /// <summary>
        /// MD5 of the list file as given by getMD5FromFile. It is null when no file was loaded, the
        /// hash failed or the file was rejected, so any hash the server returns differs from it.
        /// </summary>
        public String fileIDListMd5;

        private Object fileIDListLock = new Object();

        public ExpireFileIDList(ExpireMgr mgr) {
            expireMgr = mgr;
            fileIDList = new List<ExpireFileID>();
        }

        public void emptyFileIDList() {
            fileIDList.Clear();
            fileIDListMd5 = null;
        }

        /// <summary>
        /// 以 temp 取代現有的 ExpireFileID 檔, 並且更新內容
        /// </summary>
        public void updateExpireFileIDListByTemp() {
            lock (fileIDListLock) {
                if (File.Exists(expireMgr.expireListFilename_temp) == false) {
                    return;
                }
                // File.Move fails when the destination exists, so the old file is deleted first;
                // File.Delete does nothing if it is already missing.
                File.Delete(expireMgr.expireListFilename); // 砍掉現有的 ExpireFileID 檔
                File.Move(expireMgr.expireListFilename_temp, expireMgr.expireListFilename); // 以 temp 取代之
                readExpireFileIDList(); // 讀取 ExpireFileID 檔內容
            }
        }

        /// <summary>
        /// 讀取 ExpireFileID 更新內容
        /// </summary>
        public void readExpireFileIDList() {
            lock (fileIDListLock) {
                // Emptying first means every early return below leaves an empty list and a null
                // MD5.
                emptyFileIDList();

                if (File.Exists(expireMgr.expireListFilename) == false) {
                    return;
                }

                // 計算 MD5 
                try {
                    fileIDListMd5 = GUtilCtrl.getInstance().getMD5FromFile(expireMgr.expireListFilename);
                } catch (Exception ex) {
                    Logger.getInstance().logException(ex);
                }

                // 這部份的 code 只比較有可能的錯誤, 不見得就是正確的格式
                FileInfo fileInfo = new FileInfo(expireMgr.expireListFilename);
                // Example: a 48-byte file passes (header plus two IDs) while a 40-byte file is
                // rejected. An empty file passes here but fails the header check below.
                if ((fileInfo.Length % 16) != 0) { // 不是 16 的倍數, 不合理
                    Logger.getInstance().logMsg("[ExpireMgr] (錯誤) expire file list 檔, 長度不為 16 的倍數.");
                    emptyFileIDList();
                    return;
                }

                // 開新檔            
                FileStream fileStream = new FileStream(expireMgr.expireListFilename, FileMode.Open, FileAccess.Read);
                System.IO.BinaryReader fileBinaryReader = new System.IO.BinaryReader(fileStream);   
                byte[] buffer;
                // 前 16 byte 接到的是 ExpireFile 特有的 Magic File ID, 確認格式是否正確
                buffer = fileBinaryReader.ReadBytes(16);
                if (buffer.Length != 16 || ExpireFileID.isMagicFileID(buffer) == false) {
                    emptyFileIDList();
                    fileBinaryReader.Close();
                    fileStream.Close();
                    Logger.getInstance().logMsg("[ExpireMgr] (錯誤) expire file list 檔內容錯誤, 無法分析.");
                    return;
                }
                // 一個一個讀入
                buffer = fileBinaryReader.ReadBytes(16);
                // Entries are stored in file order without the all-zero check. Reading stops when
                // ReadBytes returns fewer than 16 bytes, which at end of file is zero.
                while (buffer.Length == 16) {                    
                    fileIDList.Add(new ExpireFileID(buffer));

                    buffer = fileBinaryReader.ReadBytes(16);
                }
                fileBinaryReader.Close();
                fileStream.Close();
                DebugConsole.debug("[ExpireMgr] 更新 ExpireFileIDList 完成.");
            }
        }

        /// <summary>
        /// Turns a hex string into bytes, two characters per byte: "0A1B" gives {0x0A, 0x1B}. Null
        /// input, non-hex characters or an odd length throw inside the loop and yield an empty
        /// array, which isInList then rejects.
        /// </summary>
        protected byte[] toByteArray(String HexString) {
            try {
                int NumberChars = HexString.Length;
                byte[] bytes = new byte[NumberChars / 2];
                for (int i = 0; i < NumberChars; i += 2)
                    bytes[i / 2] = Convert.ToByte(HexString.Substring(i, 2), 16);
                return bytes;
            } catch (Exception ex) {
                Logger.getInstance().logException(ex);
                return new byte[0];
            }
        }

        /// <summary>
        /// 檢查該 fileID (HEX 格式的字串) 是否在 fileIDList 之中
        /// </summary>
        public Boolean isInList(String fileid) {
            // A usable ID needs exactly 32 hex characters, giving 16 bytes.
            byte[] fileID = toByteArray(fileid);
            // 先進行一次檢查
            if (ExpireFileID.isValidateFileID(fileID) == false) {
                return false;
            }

            lock (fileIDListLock) {
                if (fileIDList.Count == 0) {
                    return false;
                }

                foreach (ExpireFileID efid in fileIDList) {
                    // 依照檔案起始排列，做初步篩選...
                    if (efid.fileID[0] >= fileID[0]) {

                        if (efid.fileID[0] > fileID[0]) {
                            break;
                        } else if (efid.isEqual(fileID)) {
                            return true;
                        }
                    }
                }
                return false;
            }
        }
    }
}
