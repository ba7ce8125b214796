/*
 * Holds the backup-server settings as a flat object for a property grid to edit. Each setting is a
 * private field with a default and a public property whose attributes give the grid its category,
 * display name, description and editability. loadSetting copies the values from a BackupServerCtrl
 * into the fields and joins its include and exclude pattern lists into newline-separated text, one
 * pattern per line. The user then edits the properties, and only saveSetting writes them back,
 * turning the text into pattern lists again. Until loadSetting runs, the fields keep the defaults
 * set in their initializers.
 */
using DSShared.com.lanmeno.dsclient.property.config;
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Linq;

namespace DSBackupUtil.com.lanmeno.deploy.backup.form.property
{
    /// <summary>
    /// Each setting appears in four places: the field, the property, the copy in loadSetting and
    /// the copy in saveSetting. A setting added or renamed in only some of them will either show a
    /// default in the grid or never reach BackupServerCtrl.
    /// </summary>
    public class PropertySettingGrid
    {

        #region "property methods" 

        /// <summary>
        /// Default used only until loadSetting replaces it with the stored value.
        /// </summary>
        private bool m_EnableBackupServer = true;

        /// <summary>
        /// Browsable(true) shows the property in the grid and ReadOnly(false) lets the user change
        /// it. Category groups it under the BackupServer heading; the same attribute pattern
        /// repeats on each property below with its own heading.
        /// </summary>
        [Browsable(true)]
        [ReadOnly(false)]
        [Description("用來決定是否要啟動 BackupServer 機制.(預設: true)")]
        [Category("BackupServer")]
        [DisplayName("EnableBackupServer")]
        public Boolean EnableBackupServer
        {
            get { return m_EnableBackupServer; }
            set { m_EnableBackupServer = value; }
        }

        /// <summary>
        /// Kept apart from EnableFtpTrace, which has its own flag under the Ftp heading;
        /// loadSetting and saveSetting copy the two independently.
        /// </summary>
        private bool m_Trace = false;

        [Browsable(true)]
        [ReadOnly(false)]
        [Description("是否啟用 Backup Server Trace log.(預設: false)")]
        [Category("BackupServer")]
        [DisplayName("Trace")]
        public Boolean Trace
        {
            get { return m_Trace; }
            set { m_Trace = value; }
        }

        private bool m_BackupPlainText = false;

        [Browsable(true)]
        [ReadOnly(false)]
        [Description("是否備份明文.(預設: false)")]
        [Category("BackupServer")]
        [DisplayName("BackupPlainText")]
        public Boolean BackupPlainText
        {
            get { return m_BackupPlainText; }
            set { m_BackupPlainText = value; }
        }

        /// <summary>
        /// Milliseconds per the description, so the default 300000 is five minutes. It is a long,
        /// unlike the int timeouts, and both copy methods keep that type.
        /// </summary>
        private long m_BackupThreadCheckInterval = 300000;

        [Browsable(true)]
        [ReadOnly(false)]
        [Description("間隔多久, 檢查一次該備份的檔案, 並備份至 Backup Server.(預設: 300,000 ms)")]
        [Category("BackupServer")]
        [DisplayName("BackupThreadCheckInterval")]
        public long BackupThreadCheckInterval
        {
            get { return m_BackupThreadCheckInterval; }
            set { m_BackupThreadCheckInterval = value; }
        }

        private int m_BackupFailRetryCount = 5;

        [Browsable(true)]
        [ReadOnly(false)]
        [Description("備份失敗時, 重試的次數.(預設: 5)")]
        [Category("BackupServer")]
        [DisplayName("BackupFailRetryCount")]
        public int BackupFailRetryCount
        {
            get { return m_BackupFailRetryCount; }
            set { m_BackupFailRetryCount = value; }
        }

        /// <summary>
        /// Unlike the millisecond values, the description gives this one in minutes, so the default
        /// 5 means five minutes.
        /// </summary>
        private int m_BackupFailRetryInterval = 5;

        [Browsable(true)]
        [ReadOnly(false)]
        [Description("備份失敗時, 至少間隔多久之後, 才會再試著備份一次.(預設: 5 分鐘)")]
        [Category("BackupServer")]
        [DisplayName("BackupFailRetryInterval")]
        public int BackupFailRetryInterval
        {
            get { return m_BackupFailRetryInterval; }
            set { m_BackupFailRetryInterval = value; }
        }

        private bool m_EnableMetaFile = false;

        [Browsable(true)]
        [ReadOnly(false)]
        [Description("是否使用 meta file 機制.(預設: false)")]
        [Category("Meta-File")]
        [DisplayName("EnableMetaFile")]
        public Boolean EnableMetaFile
        {
            get { return m_EnableMetaFile; }
            set { m_EnableMetaFile = value; }
        }

        /// <summary>
        /// The description says this needs EnableMetaFile, but nothing in this class links the two;
        /// each flag is stored and saved exactly as set.
        /// </summary>
        private bool m_EnableLocalMetaFile = false;

        [Browsable(true)]
        [ReadOnly(false)]
        [Description("是否使用 local meta file 機制, 必須搭配 EnableMetaFile 使用.(預設: false)")]
        [Category("Meta-File")]
        [DisplayName("EnableLocalMetaFile")]
        public Boolean EnableLocalMetaFile
        {
            get { return m_EnableLocalMetaFile; }
            set { m_EnableLocalMetaFile = value; }
        }

        /// <summary>
        /// Per the description, the total kept is VersionSize plus the current version, so the
        /// default 2 means three versions and 0 means the current one only.
        /// </summary>
        private int m_VersionSize = 2;

        [Browsable(true)]
        [ReadOnly(false)]
        [Description("定義要備份的版次數目. (0: 表示 versions 為 0, always 只有 current ver)(1: 表示 version size 為 1  -> 總供有兩個版次 ( current ver + versions(1) ))(預設: 2)")]
        [Category("Meta-File")]
        [DisplayName("VersionSize")]
        public int VersionSize
        {
            get { return m_VersionSize; }
            set { m_VersionSize = value; }
        }

        /// <summary>
        /// Counted in days per the description: 0 adds a version on every change, while 1 requires
        /// more than one day between versions.
        /// </summary>
        private int m_VersionInterval = 0;

        [Browsable(true)]
        [ReadOnly(false)]
        [Description("每個版次間, 至少間隔多久時間. (0: 只要有異動, 就增加一個版次) (1: 表示每個版次間, 至少大於 1 天) (預設: 0 天)")]
        [Category("Meta-File")]
        [DisplayName("VersionInterval")]
        public int VersionInterval
        {
            get { return m_VersionInterval; }
            set { m_VersionInterval = value; }
        }

        private bool m_EnableMetaZip = false;

        [Browsable(true)]
        [ReadOnly(false)]
        [Description("是否對備份的明文, 做 zip 上傳.(預設: false)")]
        [Category("Meta-File")]
        [DisplayName("EnableMetaZip")]
        public Boolean EnableMetaZip
        {
            get { return m_EnableMetaZip; }
            set { m_EnableMetaZip = value; }
        }

        private bool m_EnableMetaCrypto = false;

        [Browsable(true)]
        [ReadOnly(false)]
        [Description("是否對備份的明文, 做加密備份.(預設: false)")]
        [Category("Meta-File")]
        [DisplayName("EnableMetaCrypto")]
        public Boolean EnableMetaCrypto
        {
            get { return m_EnableMetaCrypto; }
            set { m_EnableMetaCrypto = value; }
        }

        private bool m_EnableMetaDSZ = false;

        [Browsable(true)]
        [ReadOnly(false)]
        [Description("是否對備份的密文, 做 DSZ 壓縮上傳.(預設: false)")]
        [Category("Meta-File")]
        [DisplayName("EnableMetaDSZ")]
        public Boolean EnableMetaDSZ
        {
            get { return m_EnableMetaDSZ; }
            set { m_EnableMetaDSZ = value; }
        }

        /// <summary>
        /// 65536 bytes is 64 KiB per upload or download chunk.
        /// </summary>
        private int m_TransferChunkSize = 65536;

        [Browsable(true)]
        [ReadOnly(false)]
        [Description("Chunk size (in bytes) used during upload/download of files.(預設: 65536 bytes)")]
        [Category("Ftp")]
        [DisplayName("TransferChunkSize")]
        public int TransferChunkSize
        {
            get { return m_TransferChunkSize; }
            set { m_TransferChunkSize = value; }
        }

        /// <summary>
        /// Stored as a uint, so it cannot hold a negative limit; the default is 0.
        /// </summary>
        private uint m_UploadRateLimit = 0;

        [Browsable(true)]
        [ReadOnly(false)]
        [Description("Rate limit for uploads (in kbyte/s).(預設:0)")]
        [Category("Ftp")]
        [DisplayName("UploadRateLimit")]
        public uint UploadRateLimit
        {
            get { return m_UploadRateLimit; }
            set { m_UploadRateLimit = value; }
        }

        private uint m_DownloadRateLimit = 0;

        [Browsable(true)]
        [ReadOnly(false)]
        [Description("Rate limit for downloads (in kbyte/s).(預設:0)")]
        [Category("Ftp")]
        [DisplayName("DownloadRateLimit")]
        public uint DownloadRateLimit
        {
            get { return m_DownloadRateLimit; }
            set { m_DownloadRateLimit = value; }
        }

        private bool m_SocketKeepAlive = false;

        [Browsable(true)]
        [ReadOnly(false)]
        [Description("Set SocketOption.KeepAlive on all future stream sockets.(預設: false)")]
        [Category("Ftp")]
        [DisplayName("SocketKeepAlive")]
        public bool SocketKeepAlive
        {
            get { return m_SocketKeepAlive; }
            set { m_SocketKeepAlive = value; }
        }

        private bool m_EnableFtpTrace = false;

        [Browsable(true)]
        [ReadOnly(false)]
        [Description("是否啟用 Ftp Trace log.(預設: false)")]
        [Category("Ftp")]
        [DisplayName("EnableFtpTrace")]
        public bool EnableFtpTrace
        {
            get { return m_EnableFtpTrace; }
            set { m_EnableFtpTrace = value; }
        }

        /// <summary>
        /// ConnectTimeout through SocketPollInterval all default to 15000 ms, that is 15 seconds
        /// each.
        /// </summary>
        private int m_ConnectTimeout = 15000;

        [Browsable(true)]
        [ReadOnly(false)]
        [Description("Time to wait (in milliseconds) for a connection attempt to succeed, before giving up.(預設: 15000 ms)")]
        [Category("Ftp")]
        [DisplayName("ConnectTimeout")]
        public int ConnectTimeout
        {
            get { return m_ConnectTimeout; }
            set { m_ConnectTimeout = value; }
        }

        private int m_ReadTimeout = 15000;

        [Browsable(true)]
        [ReadOnly(false)]
        [Description("Time to wait (in milliseconds) for data to be read from the underlying stream, before giving up.(預設: 15000 ms)")]
        [Category("Ftp")]
        [DisplayName("ReadTimeout")]
        public int ReadTimeout
        {
            get { return m_ReadTimeout; }
            set { m_ReadTimeout = value; }
        }

        private int m_DataConnectionConnectTimeout = 15000;

        [Browsable(true)]
        [ReadOnly(false)]
        [Description("Time to wait (in milliseconds) for a data connection to be established, before giving up.(預設: 15000 ms)")]
        [Category("Ftp")]
        [DisplayName("DataConnectionConnectTimeout")]
        public int DataConnectionConnectTimeout
        {
            get { return m_DataConnectionConnectTimeout; }
            set { m_DataConnectionConnectTimeout = value; }
        }

        private int m_DataConnectionReadTimeout = 15000;

        [Browsable(true)]
        [ReadOnly(false)]
        [Description("Time to wait (in milliseconds) for the server to send data on the data channel, before giving up.(預設: 15000 ms)")]
        [Category("Ftp")]
        [DisplayName("DataConnectionReadTimeout")]
        public int DataConnectionReadTimeout
        {
            get { return m_DataConnectionReadTimeout; }
            set { m_DataConnectionReadTimeout = value; }
        }

        private int m_SocketPollInterval = 15000;

        [Browsable(true)]
        [ReadOnly(false)]
        [Description("Time that must pass (in milliseconds) since the last socket activity before calling Poll() on the socket to test for connectivity.(預設: 15000 ms)")]
        [Category("Ftp")]
        [DisplayName("SocketPollInterval")]
        public int SocketPollInterval
        {
            get { return m_SocketPollInterval; }
            set { m_SocketPollInterval = value; }
        }

        /// <summary>
        /// Holds every include pattern as one text, one pattern per line. It starts empty so that
        /// loadSetting puts no line break before the first pattern.
        /// </summary>
        private string m_IncludeString = "";

        /// <summary>
        /// The Editor attribute gives this property a multi-line text editor in the grid, so the
        /// user enters one pattern per line, which is the layout saveSetting splits on.
        /// </summary>
        [Browsable(true)]
        [ReadOnly(false)]
        [Description("設定備份檔案的包含條件, 可使用萬用字元及環境變數. (例如: %ProgramData%\\*)")]
        [Category("Backup-Rule")]
        [DisplayName("IncludeList")]
        [System.ComponentModel.Editor(typeof(System.ComponentModel.Design.MultilineStringEditor),
                                       typeof(System.Drawing.Design.UITypeEditor))]
        public string IncludeString
        {
            get { return m_IncludeString; }
            set { m_IncludeString = value; }
        }

        /// <summary>
        /// Same one-pattern-per-line layout and editor as the include text, holding exclude
        /// patterns.
        /// </summary>
        private string m_ExcludeString = "";

        [Browsable(true)]
        [ReadOnly(false)]
        [Description("設定備份檔案的排外條件, 可使用萬用字元及環境變數. (例如: %ProgramData%\\*)")]
        [Category("Backup-Rule")]
        [DisplayName("ExcludeList")]
        [System.ComponentModel.Editor(typeof(System.ComponentModel.Design.MultilineStringEditor),
                                       typeof(System.Drawing.Design.UITypeEditor))]
        public string ExcludeString
        {
            get { return m_ExcludeString; }
            set { m_ExcludeString = value; }
        }

        #endregion

        #region "load setting"

        /// <summary>
        /// Copies every scalar setting from bsIni straight into the fields, bypassing the property
        /// setters, with no range checks, then rebuilds the two pattern texts. A null bsIni throws
        /// NullReferenceException at the first read.
        /// </summary>
        public void loadSetting(BackupServerCtrl bsIni)
        {
            m_EnableBackupServer = bsIni.EnableBackupServer;
            m_EnableMetaFile = bsIni.EnableMetaFile;
            m_EnableLocalMetaFile = bsIni.EnableLocalMetaFile;
            m_VersionSize = bsIni.VersionSize;
            m_VersionInterval = bsIni.VersionInterval;
            m_TransferChunkSize = bsIni.TransferChunkSize;
            m_UploadRateLimit = bsIni.UploadRateLimit;
            m_DownloadRateLimit = bsIni.DownloadRateLimit;
            m_SocketKeepAlive = bsIni.SocketKeepAlive;
            m_EnableFtpTrace = bsIni.EnableFtpTrace;
            m_Trace = bsIni.Trace;
            m_EnableMetaZip = bsIni.EnableMetaZip;
            m_EnableMetaCrypto = bsIni.EnableMetaCrypto;
            m_EnableMetaDSZ = bsIni.EnableMetaDSZ;
            m_BackupPlainText = bsIni.BackupPlainText;
            m_ConnectTimeout = bsIni.ConnectTimeout;
            m_ReadTimeout = bsIni.ReadTimeout;
            m_DataConnectionConnectTimeout = bsIni.DataConnectionConnectTimeout;
            m_DataConnectionReadTimeout = bsIni.DataConnectionReadTimeout;
            m_SocketPollInterval = bsIni.SocketPollInterval;
            m_BackupThreadCheckInterval = bsIni.BackupThreadCheckInterval;
            m_BackupFailRetryCount = bsIni.BackupFailRetryCount;
            m_BackupFailRetryInterval = bsIni.BackupFailRetryInterval;
            // Lines are appended to the field's current text rather than to a fresh string.
            // Starting from the default empty text, patterns "a" and "b" give "a", a line break,
            // then "b".
            foreach (string strInclude in bsIni.RawIncludePatterns)
            {
                // The separator goes only between entries: the first pattern is added while the
                // text is still empty, so no break comes before it.
                if (m_IncludeString.Length != 0) 
                    m_IncludeString += Environment.NewLine;
                // An empty pattern still adds its line break, so "a", "", "b" becomes "a", two
                // breaks, "b". saveSetting later drops that blank line, so empty patterns do not
                // survive a round trip.
                m_IncludeString += strInclude;
            }
            // Builds the exclude text the same way from RawExcludePatterns.
            foreach (string strExclude in bsIni.RawExcludePatterns)
            {
                if (m_ExcludeString.Length != 0)
                    m_ExcludeString += Environment.NewLine;
                m_ExcludeString += strExclude;
            }
        }

        /// <summary>
        /// Writes every field back to bsIni, mirroring loadSetting, with no validation of what was
        /// typed in the grid. Each pattern list is then cleared and refilled, so it is replaced
        /// rather than appended to. The text is split on each character of Environment.NewLine,
        /// which on Windows are '\r' and '\n', so "a\r\nb" yields "a", "" and "b". Empty pieces are
        /// skipped, leaving "a" and "b". Lines holding only spaces are not empty and are kept, as
        /// are duplicate lines.
        /// </summary>
        public void saveSetting(BackupServerCtrl bsIni)
        {
            bsIni.EnableBackupServer = m_EnableBackupServer;
            bsIni.EnableMetaFile = m_EnableMetaFile;
            bsIni.EnableLocalMetaFile = m_EnableLocalMetaFile;
            bsIni.VersionSize = m_VersionSize;
            bsIni.VersionInterval = m_VersionInterval;
            bsIni.TransferChunkSize = m_TransferChunkSize;
            bsIni.UploadRateLimit = m_UploadRateLimit;
            bsIni.DownloadRateLimit = m_DownloadRateLimit;
            bsIni.SocketKeepAlive = m_SocketKeepAlive;
            bsIni.EnableFtpTrace = m_EnableFtpTrace;
            bsIni.Trace = m_Trace;
            bsIni.EnableMetaZip = m_EnableMetaZip;
            bsIni.EnableMetaCrypto = m_EnableMetaCrypto;
            bsIni.EnableMetaDSZ = m_EnableMetaDSZ;
            bsIni.BackupPlainText = m_BackupPlainText;
            bsIni.ConnectTimeout = m_ConnectTimeout;
            bsIni.ReadTimeout = m_ReadTimeout;
            bsIni.DataConnectionConnectTimeout = m_DataConnectionConnectTimeout;
            bsIni.DataConnectionReadTimeout = m_DataConnectionReadTimeout;
            bsIni.SocketPollInterval = m_SocketPollInterval;
            // BackupThreadCheckInterval goes back in milliseconds and BackupFailRetryInterval in
            // minutes, exactly as entered; no unit conversion happens in either direction.
            bsIni.BackupThreadCheckInterval = m_BackupThreadCheckInterval;
            bsIni.BackupFailRetryCount = m_BackupFailRetryCount;
            bsIni.BackupFailRetryInterval = m_BackupFailRetryInterval;
            
            //clear all include patterns
            bsIni.RawIncludePatterns.Clear();
            //convert multi-lines to string-array
            String[] iraw = m_IncludeString.Split(Environment.NewLine.ToCharArray()); 
            //check if include string-array not empty
            if (iraw != null && iraw.Length > 0)
                //re-put all include patterns
                foreach (String istr in iraw) 
                    if (istr != null && istr.Length > 0) 
                        bsIni.RawIncludePatterns.Add(istr);

            //clear all exclude patterns
            bsIni.RawExcludePatterns.Clear();
            //convert multi-lines to string-array
            String[] eraw = m_ExcludeString.Split(Environment.NewLine.ToCharArray());
            //check if exclude string-array not empty
            if (eraw != null && eraw.Length > 0) 
                //re-put all exclude patterns
                foreach (String estr in eraw) 
                    if (estr != null && estr.Length > 0)
                        bsIni.RawExcludePatterns.Add(estr);
        }

        #endregion
    }
}
