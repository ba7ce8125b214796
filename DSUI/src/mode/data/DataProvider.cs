/*
 * Holds the per-file records behind the client's exchange, decrypt-request and offline-request
 * screens. IData is the shared base: it keeps the last error (exInfo) and a tooltip, and it does
 * the file work itself. That work is either decrypting a file into place through a temp file and a
 * backup rename, or writing a converted copy through makeFreeViewFile. ExchangeFile and
 * QueryDecryptFile wrap a FileInfo with integer state codes that their getters turn into
 * resource-string display text. QueryDecryptFile also loads request lists, checks each file's MD5
 * against a stored signature and reports decrypt or cancel outcomes through fireDecryptFileAck.
 * OfflineOtherContent stores an offline request as a line-per-field file and as a tagged mail body
 * that it can parse back.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;

using DSUI.com.lanmeno.dsclient.ui.net;
using DSLib.com.lanmeno.dslib.form;
using MINOZA.EncTool;
using DSShared.com.lanmeno.dsclient.util;
using ClientStub_CSharp;
using DSUI.com.lanmeno.dsclient.ui.property;
using System.Globalization;
using DSShared.com.lanmeno.dsclient.property.config;
using DSUI.com.lanmeno.dsclient.ui.form.decrypt;

namespace DSUI.com.lanmeno.dsclient.ui.mode.data
{
  /// <summary>
  /// File row for the exchange and upload lists; state follows the State_ codes, filter gives the
  /// reason when state is State_Filter, and the getters below read both to pick display text and
  /// color.
  /// </summary>
  [Serializable]
  public class ExchangeFile : IData
  {
    /// <summary>
    /// Progress codes run from 1 (Init) to 7; State_Filter is -1 and marks a file excluded from
    /// processing, with the reason kept in filter.
    /// </summary>
    public const int State_Init = 1;
    public const int State_Exchanging = 2;
    public const int State_Exchange_Success = 3;
    public const int State_Exchange_Error = 4;
    public const int State_Uploading = 5;
    public const int State_Upload_Success = 6;
    public const int State_Upload_Error = 7;
    public const int State_Filter = -1;

    /// <summary>
    /// Reason codes for a filtered file; the values are not consecutive, and codes that getState
    /// does not map fall to an "[Unknown(n)]" label.
    /// </summary>
    public const int Filter_None = 0;
    public const int Filter_WriteTokenError = 2;
    public const int Filter_RoleTokenError = 3;
    public const int Filter_SecureLevelError = 4;
    public const int Filter_EncFileTypeError = 5;
    public const int Filter_OldEncFile = 10;
    public const int Filter_DS55Error = 11;
    public const int Filter_ExpireFile = 12;
    public const int Filter_OtherError = 99;

    public int state = State_Init;
    public int filter = Filter_None;
    public System.IO.FileInfo fileInfo;

    /// <summary>
    /// Puts a file back to State_Init and clears the inherited tooltip and exInfo so it can be
    /// processed again; a filtered file keeps State_Filter and its messages, so filtering survives
    /// a reset.
    /// </summary>
    public void resetToInit()
    {
      switch (state)
      {
        case State_Filter:
          return;
        default:
          state = State_Init;
          tooltip = null;
          exInfo = null;
          break;
      }
      return;
    }

    /// <summary>
    /// Red marks the three problem states (State_Filter, State_Exchange_Error, State_Upload_Error);
    /// every other state, including success and in-progress, is drawn black.
    /// </summary>
    public Color getStateColor()
    {
      switch (state)
      {
        case ExchangeFile.State_Filter:
          return Color.Red;
        default:
          switch (state)
          {
            case ExchangeFile.State_Exchange_Error:
              return Color.Red;
            default:
              switch (state)
              {
                case ExchangeFile.State_Upload_Error:
                  return Color.Red;
                default:
                  return Color.Black;
              }
          }
      }
    }

    /// <summary>
    /// Only wraps the path; the file need not exist, and isExist reports whether it does.
    /// </summary>
    public ExchangeFile(string filename)
    {
      fileInfo = new System.IO.FileInfo(filename);
    }

    public bool isExist()
    {
      return fileInfo.Exists;
    }

    /// <summary>
    /// Text for the exchange list. For a filtered file the filter code picks the message;
    /// Filter_ExpireFile returns a fixed literal instead of a resource string, and an unmapped code
    /// such as 99 gives "[Unknown(99)]". Upload states 5 to 7 are not handled here and give an
    /// empty string.
    /// </summary>
    public String getState()
    {
      switch (state)
      {
        case State_Init:
          return GUICtrl.getInstance().getResString("InfoMsg_ExchangeFile_Msg1");
        case State_Exchanging:
          return GUICtrl.getInstance().getResString("InfoMsg_ExchangeFile_Msg2");
        case State_Exchange_Success:
          return GUICtrl.getInstance().getResString("InfoMsg_ExchangeFile_Msg3");
        case State_Exchange_Error:
          return GUICtrl.getInstance().getResString("InfoMsg_ExchangeFile_Msg4");
        case State_Filter:
          switch (filter)
          {
            case Filter_None:
              return GUICtrl.getInstance().getResString("Filter_Msg1");
            case Filter_WriteTokenError:
              return GUICtrl.getInstance().getResString("Filter_Msg3");
            case Filter_RoleTokenError:
              return GUICtrl.getInstance().getResString("Filter_Msg4");
            case Filter_SecureLevelError:
              return GUICtrl.getInstance().getResString("Filter_Msg5");
            case Filter_EncFileTypeError:
              return GUICtrl.getInstance().getResString("Filter_Msg9");
            case Filter_OldEncFile:
              return GUICtrl.getInstance().getResString("Filter_Msg10");
            case Filter_DS55Error:
              return GUICtrl.getInstance().getResString("Filter_Msg11");
            case Filter_ExpireFile:
              return "[已回收文件]";
            case Filter_OtherError:
            default:
              return "[Unknown(" + filter + ")]";
          }
        default:
          return "";
      }
    }

    /// <summary>
    /// Upload-list counterpart of getState: it handles Init and the three upload states, so
    /// exchange states 2 to 4 give an empty string. Only Filter_None and Filter_EncFileTypeError
    /// have literal text; any other filter code, for example 2, yields "[Unknown(2)]".
    /// </summary>
    public String getUploadState()
    {
      switch (state)
      {
        case State_Init:
          return GUICtrl.getInstance().getResString("InfoMsg_DecryptFile_Msg5");
        case State_Uploading:
          return GUICtrl.getInstance().getResString("InfoMsg_DecryptFile_Msg6");
        case State_Upload_Success:
          return GUICtrl.getInstance().getResString("InfoMsg_DecryptFile_Msg7");
        case State_Upload_Error:
          return GUICtrl.getInstance().getResString("InfoMsg_DecryptFile_Msg8");
        case State_Filter:
          switch (filter)
          {
            case Filter_None:
              return "不過濾";
            case Filter_EncFileTypeError:
              return "[流通檔]";
            case Filter_OtherError:
            default:
              return "[Unknown(" + filter + ")]";
          }
        default:
          return "";
      }
    }

    public String getFileName()
    {
      return fileInfo.Name;
    }

    public String getExt()
    {
      return fileInfo.Extension;
    }

    /// <summary>
    /// In a custom format string the / and : are replaced by the current culture's date and time
    /// separators, so the output is not fixed to those characters.
    /// </summary>
    public String getDate()
    {
      return fileInfo.LastWriteTime.ToString("yyyy/MM/dd-HH:mm:ss");
    }

    /// <summary>
    /// Picks the largest unit the size reaches, testing GB, MB, then KB, and formats with digit
    /// grouping and up to two decimals. Example: 1536 fails the GB and MB tests, passes 1024, and
    /// 1536/1024 = 1.5 is shown as "1.5 KB"; 1023 falls through to "1023 B", as do zero and
    /// negative sizes.
    /// </summary>
    public static String sizeConvert(long size)
    {
      long[] S = new long[]{ 1073741824, 1048576, 1024 };
      String[] N = new String[]{ "GB", "MB", "KB" };
      for (int i = 0; i < S.Length; ++i)
      {
        if (size >= S[i])
        {
          return String.Format( "{0:#,##0.##} " + N[i],(double)size / S[i]);
        }
      }
      return String.Format("{0} B" , size);
    }

    /// <summary>
    /// FileInfo.Length throws when the file does not exist, so a file that may be gone should be
    /// checked with isExist first.
    /// </summary>
    public String getSize()
    {
      return sizeConvert(fileInfo.Length);
    }

    public String getPath()
    {
      return fileInfo.DirectoryName;
    }

    private string GetMD5HashFromFile(String fileName)
    {
      return DSShared.com.lanmeno.dsclient.util.DSClibInterface.getInstance().DSClib_GetFileMD5(fileName);
    }
  }

  /// <summary>
  /// Base for the file rows: exInfo and tooltip hold the outcome of the last operation, and the
  /// methods below do the actual file work, reporting failure through exInfo plus a -1 return
  /// rather than by throwing.
  /// </summary>
  public class IData
  {
    /// <summary>
    /// Set by decryptExceptionHandle on failure; decryptFile_UserMode clears it at the end of a
    /// successful run, while exchangeFile only sets it on failure.
    /// </summary>
    public ExceptionInfo exInfo;
    public String tooltip;

    /// <summary>
    /// Decides whether a file may be written into dstPath when a file with the same name may
    /// already be there. The three ref flags carry the user's answer across a batch: once
    /// checkForAll is set, later files reuse isOverwrite without asking. Returns true when there is
    /// nothing to overwrite or overwriting was chosen; on cancel it sets isCancel and returns
    /// false.
    /// </summary>
    public bool checkOverwrite(WaitingCancelForm wcForm, String dstPath, FileInfo fileInfo, ref bool checkForAll, ref bool isOverwrite, ref bool isCancel)
    {
      // The name is joined with a literal backslash, so dstPath is expected without a trailing
      // separator.
      FileInfo dstFileInfo = new FileInfo(dstPath + @"\" + fileInfo.Name);
      if (dstFileInfo == null || !dstFileInfo.Exists)
        return true;

      if (checkForAll)
        return isOverwrite;

      // The waiting form is shown first so it can own the dialog; a cancel already pressed there
      // ends the check before any dialog opens.
      wcForm.TriggerShowNow();
      if (wcForm.isCancel)
      {
        isCancel = wcForm.isCancel;
        return false;
      }
      OverWriteCheckForm ownForm = new OverWriteCheckForm(GUICtrl.getInstance().dsFormLib);
      ownForm.setFileInfo(dstFileInfo,fileInfo);
      ownForm.ShowDialog(wcForm);
      if (ownForm.isCancel)
      {
        isCancel = ownForm.isCancel;
        return false;
      }
      // Both flags are copied only after a non-cancelled answer, so a cancel leaves checkForAll
      // and isOverwrite as they were.
      checkForAll = ownForm.isCheckForAll;
      isOverwrite = ownForm.isOverwrite;
      return isOverwrite;
    }

    /// <summary>
    /// Passing null clears the stored error; any exception is wrapped in ExceptionInfo for display.
    /// </summary>
    public void decryptExceptionHandle(Exception ex)
    {
      if (ex == null)
      {
        exInfo = null;
        return;
      }
      exInfo = new ExceptionInfo(ex);
    }

    /// <summary>
    /// Errors are logged and swallowed, so a failure here shows up only when the caller later
    /// deletes or overwrites the file.
    /// </summary>
    protected void disableReadOnlyAttribute(String filename)
    {
      try
      {
        System.IO.FileAttributes attr = System.IO.File.GetAttributes(filename);
        if ((attr & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
        {
          System.IO.File.SetAttributes(filename, attr & (~FileAttributes.ReadOnly));
        }
      }
      catch (Exception ex)
      {
        DSShared.com.lanmeno.dsclient.util.Logger.getInstance().logException(ex);
      }
    }

    /// <summary>
    /// Finds a free name for moving a file aside: first name.src, then name.src.0, name.src.1 and
    /// so on. Example: if report.doc.src and report.doc.src.0 exist, the loop tries .src.0 and then
    /// returns report.doc.src.1. After 10000 taken names, or on any exception, it returns name.src
    /// even if that name exists.
    /// </summary>
    public String getBackupSrcFilename(String filename)
    {
      try
      {
        String backupFile = filename + ".src";
        int fileIdx = 0;
        while (File.Exists(backupFile))
        {
          backupFile = filename + ".src." + (fileIdx++);
          if (fileIdx > 10000)
          {
            backupFile = filename + ".src";
            break;
          }
        }
        return backupFile;
      }
      catch (Exception)
      {
        return filename + ".src";
      }
    }

    /// <summary>
    /// Path.GetTempFileName creates an empty file to reserve the name; deleting it leaves only a
    /// free path for the caller to create or move a file onto.
    /// </summary>
    public String getTempFilename()
    {
      String tFile = Path.GetTempFileName();
      File.Delete(tFile);
      return tFile;
    }

    /// <summary>
    /// Keeps drawing working temp names until one does not exist, because decryptFile_UserMode
    /// copies or moves into this path and File.Copy and File.Move fail when the target exists.
    /// </summary>
    public String getConfigTempFilename()
    {
      String tFile = DSShared.com.lanmeno.dsclient.util.Global.getWorkingTempFilename();
      while (File.Exists(tFile))
        tFile = DSShared.com.lanmeno.dsclient.util.Global.getWorkingTempFilename();
      return tFile;
    }

    /// <summary>
    /// Decrypts fileInfo in stages: decrypt (or plain copy) into a working temp file, move any
    /// existing target aside to a backup name, move the temp file onto the target, restore the
    /// source's attributes, then delete the backup. Returns 0 on success. A failing stage records
    /// exInfo, logs, reports through agent_WriteException and returns -1, and the files left by
    /// earlier stages stay on disk.
    /// </summary>
    public int decryptFile_UserMode(FileInfo fileInfo, bool isSourceDecrypt, String dst, String privatekey)
    {
      // With isSourceDecrypt the source file itself is the target; otherwise the target is dst
      // plus the file name joined with no separator, so dst must end with one.
      String srcFilename = "";
      if (isSourceDecrypt)
        srcFilename = fileInfo.FullName;
      else
        srcFilename = dst + fileInfo.Name;

      // When isProtectDecSource is on, " - Dec" goes before the extension so the source is not
      // overwritten. Example: C:\docs\plan.xlsx becomes C:\docs\plan - Dec.xlsx. Replace acts on
      // every occurrence of separator-plus-name in the path.
      if (DSSettingCtrl.getInstance().isProtectDecSource())
      {
        String baseFileName = System.IO.Path.GetFileName(srcFilename);
        String noExtFilename = System.IO.Path.GetFileNameWithoutExtension(srcFilename);
        String fileExt = System.IO.Path.GetExtension(srcFilename);
        srcFilename = srcFilename.Replace(System.IO.Path.DirectorySeparatorChar + baseFileName, System.IO.Path.DirectorySeparatorChar + noExtFilename + " - Dec" + fileExt);
      }

      String cacheFile = getConfigTempFilename();

      // save file attrs
      FileAttrsCloner faCloner = null;
      // Attributes are read before any move, since in source mode the source path is about to be
      // replaced; a failure here only loses the attribute restore, not the decrypt.
      try
      {
        faCloner = new FileAttrsCloner(fileInfo.FullName);
      }
      catch (Exception ex)
      {
        DSShared.com.lanmeno.dsclient.util.Logger.getInstance().logException(ex);
      }

      try
      {
        // Encrypted files are decrypted with privatekey into the temp file; anything else is
        // copied unchanged, so plain files go through the same replace steps.
        if (GUICtrl.getInstance().getMINOZAInterface().isSecuFileEx(fileInfo.FullName))
          GUICtrl.getInstance().getMINOZAInterface().decryptFileEx(privatekey, fileInfo.FullName, cacheFile);
        else
          System.IO.File.Copy(fileInfo.FullName, cacheFile);
      }
      catch (Exception ex)
      {
        DSUIException dsuiEx = new DSUIException("解密檔案(" + fileInfo.FullName + ")至(" + cacheFile + ")發生錯誤.", ex);
        decryptExceptionHandle(dsuiEx);

        DSShared.com.lanmeno.dsclient.util.Logger.getInstance().logException(dsuiEx);
        GUICtrl.getInstance().agent_WriteException(dsuiEx);
        return -1;
      }
      // Move the old Src File
      String backupFilename = getBackupSrcFilename(srcFilename);
      try
      {
        // The existing target is moved aside because File.Move will not overwrite. If this fails
        // the method returns with the decrypted temp file left at cacheFile.
        if (System.IO.File.Exists(srcFilename))
          System.IO.File.Move(srcFilename, backupFilename);
      }
      catch (Exception ex)
      {
        DSUIException dsuiEx = new DSUIException("無法解密檔案, 該檔案可能正被使用中. " + Environment.NewLine + "[移動檔案(" + srcFilename + ")至(" + backupFilename + ")發生錯誤]", ex);
        decryptExceptionHandle(dsuiEx);

        DSShared.com.lanmeno.dsclient.util.Logger.getInstance().logException(dsuiEx);
        GUICtrl.getInstance().agent_WriteException(dsuiEx);
        return -1;
      }

      try
      {
        // If this move fails, the previous target stays under backupFilename and nothing takes its
        // place at srcFilename.
        System.IO.File.Move(cacheFile, srcFilename);
      }
      catch (Exception ex)
      {
        DSUIException dsuiEx = new DSUIException("解密檔案-移動檔案(" + cacheFile + ")至(" + srcFilename + ")發生錯誤.", ex);
        decryptExceptionHandle(dsuiEx);

        DSShared.com.lanmeno.dsclient.util.Logger.getInstance().logException(dsuiEx);
        GUICtrl.getInstance().agent_WriteException(dsuiEx);
        return -1;
      }

      try
      {
        // A missing cloner is only logged; the decrypted file then keeps whatever attributes the
        // move gave it.
        if (faCloner != null)
        {
          faCloner.CloneTo(srcFilename);
        }
        else
        {
          Logger.getInstance().logMsg("IData.decryptFile_UserMode.FileAttrsCloner is null.");
        }
      }
      catch (Exception ex)
      {
        DSShared.com.lanmeno.dsclient.util.Logger.getInstance().logException(ex);
      }

      // Cleanup failures are ignored, so a leftover backup does not turn a finished decrypt into
      // an error.
      try
      {
        // try to clear the Backup file.
        if (System.IO.File.Exists(backupFilename))
        {
          // File.Delete refuses read-only files, so the flag is cleared first.
          disableReadOnlyAttribute(backupFilename);
          System.IO.File.Delete(backupFilename);
        }
      }
      catch (Exception)
      {
      }

      // Icon refresh for the new file runs only when the configuration enables it.
      if (ConfigListCtrl.getInstance().enableIconChangeNotify())
        GUICtrl.getInstance().getMINOZAInterface().iconChangeNotify(srcFilename);

      // Clears exInfo so a successful retry drops the error from an earlier attempt.
      decryptExceptionHandle(null);

      return 0;
    }

    /// <summary>
    /// Writes a converted copy of fileInfo into dst, or into a subfolder named after the secuID
    /// file when one is given, through makeFreeViewFile. The key, the secuID string, m, p, t, the
    /// two converted times, acl and wmTemplate are passed straight through. Returns 0 on success,
    /// or -1 with exInfo set.
    /// </summary>
    public int exchangeFile(FileInfo fileInfo, long s, long e, int t, String m, String p, SecuIDFile secuID, String dst, String privateKey, int acl, String wmTemplate, WatermarkInfo wmInfo)
    {
      String srcFilename = fileInfo.FullName;

      // dst is joined by plain concatenation, so it must end with a separator; the subfolder gets
      // a trailing backslash for the same reason.
      String targetPath = dst;
      if (secuID != null)
      {
        targetPath += Path.GetFileNameWithoutExtension(secuID.fileInfo.Name) + "\\";
      }
      DirectoryInfo dstPath = new DirectoryInfo(targetPath);
      // Create does nothing when the folder already exists, so repeated conversions into one
      // folder do not fail here.
      dstPath.Create();

      String dstFilename = targetPath + fileInfo.Name;

      String private_key = privateKey;
      String sID = secuID == null ? null : secuID.getSecuID();
      String m_c_Key = m;
      String m_c_Key_p = p;
      int o = t;
      // s and e go through convertCToDateTime before the call, the same conversion
      // QueryDecryptFile uses for its request times.
      DateTime sDate = GUtilCtrl.getInstance().convertCToDateTime(s);
      DateTime eDate = GUtilCtrl.getInstance().convertCToDateTime(e);

      try
      {
        // Paths are compared upper-cased, so case alone does not hide a match; converting onto the
        // source would delete it in the next step, so this case is refused.
        if (fileInfo.FullName.ToUpper() == dstFilename.ToUpper())
          throw new DSUIException("目的檔路徑和來源檔相同, 無法執行轉換.( target:" + dstFilename + ")");

        // Earlier output is removed so makeFreeViewFile writes a new file.
        if (System.IO.File.Exists(dstFilename))
          System.IO.File.Delete(dstFilename);
        GUICtrl.getInstance().getMINOZAInterface().makeFreeViewFile(srcFilename, dstFilename, private_key, sID, m_c_Key,
              m_c_Key_p, o, sDate, eDate, acl, wmTemplate);

        if (ConfigListCtrl.getInstance().enableIconChangeNotify())
          GUICtrl.getInstance().getMINOZAInterface().iconChangeNotify(dstFilename);
      }
      catch (Exception ex)
      {
        // A DSUIException, such as the same-path refusal above, keeps its own message; any other
        // exception is wrapped with the source and target paths for the log and display.
        if (ex is DSUIException)
        {
          this.decryptExceptionHandle(ex);
          DSShared.com.lanmeno.dsclient.util.Logger.getInstance().logException(ex);
          GUICtrl.getInstance().agent_WriteException(ex);
        }
        else
        {
          DSUIException dsuiEx = new DSUIException("轉流通檔案(" + fileInfo.FullName + ")至(" + dstFilename + ")發生錯誤.", ex);
          this.decryptExceptionHandle(dsuiEx);
          DSShared.com.lanmeno.dsclient.util.Logger.getInstance().logException(dsuiEx);
          GUICtrl.getInstance().agent_WriteException(dsuiEx);
        }
        return -1;
      }
      return 0;
    }
  }

  /// <summary>
  /// An offline-use request made of host name, host GUID, requested start and end times and a
  /// free-text reason. It is stored in a line-per-field file and in a tagged mail body that
  /// parseContent reads back.
  /// </summary>
  public class OfflineOtherContent
  {
    public String hostName;
    public String hostGUID;
    public String macAddress;
    public String reason;

    /// <summary>
    /// Static, so the constructor's resource lookups replace these literals for every instance;
    /// generateMailContent uses the same resource keys for its labels, which lets parseContent
    /// match them.
    /// </summary>
    private static String HostNameTag = "主機名稱：";
    private static String StartDateTag = "申請開始時間：";
    private static String EndDateTag = "申請結束時間：";
    private static String ReasonTag = "申請原因：";
    private static String HostGUIDTag = "主機代碼：";

    /// <summary>
    /// DateTime.MinValue stands for a time that was missing or could not be parsed.
    /// </summary>
    public DateTime startDate = DateTime.MinValue;
    public DateTime endDate = DateTime.MinValue;
    private System.Globalization.CultureInfo provider = System.Globalization.CultureInfo.InvariantCulture;
    /// <summary>
    /// Accepts one- or two-digit month and day, with or without a "GMT" plus offset suffix; the
    /// suffixed forms match what writeToFile and generateMailContent produce with "zzz".
    /// </summary>
    private String[] DateFormat = new String[] { "yyyy/MM/dd HH:mm", "yyyy/M/dd HH:mm", "yyyy/MM/d HH:mm", "yyyy/M/d HH:mm", 
                                               "yyyy/MM/dd HH:mm 'GMT'K", "yyyy/M/dd HH:mm 'GMT'K", "yyyy/MM/d HH:mm 'GMT'K", "yyyy/M/d HH:mm 'GMT'K" };

    public OfflineOtherContent()
    {
      HostNameTag = GUICtrl.getInstance().getResString("Info_OfflineOtherContent_Msg7");
      HostGUIDTag = GUICtrl.getInstance().getResString("Info_OfflineOtherContent_Msg3");
      StartDateTag = GUICtrl.getInstance().getResString("Info_OfflineOtherContent_Msg4");
      EndDateTag = GUICtrl.getInstance().getResString("Info_OfflineOtherContent_Msg5");
      ReasonTag = GUICtrl.getInstance().getResString("Info_OfflineOtherContent_Msg6"); 
    }

    /// <summary>
    /// Reads the layout writeToFile writes: host name, host GUID, start time, end time, then every
    /// remaining line joined into reason. An unparsable or missing time line becomes MinValue;
    /// returns false only when the file does not exist.
    /// </summary>
    public bool readFromFile(String filename)
    {
      if (!System.IO.File.Exists(filename))
        return false;
      System.IO.StreamReader fp = new System.IO.StreamReader(new System.IO.FileStream(filename, System.IO.FileMode.Open));
      hostName = fp.ReadLine();
      hostGUID = fp.ReadLine();
      try
      {
        String dateTime = fp.ReadLine();
        // ParseExact throws on the null that ReadLine returns at end of file, so a short file also
        // gets MinValue here.
        startDate = DateTime.ParseExact(dateTime, DateFormat, provider, System.Globalization.DateTimeStyles.AllowWhiteSpaces);
      }
      catch (Exception)
      {
        startDate = DateTime.MinValue;
      }
      try
      {
        String dateTime = fp.ReadLine();
        endDate = DateTime.ParseExact(dateTime, DateFormat, provider, System.Globalization.DateTimeStyles.AllowWhiteSpaces);
      }
      catch (Exception)
      {
        endDate = DateTime.MinValue;
      }
      reason = fp.ReadLine();
      String tReason;
      // Joining the remaining lines restores a multi-line reason that writeToFile wrote in a
      // single WriteLine.
      while ((tReason = fp.ReadLine()) != null)
      {
        reason += System.Environment.NewLine + tReason;
      }
      fp.Close();
      return true;
    }

    /// <summary>
    /// Times are written with the "GMT" plus offset suffix so readFromFile can restore them with
    /// the 'GMT'K formats.
    /// </summary>
    public void writeToFile(String filename)
    {
      if (System.IO.File.Exists(filename))
        System.IO.File.Delete(filename);
      System.IO.StreamWriter fp = new System.IO.StreamWriter(new System.IO.FileStream(filename, System.IO.FileMode.Create));
      fp.WriteLine(hostName);
      fp.WriteLine(hostGUID);
      fp.WriteLine(startDate.ToString("yyyy/MM/dd HH:mm \"GMT\"zzz"));
      fp.WriteLine(endDate.ToString("yyyy/MM/dd HH:mm \"GMT\"zzz"));
      fp.WriteLine(reason);
      fp.Flush();
      fp.Close();
    }

    public String generateMailTiltle()
    {
      return String.Format(GUICtrl.getInstance().getResString("Info_OfflineOtherContent_Msg1"), GUICtrl.getInstance().getProductName());
    }

    /// <summary>
    /// Lines are a header, then host name, host GUID, start, end and reason, each label followed
    /// directly by its value; reason comes last so parseContent can treat everything after its
    /// label as reason text.
    /// </summary>
    public String generateMailContent()
    {
      String CONTENT = GUICtrl.getInstance().getResString("Info_OfflineOtherContent_Msg2") + System.Environment.NewLine +
                       GUICtrl.getInstance().getResString("Info_OfflineOtherContent_Msg7") + hostName + System.Environment.NewLine +
                       GUICtrl.getInstance().getResString("Info_OfflineOtherContent_Msg3") + hostGUID + System.Environment.NewLine +
                       GUICtrl.getInstance().getResString("Info_OfflineOtherContent_Msg4") + startDate.ToString("yyyy/MM/dd HH:mm \"GMT\"zzz") + System.Environment.NewLine +
                       GUICtrl.getInstance().getResString("Info_OfflineOtherContent_Msg5") + endDate.ToString("yyyy/MM/dd HH:mm \"GMT\"zzz") + System.Environment.NewLine +
                       GUICtrl.getInstance().getResString("Info_OfflineOtherContent_Msg6") + reason;
      return CONTENT;
    }

    /// <summary>
    /// Fills fields from a body made by generateMailContent by matching each line against the label
    /// tags; returns true if any label was found. After the reason label, every later line is
    /// appended to reason unchanged, even one starting with another label. Fields whose labels are
    /// absent keep their current values.
    /// </summary>
    public bool parseContent(String str)
    {
      bool ret = false;
      System.IO.StringReader sr = new System.IO.StringReader(str);

      String readLine;
      bool isReason = false;

      while ((readLine = sr.ReadLine()) != null)
      {
        if (isReason)
        {
          reason += System.Environment.NewLine + readLine;
          continue;
        }

        // The label is cut off with Substring, so the value is whatever follows it on the line,
        // spaces included.
        if (readLine.StartsWith(HostNameTag))
        {
          hostName = readLine.Substring(HostNameTag.Length);
          ret = true;
        }
        else if (readLine.StartsWith(HostGUIDTag))
        {
          hostGUID = readLine.Substring(HostGUIDTag.Length);
          ret = true;
        }
        else if (readLine.StartsWith(ReasonTag))
        {
          reason = readLine.Substring(ReasonTag.Length);
          ret = true;
          isReason = true;
        }
        else if (readLine.StartsWith(StartDateTag))
        {
          ret = true;
          // A bad time sets MinValue but still counts as a match for the return value.
          String dateTime = readLine.Substring(StartDateTag.Length);
          try
          {
            startDate = DateTime.ParseExact(dateTime, DateFormat, provider, System.Globalization.DateTimeStyles.AllowWhiteSpaces);
          }
          catch (Exception)
          {
            startDate = DateTime.MinValue;
          }
        }
        else if (readLine.StartsWith(EndDateTag))
        {
          ret = true;
          String dateTime = readLine.Substring(EndDateTag.Length);
          try
          {
            endDate = DateTime.ParseExact(dateTime, DateFormat, provider, System.Globalization.DateTimeStyles.AllowWhiteSpaces);
          }
          catch (Exception)
          {
            endDate = DateTime.MinValue;
          }
        }
      }
      return ret;
    }
  }

  /// <summary>
  /// A decrypt request from the server for one local file: state holds the request's
  /// DecryptFileItemInfo state, while fileState tracks the local file from MD5 check through
  /// decrypting to Clean once a cancel ack returns 0.
  /// </summary>
  [Serializable]
  public class QueryDecryptFile : IData
  {
    /// <summary>
    /// Local file codes; the constructors set Init, FileNotExist or FileMd5NotMatch, and the
    /// decrypt and cancel methods move to the others.
    /// </summary>
    public const int FileState_Init = 0;
    public const int FileState_FileNotExist = 1;
    public const int FileState_FileMd5NotMatch = 2;
    public const int FileState_Decrypting = 3;
    public const int FileState_Decrypt_Success = 4;
    public const int FileState_Decrypt_Error = 5;
    public const int FileState_Clean = 6;

    public FileInfo fileInfo;
    public String itemID;
    public String taskID;
    public DateTime requestTime;
    public DateTime demandDate;
    public String hostID;
    public String reason;
    public String startGroup;
    public String reviewer;
    public int state;
    public String stateReason = "";
    public String fileSignature;
    public String filename;
    public int fileState = FileState_Init;

    public QueryDecryptForm qdForm = null;

    /// <summary>
    /// Loads one request per non-empty line of semicolon-separated fields, replacing the list's
    /// contents; lines with fewer than 11 fields are skipped. An exception from a bad line, such as
    /// a non-numeric time, is logged and ends reading, and the requests read before it are kept.
    /// </summary>
    public static void readFromFile(String file, List<QueryDecryptFile> ret)
    {
      ret.Clear();
      StreamReader fp = new StreamReader(file);
      try
      {
        String readLine;
        while ((readLine = fp.ReadLine()) != null)
        {
          if (readLine.Length == 0)
            continue;
          String token = ";";
          // The file name is the last field, so a name holding ';' splits into extra fields that
          // the constructor joins back.
          String[] field = readLine.Split(token.ToCharArray());
          if (field.Length < 11)
          {
            continue;
          }
          ret.Add(new QueryDecryptFile(field));
        }
      }
      catch (Exception ex)
      {
        DSShared.com.lanmeno.dsclient.util.Logger.getInstance().logException(ex);
      }
      finally
      {
        fp.Close();
      }
    }

    /// <summary>
    /// A null array returns at once and leaves ret untouched; otherwise the list is replaced, and
    /// an item whose constructor throws is logged and skipped.
    /// </summary>
    public static void readFromClientStub(DecryptFileItemInfo[] itemInfo, List<QueryDecryptFile> ret)
    {
      if (itemInfo == null)
        return;
      ret.Clear();
      foreach (DecryptFileItemInfo info in itemInfo)
      {
        try
        {
          ret.Add(new QueryDecryptFile(info));
        }
        catch (Exception ex)
        {
          DSShared.com.lanmeno.dsclient.util.Logger.getInstance().logMsg("[QueryDecryptFile] (" + info.Filename + ")");
          DSShared.com.lanmeno.dsclient.util.Logger.getInstance().logException(ex);
        }
      }
    }

    /// <summary>
    /// Copies the stub fields, then classifies the local file: Init when it exists and its MD5
    /// matches fileSignature, FileMd5NotMatch when it exists but differs, FileNotExist otherwise.
    /// The hashing happens here, so building a list reads every existing file.
    /// </summary>
    public QueryDecryptFile(DecryptFileItemInfo info)
    {
      itemID = info.ItemID;
      taskID = info.TaskID;
      requestTime = GUtilCtrl.getInstance().convertCToDateTime(info.RequestTime);
      demandDate = GUtilCtrl.getInstance().convertCToDateTime(info.DemandDate);
      hostID = info.HostID;
      reason = info.Reason;
      startGroup = info.StartGroup;
      reviewer = info.Reviewer;
      state = info.State;
      stateReason = info.stateReason;
      fileSignature = info.FileSignature;
      filename = info.Filename;
      fileInfo = new FileInfo(filename);
      fileState = FileState_Init;
      if (fileInfo.Exists)
      {
        if (checkMd5())
        {
          fileState = FileState_Init;
        }
        else
        {
          fileState = FileState_FileMd5NotMatch;
        }
      }
      else
      {
        fileState = FileState_FileNotExist;
      }
    }

    /// <summary>
    /// Field order: item ID, task ID, request time, demand date, host ID, reason, start group,
    /// reviewer, state, signature, and file name.
    /// </summary>
    public QueryDecryptFile(String[] token)
    {
      // Times arrive as numeric strings for convertCToDateTime; Convert throws on non-numeric
      // text, which ends readFromFile's loop.
      itemID = token[0];
      taskID = token[1];
      long reqTime = Convert.ToInt64(token[2]);
      requestTime = GUtilCtrl.getInstance().convertCToDateTime(reqTime);
      long dDate = Convert.ToInt64(token[3]);
      demandDate = GUtilCtrl.getInstance().convertCToDateTime(dDate);
      hostID = token[4];
      reason = token[5];
      startGroup = token[6];
      reviewer = token[7];
      state = Convert.ToInt32(token[8]);
      fileSignature = token[9];
      filename = token[10];
      // Fields past the eleventh belong to the file name. Example: "C:\a;b.txt" arrives as
      // token[10] "C:\a" and token[11] "b.txt" and is rebuilt as "C:\a;b.txt".
      for (int i = 11; i < token.Length; ++i)
      {
        filename += ";";
        filename += token[i];
      }
      fileInfo = new FileInfo(filename);
      fileState = FileState_Init;
      // Same classification as the stub constructor.
      if (fileInfo.Exists)
      {
        if (checkMd5())
        {
          fileState = FileState_Init;
        }
        else
        {
          fileState = FileState_FileMd5NotMatch;
        }
      }
      else
      {
        fileState = FileState_FileNotExist;
      }
    }

    public void setQueryDecryptForm(QueryDecryptForm f)
    {
      qdForm = f;
    }

    /// <summary>
    /// Init and Upload share one message; any other unlisted state is shown by number through the
    /// Msg4 format.
    /// </summary>
    public String getState()
    {
      switch (state)
      {
        case DecryptFileItemInfo.State_Init:
        case DecryptFileItemInfo.State_Upload:
          return GUICtrl.getInstance().getResString("InfoMsg_QueryDecryptFile_Msg1");
        case DecryptFileItemInfo.State_Auth:
          return GUICtrl.getInstance().getResString("InfoMsg_QueryDecryptFile_Msg2");
        case DecryptFileItemInfo.State_Decrypted:
          return GUICtrl.getInstance().getResString("InfoMsg_QueryDecryptFile_Msg3");
        default:
          return String.Format(GUICtrl.getInstance().getResString("InfoMsg_QueryDecryptFile_Msg4"), state);
      }
    }

    /// <summary>
    /// Unknown codes reuse the same number-format message as getState.
    /// </summary>
    public String getFileState()
    {
      switch (fileState)
      {
        case FileState_Init:
          return GUICtrl.getInstance().getResString("InfoMsg_QueryDecryptFile_Msg5");
        case FileState_FileNotExist:
          return GUICtrl.getInstance().getResString("InfoMsg_QueryDecryptFile_Msg6");
        case FileState_FileMd5NotMatch:
          return GUICtrl.getInstance().getResString("InfoMsg_QueryDecryptFile_Msg7");
        case FileState_Decrypting:
          return GUICtrl.getInstance().getResString("InfoMsg_QueryDecryptFile_Msg8");
        case FileState_Decrypt_Success:
          return GUICtrl.getInstance().getResString("InfoMsg_QueryDecryptFile_Msg9");
        case FileState_Decrypt_Error:
          return GUICtrl.getInstance().getResString("InfoMsg_QueryDecryptFile_Msg10");
        case FileState_Clean:
          return GUICtrl.getInstance().getResString("InfoMsg_QueryDecryptFile_Msg11");
        default:
          return String.Format(GUICtrl.getInstance().getResString("InfoMsg_QueryDecryptFile_Msg4"), fileState);
      }
    }

    public String getRequestTime()
    {
      return requestTime.ToString("yyyy/MM/dd-HH:mm:ss");
    }

    public String getFileName()
    {
      return fileInfo.Name;
    }

    public String getExt()
    {
      return fileInfo.Extension;
    }

    public String getDemandDate()
    {
      return demandDate.ToString("yyyy/MM/dd");
    }

    /// <summary>
    /// Same unit conversion as ExchangeFile.sizeConvert; for example 3145728 bytes gives "3 MB".
    /// </summary>
    public static String sizeConvert(long size)
    {
      long[] S = new long[] { 1073741824, 1048576, 1024 };
      String[] N = new String[] { "GB", "MB", "KB" };
      for (int i = 0; i < S.Length; ++i)
      {
        if (size >= S[i])
        {
          return String.Format("{0:#,##0.##} "+N[i], (double)size / S[i]);
        }
      }
      return String.Format("{0} B", size);
    }

    public String getSize()
    {
      return sizeConvert(fileInfo.Length);
    }

    public String getPath()
    {
      return fileInfo.DirectoryName;
    }

    public String getReason()
    {
      return reason;
    }

    public String getStateReason()
    {
      return stateReason;
    }

    private void RefreshObject()
    {
    }

    private String GetMD5HashFromFile(String fileName)
    {
      return DSClibInterface.getInstance().DSClib_GetFileMD5(fileName);
    }

    /// <summary>
    /// Compares the file's current MD5 with fileSignature ignoring case; a hashing error, a null
    /// hash or a null signature lands in the catch and returns false, so any doubt reads as a
    /// mismatch.
    /// </summary>
    public bool checkMd5()
    {
      try
      {
        if (GetMD5HashFromFile(fileInfo.FullName).ToLower().Equals(fileSignature.ToLower()))
          return true;
      }
      catch (Exception ex)
      {
        DSShared.com.lanmeno.dsclient.util.Logger.getInstance().logException(ex);
      }
      return false;
    }

    /// <summary>
    /// Decrypts the file in place only for a request in State_Auth whose file is in Init or
    /// Decrypt_Error, so a failed attempt may be retried. The MD5 is checked again because the file
    /// may have changed since the list was built. Success acks itemID with 1 and sets
    /// Decrypt_Success; failure acks with 2, sets Decrypt_Error and keeps the exInfo from
    /// decryptFile_UserMode.
    /// </summary>
    public bool decryptFile(String privateKey, bool isRefreshUI)
    {
      if (state != DecryptFileItemInfo.State_Auth)
      {
        return false;
      }

      if (fileState != FileState_Init && fileState != FileState_Decrypt_Error)
      {
        return false;
      }

      // Marked Decrypting before the work, so a call made meanwhile is refused by the guard above.
      fileState = FileState_Decrypting;
      if (isRefreshUI)
        RefreshObject();
      if (!checkMd5())
      {
        // A changed file is not decrypted; its tooltip gets the resource message and exInfo is
        // cleared, since no exception occurred.
        fileState = FileState_FileMd5NotMatch;
        tooltip = GUICtrl.getInstance().getResString("ErrorMsg_Exception_Msg10");
        exInfo = null;
        if (isRefreshUI)
          RefreshObject();
        return false;
      }

      // Passing true makes the source path the target, so the third argument is not used as a
      // folder here.
      if (decryptFile_UserMode(fileInfo, true, fileInfo.FullName, privateKey) == 0)
      {
        NetCtrl.getInstance().fireDecryptFileAck(itemID, 1);
        fileState = FileState_Decrypt_Success;
        tooltip = null;
        exInfo = null;
        if (isRefreshUI)
          RefreshObject();
        return true;
      }

      NetCtrl.getInstance().fireDecryptFileAck(itemID, 2);
      fileState = FileState_Decrypt_Error;
      tooltip = null;
      if (isRefreshUI)
        RefreshObject();
      return false;
    }

    /// <summary>
    /// Sends a cancel ack chosen by the two states and marks the file Clean only when the ack
    /// returns 0. In State_Auth the code is 5 for Init or Decrypt_Error, 3 for a missing file and 4
    /// for an MD5 mismatch; other file states return false with nothing sent. In State_Decrypted
    /// the code is 6 unless the file is already Clean; other request states return false.
    /// </summary>
    public bool candelFile()
    {
      switch (state)
      {
        case DecryptFileItemInfo.State_Auth:
          {
            int ret = 0;
            switch (fileState)
            {
              case FileState_Init:
              case FileState_Decrypt_Error:
                ret = NetCtrl.getInstance().fireDecryptFileAck(itemID, 5);
                break;
              case FileState_FileNotExist:
                ret = NetCtrl.getInstance().fireDecryptFileAck(itemID, 3);
                break;
              case FileState_FileMd5NotMatch:
                ret = NetCtrl.getInstance().fireDecryptFileAck(itemID, 4);
                break;
              default:
                ret = 1;
                break;
            }

            if (ret == 0)
            {
              fileState = FileState_Clean;
              RefreshObject();
              return true;
            }
          }
          return false;
        case DecryptFileItemInfo.State_Decrypted:
          if (fileState == FileState_Clean)
            return false;
          if (NetCtrl.getInstance().fireDecryptFileAck(itemID, 6) == 0)
          {
            fileState = FileState_Clean;
            RefreshObject();
            return true;
          }
          return false;
      }
      return false;
    }

    /// <summary>
    /// Tells whether autoCancelFile would send an ack: in State_Auth only for a missing, changed or
    /// failed file, and in State_Decrypted for any file not yet Clean. An Init file still waiting
    /// to be decrypted is left alone.
    /// </summary>
    public bool canAutoCancel()
    {
      switch (state)
      {
        case DecryptFileItemInfo.State_Auth:
          switch (fileState)
          {
            case FileState_FileNotExist:
            case FileState_FileMd5NotMatch:
            case FileState_Decrypt_Error:
              return true;
          }
          break;
        case DecryptFileItemInfo.State_Decrypted:
          if (fileState == FileState_Clean)
            return false;
          else
            return true;
      }
      return false;
    }

    /// <summary>
    /// Same acks as candelFile, except that in State_Auth a file still in Init is not cancelled,
    /// matching canAutoCancel; an ack returning 0 marks the file Clean.
    /// </summary>
    public bool autoCancelFile()
    {
      switch (state)
      {
        case DecryptFileItemInfo.State_Auth:
          {
            int ret = 0;
            switch (fileState)
            {
              case FileState_Decrypt_Error:
                ret = NetCtrl.getInstance().fireDecryptFileAck(itemID, 5);
                break;
              case FileState_FileNotExist:
                ret = NetCtrl.getInstance().fireDecryptFileAck(itemID, 3);
                break;
              case FileState_FileMd5NotMatch:
                ret = NetCtrl.getInstance().fireDecryptFileAck(itemID, 4);
                break;
              default:
                ret = 1;
                break;
            }

            if (ret == 0)
            {
              fileState = FileState_Clean;
              RefreshObject();
              return true;
            }
          }
          return false;
        case DecryptFileItemInfo.State_Decrypted:
          {
            if (fileState == FileState_Clean)
              return false;

            if (NetCtrl.getInstance().fireDecryptFileAck(itemID, 6) == 0)
            {
              fileState = FileState_Clean;
              RefreshObject();
              return true;
            }
          }
          return false;
      }
      return false;
    }
  }
}
