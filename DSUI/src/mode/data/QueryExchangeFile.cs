/*
 * Holds one file entry of a review form on the client: its IDs, validity window, open-count limit,
 * optional key-file host limits, review state, the local file, and a checked fileState. Entries
 * are built from ClientStub_CSharp item records through readFromClientStub, or from a
 * semicolon-separated text file through readFromFile. Each constructor checks at once whether the
 * named file exists and matches fileSignature. The get methods format fields for display.
 * exchangeFile drives the decrypt path, moves fileState through Decrypting to a success or error
 * state, and reports each outcome with fireDistributeFileAck; candelFile and autoCancelFile report
 * a cancel code and mark the entry Clean.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace DSUI.com.lanmeno.dsclient.ui.mode.data
{
    // 作業管理員你送出的審核單 - 單檔資訊
    //
    [Serializable]
	public class QueryExchangeFile : IData
    {
        // 檔案狀態
        public const int FileState_Init = 0;
        /// <summary>
        /// The constructors set fileState to FileNotExist, FileMd5NotMatch or Init (0).
        /// exchangeFile passes through Decrypting to Decrypt_Success or Decrypt_Error, or back to
        /// FileMd5NotMatch. candelFile and autoCancelFile end at Clean.
        /// </summary>
        public const int FileState_FileNotExist = 1;
        public const int FileState_FileMd5NotMatch = 2;
        public const int FileState_Decrypting = 3;
        public const int FileState_Decrypt_Success = 4;
        public const int FileState_Decrypt_Error = 5;
        public const int FileState_Clean = 6;

        /// <summary>
        /// The local file named by filename, rebuilt in both constructors before fileState is
        /// computed. The name, extension, size and folder getters and the MD5 check all read from
        /// it.
        /// </summary>
        public System.IO.FileInfo fileInfo;
        public string itemID;            // 送給Server，當送給Server要解檔的時候必背要將此ID送給Server
        public string taskID;            // 此項目ID
        public DateTime requestTime;     // 請求時間
        /// <summary>
        /// Raw time values are kept beside their DateTime conversions because exchangeFile_UserMode
        /// passes startTimeL and endTimeL on unchanged, while the DateTime copies only feed the
        /// date getters.
        /// </summary>
        public long startTimeL;          // 起始時間
        public DateTime startTime;       // 起始時間
        public long endTimeL;            // 到期時間
        public DateTime endTime;         // 到期時間
        public FileInfo[] secuIDFile;    // 限定解密的主機(金鑰檔)，如果這個檔不存在，代表不限定
        public int openTimes;            // 可開啟次數(0代表無限制)
        public String hostID;            // 資安單位ID
        public String reason;            // 檔案需求原因
        public string startGroup;        // 發起群組
        public string reviewer;          // 審核人員
        /// <summary>
        /// getState maps 1 and 2 to one message, gives 3 and 4 their own, and formats anything else
        /// as a fallback. exchangeFile proceeds only at 3, and the cancel methods act only at 3 or
        /// 4.
        /// </summary>
        public int state;                // 審核狀態
        public string stateReason = "";  // 理由
        public string fileSignature;     // 檔案經過hash的簽章

        public String filename;          // 檔名

        /// <summary>
        /// Starts empty. The text-file constructor never sets password, macAddress, stateReason,
        /// acl, wmTemplate or wmInfo, so entries read from a file keep these initializers or the
        /// type defaults.
        /// </summary>
        public String password = "";     // 密碼
        public String macAddress;        // Mac位址
        public int fileState;            // 檔案狀態
        /// <summary>
        /// Bit flags; getAcl reads only bit 512.
        /// </summary>
        public int acl;                  // 屬性
        public string wmTemplate = "";
        public ClientStub_CSharp.WatermarkInfo wmInfo;
        // for Form Override
        public DSUI.com.lanmeno.dsclient.ui.form.exchange.QueryExchangeForm qdForm;
        // convert info to req
        public static void readFromClientStub(ClientStub_CSharp.FreeViewerFileItemInfo[] itemInfo, List<QueryExchangeFile> ret)
        {
            // A null array returns before Clear, so ret keeps whatever it held; an empty array
            // clears it.
            if (itemInfo == null) return;
            ret.Clear();
            foreach (ClientStub_CSharp.FreeViewerFileItemInfo item in itemInfo)
            {
                // Each item is built in its own try, so a failing item is logged with its file
                // name and skipped while the rest still load.
                try
                {
                    ret.Add(new QueryExchangeFile(item));
                }
                catch (Exception e)
                {
					DSShared.com.lanmeno.dsclient.util.Logger.getInstance().logMsg("[QueryExchangeFile] (" + item.Filename + ")");
					DSShared.com.lanmeno.dsclient.util.Logger.getInstance().logException(e);
                }
            }
        }

        // 從檔案讀取審核單資訊
        public static void readFromFile(string file, List<QueryExchangeFile> ret)
        {
            ret.Clear();
            // The reader is opened outside the try, so a missing or unreadable file throws to the
            // caller, with ret already cleared.
            StreamReader reader = new StreamReader(file);
            // One try spans the whole loop. An exception on any line, such as a non-numeric time
            // or count field, is logged and ends reading, keeping only the entries parsed before
            // it.
            try
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    if (line.Length > 0)
                    {
                        String[] token = line.Split(";".ToCharArray());
                        // Lines with fewer than 14 fields are ignored rather than passed to the
                        // token constructor, which reads indexes 0 to 13.
                        if (token.Length >= 14)
                            ret.Add(new QueryExchangeFile(token));
                    }
                }
            }
            catch (Exception e)
            {
				DSShared.com.lanmeno.dsclient.util.Logger.getInstance().logException(e);
            }
            finally
            {
                reader.Close();
            }
        }

        // convert info to req
        public QueryExchangeFile(ClientStub_CSharp.FreeViewerFileItemInfo info)
        {
            itemID = info.ItemID;
            taskID = info.TaskID;
            requestTime = DSShared.com.lanmeno.dsclient.util.GUtilCtrl.getInstance().convertCToDateTime(info.RequestTime);
            startTimeL = info.StartTime;                                                                                  
            startTime = DSShared.com.lanmeno.dsclient.util.GUtilCtrl.getInstance().convertCToDateTime(startTimeL); 
            endTimeL = info.EndTime;
            endTime = DSShared.com.lanmeno.dsclient.util.GUtilCtrl.getInstance().convertCToDateTime(endTimeL);

            // A null or empty HostIDsLmt leaves secuIDFile null, which exchangeFile_UserMode
            // treats as no host limit; otherwise each entry becomes a key-file path.
            if (info.HostIDsLmt == null || info.HostIDsLmt.Length == 0)
                secuIDFile = null;
            else
            {
                secuIDFile = new FileInfo[info.HostIDsLmt.Length];
                for (int i = 0; i < secuIDFile.Length; i++)
                {
                    secuIDFile[i] = new FileInfo(info.HostIDsLmt[i]);
                }
            }

            openTimes = info.OpenTimesLmt;
            hostID = info.HostID;
            reason = info.Reason;
            startGroup = info.StartGroup;
            reviewer = info.Reviewer;
            state = info.State;
            stateReason = info.stateReason;
            fileSignature = info.FileSignature;
            filename = info.Filename;
            password = info.Password;
            macAddress = info.MacAddress;
            fileInfo = new FileInfo(filename);

            // fileState is then decided by the file. A missing file gives FileNotExist; a file
            // whose MD5 differs from fileSignature gives FileMd5NotMatch; otherwise it stays Init.
            fileState = 0;
            if (fileInfo.Exists)
            {
                if (checkMd5())
                    fileState = FileState_Init;
                else
                    fileState = FileState_FileMd5NotMatch;
            }
            else
            {
                fileState = FileState_FileNotExist;
            }
            acl = info.acl;
            wmTemplate = info.wmTemplate;
            wmInfo = info.wmInfo;
        }


        // create QueryExchangeFile
        public QueryExchangeFile(String[] token)
        {
            // Field order: 0 item ID, 1 task ID, 2 request time, 3 start, 4 end, 5 key files, 6
            // open times, 7 host ID, 8 reason, 9 group, 10 reviewer, 11 state, 12 signature, 13
            // onward file name.
            itemID = token[0];
            taskID = token[1];
            // Convert.ToInt64 parses into a 64-bit value, so a token outside 64-bit range throws and
            // the line is dropped by readFromFile.
            long time = System.Convert.ToInt64(token[2]);
            requestTime = DSShared.com.lanmeno.dsclient.util.GUtilCtrl.getInstance().convertCToDateTime(time);
            startTimeL = System.Convert.ToInt64(token[3]);
            startTime = DSShared.com.lanmeno.dsclient.util.GUtilCtrl.getInstance().convertCToDateTime(startTimeL);
            endTimeL = System.Convert.ToInt64(token[4]);
            endTime = DSShared.com.lanmeno.dsclient.util.GUtilCtrl.getInstance().convertCToDateTime(endTimeL);

            // A lone "-" means no key-file limit. Otherwise the field is a "|"-separated list of
            // paths, e.g. "a.key|b.key" gives two FileInfo entries.
            if (token[5] == "-")
                secuIDFile = null;
            else
            {
                String[] names = token[5].Split("|".ToCharArray());
                secuIDFile = new FileInfo[names.Length];
                for (int i = 0; i < secuIDFile.Length; i++)
                {
                    secuIDFile[i] = new FileInfo(names[i]);
                }
            }

            openTimes = System.Convert.ToInt32(token[6]);
            hostID = token[7];
            reason = token[8];
            startGroup = token[9];
            reviewer = token[10];
            state = System.Convert.ToInt32(token[11]);
            fileSignature = token[12];
            filename = token[13];
            // The line was split on every ';', so a file name containing ';' spans several tokens
            // and is rejoined here, e.g. tokens "C:\a" and "b.doc" become "C:\a;b.doc".
            for (int i = 14; i < token.Length; i++)
            {
                filename += ";";
                filename += token[i];
            }
            fileInfo = new FileInfo(filename);

            // Same existence and MD5 check as the record constructor.
            fileState = 0;
            if (fileInfo.Exists)
            {
                if (checkMd5())
                    fileState = FileState_Init;
                else
                    fileState = FileState_FileMd5NotMatch;
            }
            else
            {
                fileState = FileState_FileNotExist;
            }
        }


        public void setQueryExchangeForm(DSUI.com.lanmeno.dsclient.ui.form.exchange.QueryExchangeForm f)
        {
            this.qdForm = f;
        }


        // 取得檔案狀態
        public String getState()
        {
			// Resource text is looked up on every call; the fallback passes the raw state code to
			// String.Format as its argument.
			switch (state)
			{
				case 1:
				case 2:
					return GUICtrl.getInstance().getResString("InfoMsg_QueryDecryptFile_Msg1");
				case 3:
					return GUICtrl.getInstance().getResString("InfoMsg_QueryDecryptFile_Msg2");
				case 4:
					return GUICtrl.getInstance().getResString("InfoMsg_QueryDecryptFile_Msg3");
				default:
					return String.Format(GUICtrl.getInstance().getResString("InfoMsg_QueryDecryptFile_Msg4"), state);
			}
        }

        // 取得檔案狀態
        public String getFileState()
        {
			// Each FileState_ constant has its own resource text; any other value falls back to
			// the same formatted message getState uses.
			switch (fileState)
			{
	 			case FileState_Init:
					return GUICtrl.getInstance().getResString("InfoMsg_QueryDecryptFile_Msg5");
	 			case FileState_FileNotExist:
					return GUICtrl.getInstance().getResString("InfoMsg_QueryDecryptFile_Msg6");
	 			case FileState_FileMd5NotMatch:
					return GUICtrl.getInstance().getResString("InfoMsg_QueryDecryptFile_Msg7");
				case FileState_Decrypting:
					return GUICtrl.getInstance().getResString("InfoMsg_QueryExchangeFile_Msg8");
				case FileState_Decrypt_Success:
					return GUICtrl.getInstance().getResString("InfoMsg_QueryExchangeFile_Msg9");
				case FileState_Decrypt_Error:
					return GUICtrl.getInstance().getResString("InfoMsg_QueryExchangeFile_Msg10");
	 			case FileState_Clean:
					return GUICtrl.getInstance().getResString("InfoMsg_QueryDecryptFile_Msg11");
				default:
                    return String.Format(GUICtrl.getInstance().getResString("InfoMsg_QueryDecryptFile_Msg4"), fileState);
			}
        }

        // 取得請求時間
        public String getRequestTime()
        {
            return requestTime.ToString("yyyy/MM/dd-HH:mm:ss");
        }

        // 取得可開啟日期
        public String getStartDate()
        {
            return startTime.ToString("yyyy/MM/dd");
        }

        // 取得過期日期
        public String getEndDate()
        {
            return endTime.ToString("yyyy/MM/dd");
        }


        // 取得可開啟次數
        public String getOpenCount()
        {
            // 0 stands for no limit and gives an empty string; otherwise the count is returned as
            // text, e.g. 5 gives "5".
            if (openTimes == 0)
                return "";

            return "" + openTimes;
        }

        // 取得檔名
        public String getFileName()
        {
			return fileInfo.Name;
        }

        // 取得副檔名
        public String getExt()
        {
			return fileInfo.Extension;
        }

        // 取得檔案大小
        public static String sizeConvert(long size)
        {
			// Tries the GB, MB and KB thresholds from largest down and formats with up to two
			// decimals and group separators. For example, 1536 gives "1.5 KB", 3221225472 gives "3
			// GB", and anything below 1024 prints plain bytes such as "500 B".
			int[] vv = { 1024 * 1024 * 1024, 1024 * 1024, 1024 };
			String[] ss = { "GB", "MB", "KB" };
			for (int i = 0; i < vv.Length; i++)
			{
				if (size >= vv[i])
				{
					return String.Format("{0:#,##0.##} "  + ss[i], ((double)(size) / vv[i]));
				}
			}
			return String.Format("{0} B", size);
        }

        // 取得檔案大小
        public String getSize()
        {
            // FileInfo.Length throws if the file does not exist.
            return sizeConvert(fileInfo.Length);
        }

        // 取得路徑
        public String getPath()
        {
			return fileInfo.DirectoryName;
        }

        // 取得解檔原因
        public string getReason()
        {
            return reason;
        }

        // 取得密碼
        public string getPassword()
        {
            // Shows one asterisk per character, so only the password's length reaches the display,
            // e.g. "abc" gives "***".
            if (password.Length == 0)
                return "";

            string pwd = "";
            for (int i = 0; i < password.Length; i++)
                pwd += "*";
            return pwd;
        }

        // 取得MAC位址
        public string getMacAddress()
        {
            return macAddress;
        }

        // 取得狀態理由
        public string getStateReason()
        {
            return stateReason;
        }

        /// 取得屬性
        public string getAcl()
        {
            // Only bit 512 (0x200) decides between the two resource texts; all other acl bits are
            // ignored here.
            if ((acl & 512) != 0)
                return GUICtrl.getInstance().getResString("InfoMsg_QueryDecryptFile_Msg15");
            else
                return GUICtrl.getInstance().getResString("InfoMsg_QueryDecryptFile_Msg16");
        }

        public String getWMTemplate() 
        {
        	return wmTemplate;
        }
        
        private void RefreshObject()
        {
        }

        // 得到一個檔案的MD5
        private string GetMD5HashFromFile(string fileName)
        {
            // Hashing is delegated to the shared DSClib interface with the full path.
            return DSShared.com.lanmeno.dsclient.util.DSClibInterface.getInstance().DSClib_GetFileMD5(fileName); 
        }

        // 檢查檔案MD5是否相符
        public bool checkMd5()
        {
            try
            {
                // Compared case-insensitively, so an upper-case hex signature still matches. Any
                // exception, including a null hash or a null fileSignature, is logged and counts
                // as a mismatch.
                if (GetMD5HashFromFile(fileInfo.FullName).ToLower().Equals(fileSignature.ToLower()))
                    return true;
            }
            catch (Exception e)
            {
				DSShared.com.lanmeno.dsclient.util.Logger.getInstance().logException(e);
            }
            return false;
        }    


        // 解開檔案
        public int exchangeFile_UserMode(string dst, string privateKey)
        {
            // The caller reads 0 as success. With no key-file limit, one call is made with a null
            // key file; otherwise one call is made per key file.
            int r = 0;
            if(secuIDFile == null || secuIDFile.Length == 0)
            {
                // An empty macAddress or password is passed on as null.
                r = exchangeFile(
                    fileInfo,
                    startTimeL, endTimeL, 
                    openTimes,  
                    (macAddress == "") ? null : macAddress, 
                    (password == "") ? null : password,
                    null, 
                    dst,
                    privateKey, 
                    acl,
                    wmTemplate,
                    wmInfo);
            }
            else
            {
                // Stops at the first non-zero result, so the return is 0 only when every key
                // file's call returned 0, and later key files are not tried after a failure.
                foreach(FileInfo file in secuIDFile)
                {
                    SecuIDFile sif = new SecuIDFile(file.FullName);
                    r = exchangeFile(
                        fileInfo,
                        startTimeL, endTimeL, 
                        openTimes,  
                        (macAddress == "") ? null : macAddress, 
                        (password == "") ? null : password,
                        sif, 
                        dst,
                        privateKey, 
                        acl,
                        wmTemplate,
                        wmInfo);
                    if(r != 0) break;
                }	
            }
            return r;
        }

        public bool exchangeFile(string dst, string privateKey, DSLib.com.lanmeno.dslib.form.WaitingCancelForm wcForm, ref bool checkForAll, ref bool isOverwrite, ref bool isCancel)
        {
            // Acts only when state is 3 and fileState is Init or Decrypt_Error; any other
            // combination returns false and changes nothing.
            if (state == 3) // 可以解檔
            {
                if (fileState == FileState_Init || fileState == FileState_Decrypt_Error)                       // 檔案狀態初始化或上次解檔不成功
                {
                    // Set to Decrypting before the checks so the entry shows as in progress; every
                    // exit below replaces it.
                    fileState = FileState_Decrypting;
                    RefreshObject();
                    // The MD5 is rechecked because the file may have changed since construction.
                    // This failure sends no ack, unlike the failures below.
                    if (!checkMd5())
                    {
                        fileState = FileState_FileMd5NotMatch;
						tooltip = GUICtrl.getInstance().getResString("ErrorMsg_Exception_Msg10");
						exInfo = null;    
						RefreshObject();                    	
                        return false;
                    }
                    // Rejects a destination folder that resolves to the source file itself,
                    // compared case-insensitively, e.g. dst "C:\Docs" for source "c:\docs\a.doc";
                    // this is reported as ack 2.
                    if (new FileInfo(dst + "\\" + fileInfo.Name).FullName.ToLower() == fileInfo.FullName.ToLower())
                    {
                        DSUI.com.lanmeno.dsclient.ui.net.NetCtrl.getInstance().fireDistributeFileAck(this.itemID, 2);  // 要將檔案送到同一個路徑下，斷回錯誤
                        fileState = FileState_Decrypt_Error;
						tooltip = GUICtrl.getInstance().getResString("ErrorMsg_Exception_Msg9");
						exInfo = null;  
						RefreshObject();                    	
                        return false;
                    }
					// checkOverwrite receives the three ref flags, so whatever it records in them
					// stays in the caller's variables for later calls. A false result is reported
					// as ack 2.
					if(!checkOverwrite(wcForm, dst, fileInfo, ref checkForAll, ref isOverwrite, ref isCancel))
					{
                        DSUI.com.lanmeno.dsclient.ui.net.NetCtrl.getInstance().fireDistributeFileAck(this.itemID, 2);
                        fileState = FileState_Decrypt_Error;
						tooltip = GUICtrl.getInstance().getResString("ErrorMsg_Exception_Msg7");
						exInfo = null;    
						RefreshObject();                    			
						return false;
					}

                    // Zero counts as success and is reported as ack 1. Any other result is ack 2
                    // with Decrypt_Error, which a later call accepts on entry, so the decrypt can
                    // be retried.
                    if (exchangeFile_UserMode(dst, privateKey) == 0)
                    {
						DSUI.com.lanmeno.dsclient.ui.net.NetCtrl.getInstance().fireDistributeFileAck(this.itemID, 1);
                        fileState = FileState_Decrypt_Success;
						tooltip = null;
						exInfo = null;
						RefreshObject();                    			
                        return true;
                    }
                    else
                    {
						DSUI.com.lanmeno.dsclient.ui.net.NetCtrl.getInstance().fireDistributeFileAck(this.itemID, 2);
                        fileState = FileState_Decrypt_Error;
						tooltip = null;
						RefreshObject();                    			
                        return false;
                    }
                }
                else // 檔案不為初始化
                    return false;
            }
            else // 無法解檔 
                return false;
        }
        
        

        // 刪除本地端機碼
        public bool candelFile()
        {
            // In state 3 the ack code follows fileState: 5 for Init or Decrypt_Error, 3 for
            // FileNotExist, 4 for FileMd5NotMatch; other fileStates send nothing and return false.
            // In state 4, any entry not yet Clean sends ack 6. Only a 0 result from
            // fireDistributeFileAck marks the entry Clean and returns true.
            switch (state)
            {
                case 3: // 可以解檔
                    {
                        int r = 0;
                        switch (fileState)
                        {
                            case FileState_Init:                  // 初始
                            case FileState_Decrypt_Error:         // 解檔出錯
                                r = DSUI.com.lanmeno.dsclient.ui.net.NetCtrl.getInstance().fireDistributeFileAck(this.itemID, 5);
                                break;
                            case FileState_FileNotExist:          // 檔名不存在
                                r = DSUI.com.lanmeno.dsclient.ui.net.NetCtrl.getInstance().fireDistributeFileAck(this.itemID, 3);
                                break;
                            case FileState_FileMd5NotMatch:       // 檔案簽章不符
                                r = DSUI.com.lanmeno.dsclient.ui.net.NetCtrl.getInstance().fireDistributeFileAck(this.itemID, 4);
                                break;
                            case FileState_Clean:                 // 已經清除
                            default:
                                r = 1;
                                break;
                        }

                        if (r == 0)
                        {
                            fileState = FileState_Clean;
                            RefreshObject();
                            return true;
                        }
                        else
                            return false;
                    }
                case 4: // 申請單已經關閉
                    {
                        if (fileState == FileState_Clean)
                            return false;
                        else
                        {
                            if (DSUI.com.lanmeno.dsclient.ui.net.NetCtrl.getInstance().fireDistributeFileAck(this.itemID, 6) == 0)
                            {
                                fileState = FileState_Clean;
                                RefreshObject();
                                return true;
                            }
                            else
                                return false;
                        }
                    }
            }
            return false;
        }


        public bool canAutoCancel()
        {
            // Returns true in exactly the cases where autoCancelFile sends an ack: state 3 with
            // Decrypt_Error, FileNotExist or FileMd5NotMatch, or state 4 when not Clean.
            switch (state)
            {
                case 3: // 可以解檔
                    {
                        switch (fileState)
                        {
                            case FileState_Decrypt_Error:           // 解檔出錯
                            case FileState_FileNotExist:            // 檔名不存在
                            case FileState_FileMd5NotMatch:         // 檔案簽章不符
                                return true;
                            case FileState_Init:                    // 初始
                            case FileState_Clean:                   // 已經清除
                            default:
                                return false;
                        }
                    }
                case 4: // 申請單已經關閉
                    {
                        if (fileState == FileState_Clean)
                            return false;
                        else
                            return true;
                    }
            }
            return false;
        }

        public bool autoCancelFile()
        {
            // Uses the same codes as candelFile, except that an entry still in Init is left alone.
            switch (state)
            {
                case 3: // 可以解檔
                    {
                        int r = 0;
                        switch (fileState)
                        {
                            case FileState_Decrypt_Error:         // 解檔出錯
                                r = DSUI.com.lanmeno.dsclient.ui.net.NetCtrl.getInstance().fireDistributeFileAck(this.itemID, 5);
                                break;
                            case FileState_FileNotExist:          // 檔名不存在
                                r = DSUI.com.lanmeno.dsclient.ui.net.NetCtrl.getInstance().fireDistributeFileAck(this.itemID, 3);
                                break;
                            case FileState_FileMd5NotMatch:       // 檔案簽章不符
                                r = DSUI.com.lanmeno.dsclient.ui.net.NetCtrl.getInstance().fireDistributeFileAck(this.itemID, 4);
                                break;
                            case FileState_Init:                  // 初始
                            case FileState_Clean:                 // 已經清除
                            default:
                                r = 1;
                                break;
                        }

                        if (r == 0)
                        {
                            fileState = FileState_Clean;
                            RefreshObject();
                            return true;
                        }
                        else
                            return false;
                    }
                case 4: // 申請單已經關閉
                    {
                        if (fileState == FileState_Clean)
                            return false;
                        else
                        {
                            if (DSUI.com.lanmeno.dsclient.ui.net.NetCtrl.getInstance().fireDistributeFileAck(this.itemID, 6) == 0)
                            {
                                fileState = FileState_Clean;
                                RefreshObject();
                                return true;
                            }
                            else
                                return false;
                        }
                    }
            }
            return false;
        }
    }
}
