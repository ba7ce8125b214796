// The management server's methods that DSAgent's start, keep-alive and log sync call:
// GetUserSessionData (the signed-in user's session data file, handed out as a method file; the
// agent's idle time-out from data/idletimeout.txt, the screen watermark from
// data/screenwatermark.txt when there is one),
// KeepAliveWithEvents2 (the session's sync time and the server events queued for it),
// GetClientEvtLogSetting / GetClientEvtLogFilter (data/evtlog.txt), and LogClientIO /
// LogAccessDeny (the uploaded logs, kept in $TMPDIR/DLPServer-<port>/logs/); GetPrivateKey (the
// deployment's file key of data/privatekey.txt, sent in the cipher that GetPrivateKeyAPI reads, with
// the key text that API names as it stands); GetExpireFileListMD5 / GetExpireFileListFilename (the
// expired-document list built from data/expirefiles.txt, one 32-hex-digit file ID a line, as 16-byte
// records after the list's magic record, sorted; handed out as a method file).
//
// Server events: each line "<type>;<message>" of $TMPDIR/DLPServer-<port>/events.txt is handed
// once, to the next keep-alive of a signed-in client (the file is then emptied).
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Text;

namespace DLPServer
{
    public partial class Program
    {
        /// <summary>
        /// "0,webRoot,filename": the user's session data file, fetched at webRoot + filename. The
        /// file is the lines UserSessionDataFile reads, each Base64 of its UTF-8 text.
        /// </summary>
        private string GetUserSessionData(string version, NameValueCollection form)
        {
            string[] account = SessionAccount(form);
            List<string> lines = new List<string>();

            // user setting: CanLogout;CanFreeViewer;...;CanOutofEncrypt as True/False
            string setting = account[3];
            int comma = setting.IndexOf(',');
            string[] flags = (comma < 0 ? setting : setting.Substring(0, comma)).Split(';');
            List<string> bools = new List<string>();
            foreach (string f in flags)
                bools.Add(f.Trim() == "1" ? "True" : "False");
            lines.Add(String.Join(";", bools.ToArray()));

            // the user watermark: FontName;FontSize;ColorR;ColorG;ColorB;HAlign;VAlign;Angle;Opacity;Text
            string wm = comma < 0 ? "Arial;0;0;0;0;0;0;0;0;" : setting.Substring(comma + 1);
            lines.Add(WatermarkLine(wm));

            // tokens: write;read1,read2... (users.txt: write;count;read1;read2...)
            string[] tokens = account[4].Split(';');
            List<string> reads = new List<string>();
            for (int i = 2; i < tokens.Length; i++)
                reads.Add(tokens[i]);
            lines.Add(tokens[0] + (reads.Count == 0 ? "" : ";" + String.Join(",", reads.ToArray())));

            lines.Add("");                                   // role tokens
            lines.Add(ScreenWatermarkLine(wm));              // screen watermark
            lines.Add("" + (long)(DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds);

            List<string> policys = ReadPolicys();
            lines.Add("" + policys.Count);
            lines.AddRange(policys);
            lines.Add("0");                                  // app packs
            lines.Add(account[5]);                           // agent type
            lines.Add("False;False");                        // auto sync licence; config
            lines.Add("1");                                  // licence type: node lock
            lines.Add(IdleTimeOut());                        // idle time-out (ms)
            lines.AddRange(AlertRules());                    // alert rules: decrypt, delete, copy (WorkC.cs)

            string dir = Path.Combine(stateDir, "methodfiles");
            Directory.CreateDirectory(dir);
            string name = "session-" + Guid.NewGuid().ToString("N") + ".dat";
            using (StreamWriter w = new StreamWriter(Path.Combine(dir, name), false, new UTF8Encoding(false)))
            {
                foreach (string line in lines)
                    w.WriteLine(Convert.ToBase64String(Encoding.UTF8.GetBytes(line)));
            }
            return "0," + MethodFileUrlPath + "," + name;
        }

        /// <summary>
        /// The screen watermark: the line of data/screenwatermark.txt, "True;" or "False;" and a
        /// watermark as users.txt writes one (FontName;FontSize;ColorR;ColorG;ColorB;HAlign;VAlign;
        /// Angle;Opacity;Text, the text a template such as "%UN% %HN% %IP% %YYYY%-%MM%-%DD%");
        /// without it none ("False;" and the user's watermark).
        /// </summary>
        private string ScreenWatermarkLine(string userWatermark)
        {
            string file = Path.Combine(dataDir, "screenwatermark.txt");
            if (File.Exists(file))
            {
                foreach (string line in File.ReadAllLines(file, Encoding.UTF8))
                {
                    if (!line.StartsWith("#") && line.Trim().Length > 0)
                    {
                        int semi = line.IndexOf(';');
                        return line.Substring(0, semi + 1) + WatermarkLine(line.Substring(semi + 1));
                    }
                }
            }
            return "False;" + WatermarkLine(userWatermark);
        }

        /// <summary>The agent's idle time-out in ms, -1 for none: data/idletimeout.txt (30 minutes without it).</summary>
        private string IdleTimeOut()
        {
            string file = Path.Combine(dataDir, "idletimeout.txt");
            if (File.Exists(file))
            {
                foreach (string line in File.ReadAllLines(file, Encoding.UTF8))
                {
                    if (!line.StartsWith("#") && line.Trim().Length > 0)
                        return "" + Convert.ToInt64(line.Trim());
                }
            }
            return "" + (30 * 60 * 1000);
        }

        /// <summary>The watermark with an empty text written as "@NULL@" (empty fields are dropped).</summary>
        private static string WatermarkLine(string wm)
        {
            string[] f = wm.Split(';');
            if (f.Length < 10 || f[9].Length == 0)
            {
                List<string> l = new List<string>(f);
                while (l.Count < 10)
                    l.Add("0");
                l[9] = "@NULL@";
                f = l.GetRange(0, 10).ToArray();
            }
            return String.Join(";", f);
        }

        /// <summary>
        /// "0" (keep the session; "1" when the client is not signed in), the time the user's
        /// session data, the policies or a config file last changed (Java ms), then the queued
        /// events or "null".
        /// </summary>
        private string KeepAliveWithEvents2(string version, NameValueCollection form)
        {
            bool signedIn;
            lock (sessions)
                signedIn = sessions.ContainsKey(HostID(form));
            DateTime changed = File.GetLastWriteTimeUtc(Path.Combine(dataDir, "users.txt"));
            DateTime policyChanged = File.GetLastWriteTimeUtc(Path.Combine(dataDir, "policys.txt"));
            if (policyChanged > changed)
                changed = policyChanged;
            // A changed config file (config5/, as /ap/<app>.ini, and fs/DLPClientConfig5/) is a
            // changed setting too.
            foreach (string dir in new[] { Path.Combine(dataDir, "config5"), Path.Combine(dataDir, "fs", "DLPClientConfig5") })
            {
                if (!Directory.Exists(dir))
                    continue;
                foreach (string file in Directory.GetFiles(dir, "*", SearchOption.AllDirectories))
                {
                    if (File.GetLastWriteTimeUtc(file) > changed)
                        changed = File.GetLastWriteTimeUtc(file);
                }
            }
            long javaTime = (long)(changed - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalMilliseconds;

            List<string> events = new List<string>();
            if (signedIn)
            {
                string eventsFile = Path.Combine(stateDir, "events.txt");
                lock (sessions)
                {
                    if (File.Exists(eventsFile))
                    {
                        foreach (string line in File.ReadAllLines(eventsFile, Encoding.UTF8))
                        {
                            if (line.Trim().Length > 0)
                                events.Add(line.Trim());
                        }
                        File.WriteAllText(eventsFile, "");
                    }
                }
            }
            return (signedIn ? "0" : "1") + "\r\n" + javaTime + "\r\n" +
                (events.Count == 0 ? "null" : String.Join("\r\n", events.ToArray()));
        }

        /// <summary>The first line of data/evtlog.txt: nine Y/N flags of the file events to log.</summary>
        private string GetClientEvtLogSetting(string version, NameValueCollection form)
        {
            return EvtLogLine(0);
        }

        /// <summary>The second line of data/evtlog.txt: "0" no filter, or "1,ext1|ext2..." (extensions to log).</summary>
        private string GetClientEvtLogFilter(string version, NameValueCollection form)
        {
            return EvtLogLine(1);
        }

        private string EvtLogLine(int index)
        {
            List<string> lines = new List<string>();
            foreach (string line in File.ReadAllLines(Path.Combine(dataDir, "evtlog.txt"), Encoding.UTF8))
            {
                if (!line.StartsWith("#") && line.Trim().Length > 0)
                    lines.Add(line.Trim());
            }
            return lines[index];
        }

        /// <summary>The client's file I/O log entries, kept in logs/clientio.txt; "0".</summary>
        private string LogClientIO(string version, NameValueCollection form)
        {
            KeepLog("clientio.txt", Required(form, "log_infos"));
            return "0";
        }

        /// <summary>The client's access-denied log entries, kept in logs/accessdeny-&lt;category&gt;.txt; "0".</summary>
        private string LogAccessDeny(string version, NameValueCollection form)
        {
            KeepLog("accessdeny-" + Convert.ToInt32(Required(form, "log_category")) + ".txt", Required(form, "log_infos"));
            return "0";
        }

        /// <summary>The deployment's 32-character file key (data/privatekey.txt), as GetPrivateKeyAPI decrypts it.</summary>
        private string GetPrivateKey(string version, NameValueCollection form)
        {
            string key = File.ReadAllText(Path.Combine(dataDir, "privatekey.txt"), Encoding.UTF8).Trim();
            return EncryptForClient(key, "CHANGE_ME_KEY_16");
        }

        /// <summary>AES-128-CBC, PKCS7, key and IV the UTF-8 bytes of the key text (16 at most), Base64.</summary>
        private static string EncryptForClient(string text, string keyText)
        {
            byte[] key = new byte[16];
            byte[] k = Encoding.UTF8.GetBytes(keyText);
            Array.Copy(k, key, Math.Min(k.Length, key.Length));
            using (System.Security.Cryptography.RijndaelManaged aes = new System.Security.Cryptography.RijndaelManaged())
            {
                aes.Mode = System.Security.Cryptography.CipherMode.CBC;
                aes.Padding = System.Security.Cryptography.PaddingMode.PKCS7;
                aes.KeySize = 128;
                aes.BlockSize = 128;
                aes.Key = key;
                aes.IV = key;
                byte[] plain = Encoding.UTF8.GetBytes(text);
                return Convert.ToBase64String(aes.CreateEncryptor().TransformFinalBlock(plain, 0, plain.Length));
            }
        }

        /// <summary>The first record of the expired-document list (DSAgent's ExpireFileID.MagicFileID).</summary>
        private static readonly byte[] ExpireListMagic = {
            0x00, 0x01, 0x02, 0x03, 0x04, 0x05, 0x06, 0x07, 0xA0, 0xB1, 0xC2, 0xD3, 0xE4, 0xF5, 0xFF, 0xFF };

        /// <summary>The expired-document list: the magic record, then the IDs of data/expirefiles.txt in byte order.</summary>
        private byte[] ExpireList()
        {
            List<byte[]> ids = new List<byte[]>();
            string file = Path.Combine(dataDir, "expirefiles.txt");
            if (File.Exists(file))
            {
                foreach (string line in File.ReadAllLines(file, Encoding.UTF8))
                {
                    string hex = line.Trim();
                    if (hex.Length != 32 || hex.StartsWith("#"))
                        continue;
                    byte[] id = new byte[16];
                    for (int i = 0; i < 16; i++)
                        id[i] = Convert.ToByte(hex.Substring(i * 2, 2), 16);
                    ids.Add(id);
                }
            }
            ids.Sort((a, b) =>
            {
                for (int i = 0; i < 16; i++)
                    if (a[i] != b[i])
                        return a[i].CompareTo(b[i]);
                return 0;
            });
            using (MemoryStream ms = new MemoryStream())
            {
                ms.Write(ExpireListMagic, 0, 16);
                foreach (byte[] id in ids)
                    ms.Write(id, 0, 16);
                return ms.ToArray();
            }
        }

        /// <summary>The MD5 (hex) of the expired-document list.</summary>
        private string GetExpireFileListMD5(string version, NameValueCollection form)
        {
            using (System.Security.Cryptography.MD5 md5 = System.Security.Cryptography.MD5.Create())
            {
                StringBuilder sb = new StringBuilder();
                foreach (byte b in md5.ComputeHash(ExpireList()))
                    sb.Append(b.ToString("x2"));
                return sb.ToString();
            }
        }

        /// <summary>"0,webRoot,filename": the expired-document list, fetched at webRoot + filename.</summary>
        private string GetExpireFileListFilename(string version, NameValueCollection form)
        {
            string dir = Path.Combine(stateDir, "methodfiles");
            Directory.CreateDirectory(dir);
            string name = "expire-" + Guid.NewGuid().ToString("N") + ".dat";
            File.WriteAllBytes(Path.Combine(dir, name), ExpireList());
            return "0," + MethodFileUrlPath + "," + name;
        }

        private void KeepLog(string file, string entries)
        {
            string dir = Path.Combine(stateDir, "logs");
            Directory.CreateDirectory(dir);
            lock (sessions)
                File.AppendAllText(Path.Combine(dir, file), entries, Encoding.UTF8);
        }
    }
}
