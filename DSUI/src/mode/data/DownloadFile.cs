/*
 * Holds one offline license request record and drives the download and acknowledgement of its
 * license file. Lists of records are built either from a semicolon-separated text file or from the
 * OfflineAgentLicFileInfo array returned by the client stub, and each record starts with fileState
 * at FileState_Init. Two integers carry the status: state is the request status as received, and
 * fileState is the local download status that downloadFile and the cancel methods move forward.
 * getState and getFileState turn those integers into display text through GUICtrl resource
 * strings. ExceptionInfo, in the same namespace, picks the message shown to the user for a caught
 * exception.
 */
using System;
using System.IO;
using DSUI.com.lanmeno.dsclient.ui.net;
using System.Windows.Forms;
using System.Collections.Generic;
using DSLib.com.lanmeno.dslib;
using DSUI.com.lanmeno.dsclient.ui.property;
using DSUI.com.lanmeno.dsclient.ui.setting;
using DSUI.com.lanmeno.dsclient.ui.form;
using DSUI.com.lanmeno.dsclient.ui.broker;
using DSShared.com.lanmeno.dsclient.util;
using DSLib.com.lanmeno.dslib.form.ctrl;
using ClientStub_CSharp;

namespace DSUI.com.lanmeno.dsclient.ui.mode.data
{
    [Serializable()]
    public class DownloadFile : IData
    {
        /// <summary>
        /// Values 0 to 7 are the fileState codes; getFileState maps the first five to resource text
        /// and the last three to fixed strings, and any other value falls to its formatted default.
        /// </summary>
        public const int FileState_Init = 0; //DSUI_InfoMsg_DownloadFile_Msg1
        public const int FileState_Downloading = 1; //DSUI_InfoMsg_DownloadFile_Msg2
        public const int FileState_Download_Success = 2; //DSUI_InfoMsg_DownloadFile_Msg3
        public const int FileState_Download_Error = 3; //DSUI_InfoMsg_DownloadFile_Msg4
        public const int FileState_Clean = 4; //DSUI_InfoMsg_DownloadFile_Msg5
        /// <summary>
        /// Codes 5 to 7 are set only by downloadFile, from server results 520, 521 and 522
        /// respectively.
        /// </summary>
        public const int FileState_Download_Error_LicenseCountOver = 5;
        public const int FileState_Download_Error_LicenseTypeError = 6;
        public const int FileState_Download_Error_LicenseException = 7;

        /// <summary>
        /// These public fields are filled by one of the two constructors; the text-file constructor
        /// leaves hostName and stateReason null.
        /// </summary>
        public string taskID; //申請TaskID
        public DateTime startTime; //離線申請開始時間
        public DateTime endTime; //離線申請結束時間
        public string hostID; //申請HostID
        public string hostName;
        public string offlineUser; //離線使用者
        public string reason; //離線申請原由
        public string startGroup; //開始申請人
        public string reviewer; //上層審核者
        /// <summary>
        /// Raw request status; getState, downloadFile and the cancel methods each branch on it: 3,
        /// 5 and 6 allow a download, while 4 and 9 allow an acknowledgement.
        /// </summary>
        public int state; //離線申請狀態
        public string stateReason; //離線狀態原由
        public int fileState; //下載檔案狀態

        public QueryOfflineDownloadForm qoForm;

        /// <summary>
        /// Replaces the contents of ret with one record per line of file. Empty lines and lines
        /// with fewer than nine fields are skipped, and extra fields are ignored. An exception
        /// while reading or converting, such as a non-numeric time field, is logged and stops the
        /// loop, so ret keeps the records added before that line. A missing file throws from the
        /// StreamReader constructor, which runs before the try, so that exception reaches the
        /// caller.
        /// </summary>
        public static void readFromFile(string file, List<DownloadFile> ret)
        {//將離線申請檔案清單結果Load到此
            ret.Clear();
            StreamReader input = new StreamReader(file);
            try
            {
                string line;
                while ((line = input.ReadLine()) != null)
                {
                    if (line.Length > 0)
                    {
                        string _t = ";"; //DSUI_Splite_Tag
                        // The split has no quoting, so a reason that contains ';' becomes extra
                        // tokens and only its first part lands in token[8]; for example
                        // "a;10;20;h;u;g;r;3;x;y" gives reason "x".
                        string[] token = line.Split(_t.ToCharArray());
                        if (token.Length >= 9)
                        {
                            ret.Add(new DownloadFile(token));
                        }
                    }
                }//end of while
            }
            catch (Exception e)
            {
                Logger.getInstance().logException(e);
            }
            finally
            {
                // Closing in finally releases the file handle on both the normal path and the
                // exception path.
                input.Close();
            }

        }//end of readFromFile

        /// <summary>
        /// A null array returns early and leaves ret with its earlier contents, while an empty
        /// array clears it; each info becomes one record, in array order.
        /// </summary>
        public static void readFromClientStub(OfflineAgentLicFileInfo[] infos, List<DownloadFile> ret)
        {//將離線申請檔案清單結果Load到此
            if (infos == null) { return; }

            ret.Clear();
            foreach (OfflineAgentLicFileInfo info in infos)
            {
                ret.Add(new DownloadFile(info));
            }
        }

        /// <summary>
        /// Expects at least nine tokens, in this order: task ID, start time, end time, host ID,
        /// offline user, start group, reviewer, state, reason. The time fields are parsed as Int32
        /// and then passed to GUtilCtrl.convertCToDateTime; non-numeric text or a value outside
        /// Int32 range throws, and readFromFile catches that.
        /// </summary>
        public DownloadFile(string[] token)
        {//透過離線檔案清單產生對應物件

            taskID = token[0];
            long itime = Convert.ToInt32(token[1]);
            startTime = GUtilCtrl.getInstance().convertCToDateTime(itime);
            long etime = Convert.ToInt32(token[2]);
            endTime = GUtilCtrl.getInstance().convertCToDateTime(etime);
            hostID = token[3];
            offlineUser = token[4];
            startGroup = token[5];
            reviewer = token[6];
            state = Convert.ToInt32(token[7]);
            reason = token[8];
            fileState = FileState_Init;
        }

        /// <summary>
        /// Copies every field from the stub record, including hostName and stateReason, which the
        /// text-file constructor does not set.
        /// </summary>
        public DownloadFile(OfflineAgentLicFileInfo info)
        {//透過離線檔案清單產生對應物件

            taskID = info.TaskID;
            startTime = GUtilCtrl.getInstance().convertCToDateTime(info.StartTime);
            endTime = GUtilCtrl.getInstance().convertCToDateTime(info.EndTime);
            hostID = info.HostID;
            hostName = info.HostName;
            offlineUser = info.OfflineUser;
            startGroup = info.StartGroup;
            reviewer = info.Reviewer;
            state = info.State;
            reason = info.Reason;
            stateReason = info.stateReason;
            fileState = FileState_Init;
        }

        public void setQueryOfflineDownloadForm(QueryOfflineDownloadForm f)
        {
            qoForm = f;
        }

        /// <summary>
        /// Maps the raw state to display text. States 1 and 2 share one message, and 3, 4, 5, 6 and
        /// 9 each have their own. Any other value, such as 7, is inserted into the format resource
        /// InfoMsg_QueryDecryptFile_Msg4.
        /// </summary>
        public string getState()
        {//取得離線狀態
            switch (state)
            {
                case 1:
                case 2:
                    return GUICtrl.getInstance().getResString("InfoMsg_QueryDecryptFile_Msg1");
                case 3:
                    return GUICtrl.getInstance().getResString("InfoMsg_QueryDecryptFile_Msg2");
                case 4:
                    return GUICtrl.getInstance().getResString("InfoMsg_QueryDecryptFile_Msg3");
                case 5:
                    return GUICtrl.getInstance().getResString("InfoMsg_QueryDecryptFile_Msg12");
                case 6:
                    return GUICtrl.getInstance().getResString("InfoMsg_QueryDecryptFile_Msg13");
                case 9:
                    return GUICtrl.getInstance().getResString("InfoMsg_QueryDecryptFile_Msg14");
                default:
                    return string.Format(GUICtrl.getInstance().getResString("InfoMsg_QueryDecryptFile_Msg4"), state);
            }
        }

        public string getFileState()
        {//取得檔案狀態資訊
            switch (fileState)
            {
                case FileState_Init:
                    return GUICtrl.getInstance().getResString("InfoMsg_DownloadFile_Msg1");
                case FileState_Downloading:
                    return GUICtrl.getInstance().getResString("InfoMsg_DownloadFile_Msg2");
                case FileState_Download_Success:
                    return GUICtrl.getInstance().getResString("InfoMsg_DownloadFile_Msg3");
                case FileState_Download_Error:
                    return GUICtrl.getInstance().getResString("InfoMsg_DownloadFile_Msg4");
                case FileState_Clean:
                    return GUICtrl.getInstance().getResString("InfoMsg_DownloadFile_Msg5");
                case FileState_Download_Error_LicenseCountOver:
                    return "[離線授權已經超過可用授權數]";
                case FileState_Download_Error_LicenseTypeError:
                    return "[伺服器無法產生離線授權]";
                case FileState_Download_Error_LicenseException:
                    return "[產生授權檔時發生非預期錯誤]";
                default:
                    // Reuses the fallback resource from getState, so an unknown fileState such as
                    // 8 shows the same format text as an unknown state.
                    return string.Format(GUICtrl.getInstance().getResString("InfoMsg_QueryDecryptFile_Msg4"), fileState);
            }
        }

        public string getStartTime()
        {
            // In a custom format string, '/' and ':' are replaced by the current culture's date
            // and time separators, so the output can differ from the literal pattern.
            return startTime.ToString("yyyy/MM/dd-HH:mm");
        }

        public string getEndTime()
        {
            return endTime.ToString("yyyy/MM/dd-HH:mm");
        }

        public string getHostID()
        {

            return hostID;
        }

        public string getHostName()
        {

            return hostName;
        }

        public string getOfflineUser()
        {
            return offlineUser;
        }

        public string getStartGroup()
        {
            return startGroup;
        }

        public string getReviewer()
        {
            return reviewer;
        }

        public string getReason()
        {
            return reason;
        }

        public string getStateReason()
        {
            return stateReason;
        }

        private void RefreshObject()
        {
        }

        /// <summary>
        /// Returns true only when state is 3, 5 or 6, the connection is up and alive, and the
        /// server call returns 200. For state 4 and any unlisted state it records
        /// FileState_Download_Error. When the network check fails it returns false and leaves
        /// fileState unchanged.
        /// </summary>
        public bool downloadFile(string outputFolder)
        {
            switch (state)
            {
                case 3:
                case 5:
                case 6:
                    {
                        NetCtrl netCtrl = NetCtrl.getInstance();
                        // Both the stored connection state and the live check must pass; because
                        // && short-circuits, checkIsAlive runs only when connectState is
                        // State_Connected.
                        if (netCtrl.connectState == NetCtrl.State_Connected && netCtrl.checkIsAlive())
                        {
                            fileState = FileState_Downloading;
                            RefreshObject();

                            // Each host gets its own subfolder under outputFolder, with ':'
                            // replaced by '-' because ':' is not valid in a Windows folder name.
                            // For example, outputFolder C:\out and host ID AA:BB give
                            // C:\out\AA-BB. CreateDirectory does nothing if the folder already
                            // exists.
                            string downloadFolder = outputFolder + @"\" + hostID.Replace(':', '-');
                            Directory.CreateDirectory(downloadFolder);
                            int ret = NetCtrl.getInstance().downloadOfflineAgentLicFile(hostID, downloadFolder, Global.BelroVioPolicyFile);
                            if (ret == 200)
                            {
                                fileState = FileState_Download_Success;
                                RefreshObject();
                                return true;
                            }
                            else
                            {
                                // Server codes 520, 521 and 522 map to the three license-specific
                                // error states, and any other non-200 result becomes the generic
                                // FileState_Download_Error.
                                switch (ret)
                                {
                                    case 520:
                                        fileState = FileState_Download_Error_LicenseCountOver;
                                        break;
                                    case 521:
                                        fileState = FileState_Download_Error_LicenseTypeError;
                                        break;
                                    case 522:
                                        fileState = FileState_Download_Error_LicenseException;
                                        break;
                                    default:
                                        fileState = FileState_Download_Error;
                                        break;
                                }
                                RefreshObject();
                                return false;
                            }
                        }
                        else
                        {
                            //網路未開啟不能下載檔案
                            return false;
                        }
                    }
                // State 4 has no download path and shares the default branch, which records a
                // download error without contacting the server.
                case 4:
                default:
                    fileState = FileState_Download_Error;
                    RefreshObject();
                    return false;
            }//end of switch
        }

        /// <summary>
        /// For states 4 and 9, acknowledges the request to the server and marks the record
        /// FileState_Clean when fireOfflineAgentAck returns 0. A record that is already clean
        /// returns false without a second acknowledgement. A non-zero result leaves fileState
        /// unchanged, so a later call can try again.
        /// </summary>
        public bool candelFile()
        {
            switch (state)
            {
                case 4:
                    if (fileState == FileState_Clean)
                    {
                        return false;
                    }
                    if (NetCtrl.getInstance().fireOfflineAgentAck(hostID) == 0)
                    {
                        fileState = FileState_Clean;
                        RefreshObject();
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                case 9:
                    if (fileState == FileState_Clean)
                    {
                        return false;
                    }
                    if (NetCtrl.getInstance().fireOfflineAgentAck(hostID) == 0)
                    {
                        fileState = FileState_Clean;
                        RefreshObject();
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                default:
                    return false;
            }
        }

        /// <summary>
        /// Reports whether autoCancelFile would send an acknowledgement: true for states 4 and 9
        /// unless the record is already FileState_Clean. It makes no network call.
        /// </summary>
        public bool canAutoCancel()
        {
            switch (state)
            {
                case 4:
                    if (fileState == FileState_Clean)
                    {
                        return false;
                    }
                    return true;
                case 9:
                    if (fileState == FileState_Clean)
                    {
                        return false;
                    }
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Has the same steps and results as candelFile; canAutoCancel tells in advance whether
        /// this call will contact the server.
        /// </summary>
        public bool autoCancelFile()
        {
            switch (state)
            {
                case 4:
                    if (fileState == FileState_Clean)
                    {
                        return false;
                    }
                    if (NetCtrl.getInstance().fireOfflineAgentAck(hostID) == 0)
                    {
                        fileState = FileState_Clean;
                        RefreshObject();
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                case 9:
                    if (fileState == FileState_Clean)
                    {
                        return false;
                    }
                    if (NetCtrl.getInstance().fireOfflineAgentAck(hostID) == 0)
                    {
                        fileState = FileState_Clean;
                        RefreshObject();
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                default:
                    return false;
            }
        }
    }

    /// <summary>
    /// Wraps a caught exception and decides what the UI shows for it; getException returns the
    /// exception unchanged.
    /// </summary>
    public class ExceptionInfo : IExceptionInfo
    {
        public Exception ex;

        public Exception getException()
        {
            return ex;
        }

        /// <summary>
        /// the handle of IExceptionInfo
        /// </summary>
        /// <param name="e"></param>
        public ExceptionInfo(Exception e)
        {
            this.ex = e;
        }

        /// <summary>
        /// get the showMsg to UI
        /// </summary>
        /// <returns></returns>
        public string getShowMessage()
        {
            // The checks run in order and the first match wins. A warning shows its own Message, a
            // file-in-use IOException shows a resource text, and a MINOZAInterfaceException
            // supplies its own resource text. Anything else shows a generic resource text.
            if (GUICtrl.getInstance().getMINOZAInterface().isWarning(ex))
            {
                return ex.Message;
            }
            else if (ex is IOException && ex.Message.IndexOf(" is being used by another process") != -1)
            { //有toFile正在被使用中無法被覆蓋
                // The file-in-use case is recognised by a substring of the exception message, not
                // by an error code.
                return GUICtrl.getInstance().getResString("ErrorMsg_Exception_Msg2");
            }
            else if (ex is MINOZAInterfaceException)
            {
                return ((MINOZAInterfaceException)ex).getResString();
            }
            else
            { return GUICtrl.getInstance().getResString("ErrorMsg_Exception_Msg1"); }
        }

        public bool hasDetailMsg()
        {
            // A null exception and a warning have no detail to show, and every other exception
            // does. The null test comes first, so isWarning is never called with null here.
            if (ex == null || GUICtrl.getInstance().getMINOZAInterface().isWarning(ex))
            {
                return false;
            }
            else
            {
                return true;
            }
        }
    }
}
