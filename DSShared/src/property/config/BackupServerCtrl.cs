/*
 * Loads and saves the settings for an FTP backup server, kept as name=value lines in a file whose
 * first line must equal Global.BackupServer_Version. One shared instance is created lazily by
 * getInstance or replaced by reloadInstance, and each path fills the instance through readIni.
 * readIni parses lines into configList and the typed fields, decrypting the five FTP connection
 * strings. writeIni rebuilds configList from the fields through prepareForWriteIni and writes it
 * back. Include and exclude patterns are kept twice: as written, for saving, and converted, for
 * matching.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using DSShared.com.lanmeno.dsclient.util;

namespace DSShared.com.lanmeno.dsclient.property.config
{
    public class BackupServerCtrl : ConfigCtrl
    {
        /// <summary>
        /// Guards both the lazy creation in getInstance and the replacement in the reloadInstance
        /// overloads, so two threads cannot each build and read their own instance.
        /// </summary>
        public static object BackupServerCtrl_GetInstance_Lock = new object();

        /// <summary>
        /// Each reload assigns a new object here, so callers that kept an earlier reference go on
        /// seeing the old values.
        /// </summary>
        public static BackupServerCtrl thisInstance = null;

        /// <summary>
        /// Holds the raw values as read from the file, so encrypted entries such as FtpHost still
        /// carry their "_Encrypt_" prefix; the decrypted values are only in the typed fields.
        /// </summary>
        public List<ConfigNameClass> configList = new List<ConfigNameClass>();

        /// <summary>
        /// FtpHost through FtpRoot go through EncryptStr on write and DecryptStr on read; every
        /// other field is stored as plain text.
        /// </summary>
        public string FtpHost = "127.0.0.1";

        public int FtpPort = 21;

        public string FtpUser = "";

        public string FtpPassword = "";

        public string FtpRoot = "";

        public bool EnableBackupServer = false;

        public bool EnableMetaFile = false;

        public bool EnableLocalMetaFile = false;

        public int VersionSize = 2;

        public int VersionInterval = 0;

        public int TransferChunkSize = 65536;

        /// <summary>
        /// Read with Convert.ToUInt32, so a negative value in the file throws, the line is logged
        /// and skipped, and the field keeps its default.
        /// </summary>
        public uint UploadRateLimit = 0;

        public uint DownloadRateLimit = 0;

        public int DataConnectionType = 4;

        public int SslProtocols = 0;

        /// <summary>
        /// 15 * 1000 evaluates to 15000; the other three timeouts and SocketPollInterval share this
        /// default.
        /// </summary>
        public int ConnectTimeout = 15 * 1000;

        public int ReadTimeout = 15 * 1000;

        public int DataConnectionConnectTimeout = 15 * 1000;

        public int DataConnectionReadTimeout = 15 * 1000;

        public int SocketPollInterval = 15 * 1000;

        public bool SocketKeepAlive = false;

        public bool EnableFtpTrace = false;

        public bool Trace = false;

        public bool EnableMetaZip = false;

        public bool EnableMetaCrypto = false;

        public bool EnableMetaDSZ = false;

        /// <summary>
        /// Evaluates to 300000; it is a long and is read back with Convert.ToInt64.
        /// </summary>
        public long BackupThreadCheckInterval = 5 * 60 * 1000;

        public int BackupFailRetryCount = 5;

        public int BackupFailRetryInterval = 5;

        public bool BackupPlainText = false;

        /// <summary>
        /// Each Raw list keeps the pattern text exactly as written so prepareForWriteIni can save
        /// it back; the list without the prefix holds the converted form for matching.
        /// </summary>
        public List<string> RawIncludePatterns = new List<string>();
        public List<string> RawExcludePatterns = new List<string>();
        public List<string> IncludePatterns = new List<string>();
        public List<string> ExcludePatterns = new List<string>();

        public BackupServerCtrl()
        {
            // The default path; reloadInstance(String) overrides it after construction.
            iniFileName = DSShared.com.lanmeno.dsclient.util.Global.BackupServer_Path;
        }

        public static BackupServerCtrl getInstance()
        {
            lock (BackupServerCtrl_GetInstance_Lock)
            {
                if (thisInstance == null)
                {
                    thisInstance = new BackupServerCtrl();
                    // The result of readIni is ignored, so a missing file or a wrong version line
                    // leaves the instance with its default field values.
                    thisInstance.readIni();
                }
            }
            return thisInstance;
        }

        /// <summary>
        /// Always builds a fresh object instead of re-reading into the current one, so fields from
        /// the old file cannot carry over.
        /// </summary>
        public static BackupServerCtrl reloadInstance()
        {
            lock (BackupServerCtrl_GetInstance_Lock)
            {
                thisInstance = new BackupServerCtrl();
                thisInstance.readIni();
                return thisInstance;
            }
        }

        public static BackupServerCtrl reloadInstance(String configFilename)
        {
            lock (BackupServerCtrl_GetInstance_Lock)
            {
                thisInstance = new BackupServerCtrl();
                // Must come before readIni, because the constructor has already set the default
                // path.
                thisInstance.iniFileName = configFilename;

                thisInstance.readIni();
                return thisInstance;
            }
        }

        /// <summary>
        /// Reads through DESFileCtrl, while saveIni writes through a plain FileCtrl whatever
        /// fileType says; writeIni() is the variant that chooses by fileType.
        /// </summary>
        public void readIni()
        {
            DESFileCtrl fileCtrl = new DESFileCtrl();
            this.readIni(fileCtrl);
        }

        public void saveIni()
        {
            FileCtrl fileCtrl = new FileCtrl();
            this.writeIni(fileCtrl);
        }

        /// <summary>
        /// Environment variables are expanded before convertToRegString, so their values become
        /// part of the converted pattern, while the raw list keeps the unexpanded text for saving.
        /// </summary>
        protected void addPattern(List<string> rawPatterns, List<string> patterns, string pattern)
        {
            rawPatterns.Add(pattern);

            pattern = GUtilCtrl.expandEnvironmentStrings(pattern);
            pattern = GUtilCtrl.getInstance().convertToRegString(pattern);
            patterns.Add(pattern);
        }

        /// <summary>
        /// Null and empty strings come back unchanged with no prefix, so an empty field stays empty
        /// in the file; any other value becomes "_Encrypt_" plus the DESCrypt output, which is the
        /// prefix DecryptStr checks for.
        /// </summary>
        protected string EncryptStr(string str)
        {
            if (str == null || str.Length == 0)
            {
                return str;
            }
            return "_Encrypt_" + DESCrypt.Encrypt(str);
        }
        /// <summary>
        /// Values without the prefix are returned unchanged, so plain-text hand edits still load.
        /// If decryption fails, DESCrypt.Decrypt answers null and so does this.
        /// </summary>
        protected string DecryptStr(string str)
        {
            try
            {
                if (str == null || str.Length == 0)
                {
                    return str;
                }
                if (str.StartsWith("_Encrypt_"))
                {
                    return DESCrypt.Decrypt(str.Substring(("_Encrypt_").Length));
                }
                return str;
            }
            catch (Exception exception)
            {
                return str;
            }
        }

        /// <summary>
        /// Returns -1 when the file cannot be opened, is empty, or has a different version line,
        /// and 0 otherwise; a bad value on a single line is logged and does not fail the read.
        /// </summary>
        public int readIni(FileCtrl fileCtrl)
        {
            if (fileCtrl.initForRead(iniFileName) != 0)
            {
                return -1;
            }
            // Taken right after opening, so writeIni() later knows which file format to write
            // back.
            fileType = fileCtrl.fileType;
            // The lists are cleared before the version check, so a version mismatch leaves them
            // empty while the scalar fields keep their earlier values.
            configList = new List<ConfigNameClass>();
            RawIncludePatterns = new List<string>();
            RawExcludePatterns = new List<string>();
            IncludePatterns = new List<string>();
            ExcludePatterns = new List<string>();

            String thisLine = fileCtrl.readLineSource();
            if (thisLine == null)
            {
                fileCtrl.close();
                return -1;
            }
            // Compared exactly, so a file whose header differs in any character is rejected as a
            // whole.
            if (thisLine != Global.BackupServer_Version)
            {
                fileCtrl.close();
                return -1;
            }
            thisLine = fileCtrl.readLine();

            while (thisLine != null)
            {
                try
                {
                    // Lines of length 1, and lines starting with two backslashes or two slashes,
                    // are treated as comments and skipped.
                    if (thisLine.Length == 1 || thisLine.StartsWith("\\\\") || thisLine.StartsWith("//"))
                    {
                        thisLine = fileCtrl.readLine();
                        continue;
                    }
                    ConfigNameClass prop = new ConfigNameClass(thisLine);
                    // Every named line is kept, including names that match none of the branches
                    // below.
                    if (prop.name != null && prop.name.Length != 0)
                    {
                        configList.Add(prop);
                    }

                    // Names are matched case-sensitively; a line named "ftphost" is stored in
                    // configList but sets no field.
                    if (prop.name == "FtpHost")
                    {
                        FtpHost = DecryptStr(prop.value);
                    }
                    else if (prop.name == "FtpPort")
                    {
                        // The value is decrypted before parsing; a plain "21" without the prefix
                        // passes DecryptStr unchanged and parses to 21.
                        FtpPort = Convert.ToInt32(DecryptStr(prop.value));
                    }
                    else if (prop.name == "FtpUser")
                    {
                        FtpUser = DecryptStr(prop.value);
                    }
                    else if (prop.name == "FtpPassword")
                    {
                        FtpPassword = DecryptStr(prop.value);
                    }
                    else if (prop.name == "FtpRoot")
                    {
                        FtpRoot = DecryptStr(prop.value);
                    }
                    else if (prop.name == "EnableBackupServer")
                    {
                        // Convert.ToBoolean accepts "True" or "false" in any case, but "1" throws;
                        // the catch below then logs it and the field keeps its previous value.
                        EnableBackupServer = Convert.ToBoolean(prop.value);
                    }
                    else if (prop.name == "EnableMetaFile")
                    {
                        EnableMetaFile = Convert.ToBoolean(prop.value);
                    }
                    else if (prop.name == "EnableLocalMetaFile")
                    {
                        EnableLocalMetaFile = Convert.ToBoolean(prop.value);
                    }
                    else if (prop.name == "VersionSize")
                    {
                        VersionSize = Convert.ToInt32(prop.value);
                    }
                    else if (prop.name == "VersionInterval")
                    {
                        VersionInterval = Convert.ToInt32(prop.value);
                    }
                    else if (prop.name == "TransferChunkSize")
                    {
                        TransferChunkSize = Convert.ToInt32(prop.value);
                    }
                    else if (prop.name == "UploadRateLimit")
                    {
                        UploadRateLimit = Convert.ToUInt32(prop.value);
                    }
                    else if (prop.name == "DownloadRateLimit")
                    {
                        DownloadRateLimit = Convert.ToUInt32(prop.value);
                    }
                    else if (prop.name == "DataConnectionType")
                    {
                        DataConnectionType = Convert.ToInt32(prop.value);
                    }
                    else if (prop.name == "SslProtocols")
                    {
                        SslProtocols = Convert.ToInt32(prop.value);
                    }
                    else if (prop.name == "SocketKeepAlive")
                    {
                        SocketKeepAlive = Convert.ToBoolean(prop.value);
                    }
                    else if (prop.name == "EnableFtpTrace")
                    {
                        EnableFtpTrace = Convert.ToBoolean(prop.value);
                    }
                    else if (prop.name == "Trace")
                    {
                        Trace = Convert.ToBoolean(prop.value);
                    }
                    else if (prop.name == "EnableMetaZip")
                    {
                        EnableMetaZip = Convert.ToBoolean(prop.value);
                    }
                    else if (prop.name == "EnableMetaCrypto")
                    {
                        EnableMetaCrypto = Convert.ToBoolean(prop.value);
                    }
                    else if (prop.name == "EnableMetaDSZ")
                    {
                        EnableMetaDSZ = Convert.ToBoolean(prop.value);
                    }
                    else if (prop.name == "BackupPlainText")
                    {
                        BackupPlainText = Convert.ToBoolean(prop.value);
                    }
                    else if (prop.name == "ConnectTimeout")
                    {
                        ConnectTimeout = Convert.ToInt32(prop.value);
                    }
                    else if (prop.name == "ReadTimeout")
                    {
                        ReadTimeout = Convert.ToInt32(prop.value);
                    }
                    else if (prop.name == "DataConnectionConnectTimeout")
                    {
                        DataConnectionConnectTimeout = Convert.ToInt32(prop.value);
                    }
                    else if (prop.name == "DataConnectionReadTimeout")
                    {
                        DataConnectionReadTimeout = Convert.ToInt32(prop.value);
                    }
                    else if (prop.name == "SocketPollInterval")
                    {
                        SocketPollInterval = Convert.ToInt32(prop.value);
                    }
                    else if (prop.name == "BackupThreadCheckInterval")
                    {
                        BackupThreadCheckInterval = Convert.ToInt64(prop.value);
                    }
                    else if (prop.name == "BackupFailRetryCount")
                    {
                        BackupFailRetryCount = Convert.ToInt32(prop.value);
                    }
                    else if (prop.name == "BackupFailRetryInterval")
                    {
                        BackupFailRetryInterval = Convert.ToInt32(prop.value);
                    }

                    // This is a separate chain because these names may repeat: each IncludePattern
                    // or ExcludePattern line appends one more entry, and duplicates are not
                    // merged.
                    if (prop.name == "IncludePattern")
                    {
                        addPattern(RawIncludePatterns, IncludePatterns, prop.value);
                    }
                    else if (prop.name == "ExcludePattern")
                    {
                        addPattern(RawExcludePatterns, ExcludePatterns, prop.value);
                    }
                }
                catch (Exception e)
                {
                    Logger.getInstance().logException(e);
                }
                thisLine = fileCtrl.readLine();
            }
            fileCtrl.close();
            return 0;
        }

        /// <summary>
        /// Discards configList and rebuilds it from the fields in a fixed order, so entries added
        /// with setConfigValue, or unknown names read from the file, are not written. Booleans
        /// concatenate to "True" or "False", which Convert.ToBoolean reads back.
        /// </summary>
        public void prepareForWriteIni()
        {
            configList = new List<ConfigNameClass>();
            configList.Add(new ConfigNameClass("EnableBackupServer", this.EnableBackupServer + ""));
            configList.Add(new ConfigNameClass("FtpHost", EncryptStr(this.FtpHost)));
            // The port is encrypted as a string; readIni decrypts it before Convert.ToInt32, so
            // the two must stay paired.
            configList.Add(new ConfigNameClass("FtpPort", EncryptStr("" + this.FtpPort)));
            // Appending "" turns a null field into "", which EncryptStr returns unchanged instead
            // of prefixing.
            configList.Add(new ConfigNameClass("FtpUser", EncryptStr(this.FtpUser + "")));
            configList.Add(new ConfigNameClass("FtpPassword", EncryptStr(this.FtpPassword + "")));
            configList.Add(new ConfigNameClass("FtpRoot", EncryptStr(this.FtpRoot + "")));
            configList.Add(new ConfigNameClass("EnableMetaFile", this.EnableMetaFile + ""));
            configList.Add(new ConfigNameClass("EnableLocalMetaFile", this.EnableLocalMetaFile + ""));
            configList.Add(new ConfigNameClass("VersionSize", "" + this.VersionSize));
            configList.Add(new ConfigNameClass("VersionInterval", "" + this.VersionInterval));
            configList.Add(new ConfigNameClass("TransferChunkSize", "" + this.TransferChunkSize));
            configList.Add(new ConfigNameClass("UploadRateLimit", "" + this.UploadRateLimit));
            configList.Add(new ConfigNameClass("DownloadRateLimit", "" + this.DownloadRateLimit));

            configList.Add(new ConfigNameClass("DataConnectionType", "" + this.DataConnectionType));
            configList.Add(new ConfigNameClass("SslProtocols", "" + this.SslProtocols));
            configList.Add(new ConfigNameClass("SocketKeepAlive", "" + this.SocketKeepAlive));
            configList.Add(new ConfigNameClass("EnableFtpTrace", "" + this.EnableFtpTrace));
            configList.Add(new ConfigNameClass("Trace", "" + this.Trace));
            configList.Add(new ConfigNameClass("EnableMetaZip", "" + this.EnableMetaZip));
            configList.Add(new ConfigNameClass("EnableMetaCrypto", "" + this.EnableMetaCrypto));
            configList.Add(new ConfigNameClass("EnableMetaDSZ", "" + this.EnableMetaDSZ));
            configList.Add(new ConfigNameClass("BackupPlainText", "" + this.BackupPlainText));
            configList.Add(new ConfigNameClass("ConnectTimeout", "" + this.ConnectTimeout));
            configList.Add(new ConfigNameClass("ReadTimeout", "" + this.ReadTimeout));
            configList.Add(new ConfigNameClass("DataConnectionConnectTimeout", "" + this.DataConnectionConnectTimeout));
            configList.Add(new ConfigNameClass("DataConnectionReadTimeout", "" + this.DataConnectionReadTimeout));
            configList.Add(new ConfigNameClass("SocketPollInterval", "" + this.SocketPollInterval));
            configList.Add(new ConfigNameClass("BackupThreadCheckInterval", "" + this.BackupThreadCheckInterval));
            configList.Add(new ConfigNameClass("BackupFailRetryCount", "" + this.BackupFailRetryCount));
            configList.Add(new ConfigNameClass("BackupFailRetryInterval", "" + this.BackupFailRetryInterval));

            // The raw patterns are written, not the converted ones, so environment-variable
            // references survive a save and load.
            foreach (String configString in RawIncludePatterns)
            {
                configList.Add(new ConfigNameClass("IncludePattern", configString + ""));
            }
            foreach (String configString in RawExcludePatterns)
            {
                configList.Add(new ConfigNameClass("ExcludePattern", configString + ""));
            }
        }

        /// <summary>
        /// A null fileType (the file was never read successfully) or Text_Data selects plain
        /// FileCtrl; any other label selects DESFileCtrl.
        /// </summary>
        public int writeIni()
        {
            if (fileType == null || fileType == Text_Data)
            {
                return this.writeIni(new FileCtrl());
            }
            return this.writeIni(new DESFileCtrl());
        }

        /// <summary>
        /// Returns -1 if the file cannot be opened for writing. The version line and a blank line
        /// come first, because readIni rejects any file whose first line is not the version.
        /// </summary>
        public int writeIni(FileCtrl fileCtrl)
        {
            if (fileCtrl.initForWrite(iniFileName) != 0)
            {
                return -1;
            }
            fileCtrl.writeLineSource(Global.BackupServer_Version);
            fileCtrl.writeLine("");

            prepareForWriteIni();

            foreach (ConfigNameClass configName in configList)
            {
                String writeStr = "{0}={1}";
                fileCtrl.writeLine(String.Format(writeStr, configName.name, configName.value));
            }
            fileCtrl.close();
            return 0;
        }

        /// <summary>
        /// Only the first entry with that name is updated. This changes configList only, not the
        /// typed fields, and the next prepareForWriteIni drops it.
        /// </summary>
        public void setConfigValue(string name, string value)
        {
            foreach (ConfigNameClass configName in configList)
            {
                if (configName.name == name)
                {
                    configName.value = value;
                    return;
                }
            }
            // A new entry is built by parsing name + "=" + value through the same constructor
            // readIni uses for file lines.
            ConfigNameClass configString = new ConfigNameClass(name + "=" + value);
            configList.Add(configString);
        }

        /// <summary>
        /// Returning right after Remove matters: continuing the foreach over a list just modified
        /// would throw. Only the first match is removed.
        /// </summary>
        public void removeConfigValue(string name)
        {
            foreach (ConfigNameClass configName in configList)
            {
                if (configName.name == name)
                {
                    configList.Remove(configName);
                    return;
                }
            }
        }

        /// <summary>
        /// The value is the raw file text, so an encrypted entry such as FtpPort throws
        /// FormatException here; exceptions are not caught by this method.
        /// </summary>
        public int getConfigValue_Int(string name, int defaultValue)
        {
            foreach (ConfigNameClass configName in configList)
            {
                if (configName.name == name)
                {
                    return Convert.ToInt32(configName.value);
                }
            }
            return defaultValue;
        }

        /// <summary>
        /// Uses the first match, as getConfigValue_Int does; a non-numeric value throws to the
        /// caller.
        /// </summary>
        public long getConfigValue_Long(string name, long defaultValue)
        {
            foreach (ConfigNameClass configName in configList)
            {
                if (configName.name == name)
                {
                    return Convert.ToInt64(configName.value);
                }
            }
            return defaultValue;
        }

        /// <summary>
        /// Returns the raw stored value, with any "_Encrypt_" prefix intact.
        /// </summary>
        public string getConfigValue_String(string name, string defaultValue)
        {
            foreach (ConfigNameClass configName in configList)
            {
                if (configName.name == name)
                {
                    return configName.value;
                }
            }
            return defaultValue;
        }

        /// <summary>
        /// True only when the value parses to exactly 1: "2" gives false, and "True" throws
        /// FormatException.
        /// </summary>
        public bool getConfigValue_IntBool(string name, bool defaultValue)
        {
            foreach (ConfigNameClass configName in configList)
            {
                if (configName.name == name)
                {
                    return Convert.ToInt32(configName.value) == 1;
                }
            }
            return defaultValue;
        }
    }
}
