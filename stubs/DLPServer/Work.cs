// The management server's methods behind DSUI's work jobs (stand-in, see Program.cs):
// decryption and free-viewer (exchange) requests with their lists, acks and review, the offline
// agent methods (a licence server: every offline licence is refused), the SMTP setting, alert
// locks, operation logs, client update, and a few client settings. Requests are kept in memory
// and written to $TMPDIR/DLPServer-<port>/requests.txt (one line per file:
// taskID|decrypt or freeviewer|account|groupID|itemID|state|reviewer|ack|filename).
//
// Groups (data/groups.txt) decide who may ask and who reviews: a request names one of the
// account's groups; the reviewers of that group see it in GetChecklist and approve or reject it
// with ReviewMultiForms. The administrator approves or rejects a request the same way through
// the servlet method AdminReview (not a client method), posted to the same servlet:
//   method=AdminReview&task_id=<taskID>&action=approve|reject[&reason=<text>]   -> "0\n1"
// An approval queues the server event the client expects (5 decryption, 6 free viewer) in
// events.txt for the next keep-alive.
//
// States of a file item: decryption 1 under review, 2 approved, 3 rejected; free viewer 2 under
// review, 3 approved, 4 rejected. A file acked with any type but 2 (failed) is cleaned and no
// longer listed. An approved file is not fetched from the server: the client decrypts or
// exchanges its own copy once the list says approved.
//
// Data files (key=value lines, a test may rewrite them): smtp.txt (GetDSServerSmtpSetting),
// update.txt and update/wjfs_inst.exe (client update), client.txt (read-only file limit, agent
// uninstall password). Alert locks and operation logs are appended to logs/ in the state dir.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Text;
using System.Web.Script.Serialization;

namespace DLPServer
{
    public partial class Program
    {
        // operation types, as ReviewMultiFormsJsonObj names them
        private const int OPERATION_OFFLINEAGENT = 0;
        private const int OPERATION_DECRYPT = 1;
        private const int OPERATION_FREEVIEWER = 2;

        private class WorkItem
        {
            public string ItemID;
            public string Filename;
            public string FileMD5;
            public long Length;
            public int State;
            public string StateReason = "";
            public int Ack = -1;
            public bool Cleaned;
        }

        private class WorkRequest
        {
            public string TaskID;
            public int Operation;
            public string Account;
            public string HostID;
            public string IP;
            public string GroupID;
            public string GroupName;
            public string Reason;
            public long RequestTime;
            public long DemandDate;
            public long StartTime;
            public long EndTime;
            public string[] HostIDsLmt;
            public int OpenTimesLmt;
            public string Password;
            public string MacAddress;
            public int Acl;
            public string WmTemplate;
            public string WmInfo;
            public string UploadID;
            public string Reviewer = "";
            public List<WorkItem> Items = new List<WorkItem>();
        }

        private List<WorkRequest> requests = new List<WorkRequest>();
        private int lastTaskNo;
        private int lastItemNo;

        // ---- requests -------------------------------------------------------------------------

        /// <summary>
        /// RequestDecryption(1016): client_info, upload_id (absent when nothing was uploaded),
        /// decryption_form_json (CS_DecryptionForm). "0" when kept, "1" (send fail) when the group
        /// is not one of the account's or a file is missing from the upload.
        /// </summary>
        private string RequestDecryption(string version, NameValueCollection form)
        {
            Dictionary<string, object> f = JsonObject(Required(form, "decryption_form_json"));
            WorkRequest r = NewRequest(OPERATION_DECRYPT, form, f);
            r.DemandDate = Convert.ToInt64(f["mDemandDate"]);
            return AddRequest(r, f);
        }

        /// <summary>
        /// RequestFreeViewerFiles(1016): client_info, upload_id, freeviewer_form_json
        /// (CS_FreeViewerForm) and wmInfo (WatermarkInfo text, absent for none). As RequestDecryption.
        /// </summary>
        private string RequestFreeViewerFiles(string version, NameValueCollection form)
        {
            Dictionary<string, object> f = JsonObject(Required(form, "freeviewer_form_json"));
            WorkRequest r = NewRequest(OPERATION_FREEVIEWER, form, f);
            r.StartTime = Convert.ToInt64(f["mStartTime"]);
            r.EndTime = Convert.ToInt64(f["mEndTime"]);
            List<string> hosts = new List<string>();
            if (f.ContainsKey("mHostIdsLmt") && f["mHostIdsLmt"] is IEnumerable)
            {
                foreach (object h in (IEnumerable)f["mHostIdsLmt"])
                {
                    if (h != null && h.ToString().Trim().Length > 0)
                        hosts.Add(h.ToString().Trim());
                }
            }
            r.HostIDsLmt = hosts.ToArray();
            r.OpenTimesLmt = Convert.ToInt32(f["mOpenTimesLmt"]);
            r.Password = JsonString(f, "mPassword");
            r.MacAddress = JsonString(f, "mLockedMacAddress");
            r.Acl = Convert.ToInt32(f["mAcl"]);
            r.WmTemplate = JsonString(f, "mWmTemplate");
            r.WmInfo = form["wmInfo"] ?? "";
            return AddRequest(r, f);
        }

        /// <summary>
        /// The account's decryption files, one a line (DecryptFileItemInfo.Parse_1010):
        /// ItemID|TaskID|RequestTime|DemandDate|HostID|Reason|StartGroup|Reviewer|State|StateReason|FileSignature|Filename;
        /// "null" for none.
        /// </summary>
        private string ListReqDecryptFiles2(string version, NameValueCollection form)
        {
            string account = SessionAccount(form)[0];
            List<string> lines = new List<string>();
            lock (requests)
            {
                foreach (WorkRequest r in requests)
                {
                    if (r.Operation != OPERATION_DECRYPT || r.Account != account)
                        continue;
                    foreach (WorkItem i in r.Items)
                    {
                        if (!i.Cleaned)
                            lines.Add(String.Join("|", new string[] { i.ItemID, r.TaskID, "" + r.RequestTime, "" + r.DemandDate,
                                r.HostID, Field(r.Reason), Plain(r.GroupName), r.Reviewer, "" + i.State, Field(i.StateReason),
                                i.FileMD5, Plain(i.Filename) }));
                    }
                }
            }
            return lines.Count == 0 ? "null" : String.Join("\r\n", lines.ToArray());
        }

        /// <summary>
        /// The account's free-viewer files, one a line (FreeViewerFileItemInfo.Parse_1015):
        /// ItemID|TaskID|RequestTime|StartTime|EndTime|HostIDsLmt(;)|OpenTimesLmt|HostID|Reason|StartGroup|Reviewer|State|StateReason|FileSignature|Filename|Password|MacAddress|Acl|WmTemplate|WmInfo;
        /// "null" for none.
        /// </summary>
        private string ListReqFreeViewerFiles2(string version, NameValueCollection form)
        {
            string account = SessionAccount(form)[0];
            List<string> lines = new List<string>();
            lock (requests)
            {
                foreach (WorkRequest r in requests)
                {
                    if (r.Operation != OPERATION_FREEVIEWER || r.Account != account)
                        continue;
                    string hosts = r.HostIDsLmt.Length == 0 ? "@NULL@" : Plain(String.Join(";", r.HostIDsLmt));
                    foreach (WorkItem i in r.Items)
                    {
                        if (!i.Cleaned)
                            lines.Add(String.Join("|", new string[] { i.ItemID, r.TaskID, "" + r.RequestTime, "" + r.StartTime,
                                "" + r.EndTime, hosts, "" + r.OpenTimesLmt, r.HostID, Field(r.Reason), Plain(r.GroupName),
                                r.Reviewer, "" + i.State, Field(i.StateReason), i.FileMD5, Plain(i.Filename), Plain(r.Password),
                                Plain(r.MacAddress), "" + r.Acl, Field(r.WmTemplate), Field(r.WmInfo) }));
                    }
                }
            }
            return lines.Count == 0 ? "null" : String.Join("\r\n", lines.ToArray());
        }

        /// <summary>fileitem_id, ack_type (1 done, 2 failed, 3 missing, 4 changed, 5 cancelled, 6 closed); "0".</summary>
        private string FireDecryptFileAck(string version, NameValueCollection form)
        {
            return Ack(OPERATION_DECRYPT, form);
        }

        /// <summary>As FireDecryptFileAck, for a free-viewer file.</summary>
        private string FireFreeViewerFileAck(string version, NameValueCollection form)
        {
            return Ack(OPERATION_FREEVIEWER, form);
        }

        /// <summary>
        /// The forms the account reviews that still wait (JSON of JobDataList: OfflineAgentForms,
        /// DecryptionForms, FreeViewerForms; offline-agent forms are never kept).
        /// </summary>
        private string GetChecklist(string version, NameValueCollection form)
        {
            string account = SessionAccount(form)[0];
            List<object> decryption = new List<object>();
            List<object> freeViewer = new List<object>();
            lock (requests)
            {
                foreach (WorkRequest r in requests)
                {
                    if (!IsPending(r) || !IsReviewer(account, r.GroupID))
                        continue;
                    Dictionary<string, object> job = new Dictionary<string, object>();
                    job["taskID"] = r.TaskID;
                    job["userAccountID"] = r.Account;
                    job["requestTime"] = DateText(r.RequestTime);
                    job["userName"] = r.Account;
                    job["ipAddr"] = r.IP;
                    job["hostID"] = r.HostID;
                    job["reason"] = r.Reason;
                    job["startGroup"] = r.GroupName;
                    List<object> files = new List<object>();
                    foreach (WorkItem i in r.Items)
                    {
                        Dictionary<string, object> file = new Dictionary<string, object>();
                        file["itemID"] = i.ItemID;
                        if (r.Operation == OPERATION_FREEVIEWER)
                            file["taskID"] = r.TaskID;
                        file["clientFilePath"] = i.Filename;
                        file["serverFilePath"] = r.UploadID == null ? "" : "uploads/" + r.UploadID + "/" + UploadName(i.Filename);
                        file["fileSignature"] = i.FileMD5;
                        file["state"] = i.State;
                        files.Add(file);
                    }
                    job["fileItems"] = files;
                    if (r.Operation == OPERATION_DECRYPT)
                    {
                        job["demandDate"] = DateText(r.DemandDate);
                        decryption.Add(job);
                    }
                    else
                    {
                        job["startTime"] = DateText(r.StartTime);
                        job["endTime"] = DateText(r.EndTime);
                        job["hostIdsLmt"] = String.Join(";", r.HostIDsLmt);
                        job["openTimesLmt"] = r.OpenTimesLmt;
                        job["password"] = r.Password;
                        job["lockedMacAddress"] = r.MacAddress;
                        freeViewer.Add(job);
                    }
                }
            }
            Dictionary<string, object> list = new Dictionary<string, object>();
            list["OfflineAgentForms"] = new object[0];
            list["DecryptionForms"] = decryption;
            list["FreeViewerForms"] = freeViewer;
            return new JavaScriptSerializer().Serialize(list);
        }

        /// <summary>
        /// review_multiforms: JSON list of {taskID, actionType "approve"|"reject", operationType}.
        /// "1" when every form waits for this reviewer and all were reviewed, else "0" (none changed).
        /// </summary>
        private string ReviewMultiForms(string version, NameValueCollection form)
        {
            string account = SessionAccount(form)[0];
            object[] reviews = (object[])new JavaScriptSerializer().DeserializeObject(Required(form, "review_multiforms"));
            lock (requests)
            {
                List<KeyValuePair<WorkRequest, bool>> todo = new List<KeyValuePair<WorkRequest, bool>>();
                foreach (Dictionary<string, object> review in reviews)
                {
                    WorkRequest r = FindTask(JsonString(review, "taskID"));
                    string action = JsonString(review, "actionType");
                    if (r == null || !IsPending(r) || !IsReviewer(account, r.GroupID) ||
                        r.Operation != Convert.ToInt32(review["operationType"]) || (action != "approve" && action != "reject"))
                        return "0";
                    todo.Add(new KeyValuePair<WorkRequest, bool>(r, action == "approve"));
                }
                foreach (KeyValuePair<WorkRequest, bool> t in todo)
                    Review(t.Key, t.Value, account, "");
                SaveRequests();
            }
            return "1";
        }

        /// <summary>
        /// Not a client method: the administrator's review. task_id, action approve|reject,
        /// reason (optional, the state reason shown to the requester). "1", or "0" when the
        /// request no longer waits.
        /// </summary>
        private string AdminReview(string version, NameValueCollection form)
        {
            string action = Required(form, "action");
            if (action != "approve" && action != "reject")
                throw new Exception("Bad action: " + action);
            lock (requests)
            {
                WorkRequest r = FindTask(Required(form, "task_id"));
                if (r == null)
                    throw new Exception("No request " + form["task_id"]);
                if (!IsPending(r))
                    return "0";
                Review(r, action == "approve", "admin", form["reason"] ?? "");
                SaveRequests();
            }
            return "1";
        }

        /// <summary>"id;name" of each group the account belongs to (data/groups.txt), one a line; "null" for none.</summary>
        private string ListUserGroups(string version, NameValueCollection form)
        {
            string account = SessionAccount(form)[0];
            List<string> lines = new List<string>();
            foreach (string[] g in ReadGroups())
            {
                if (InList(g[2], account))
                    lines.Add(g[0] + ";" + g[1]);
            }
            return lines.Count == 0 ? "null" : String.Join("\r\n", lines.ToArray());
        }

        private WorkRequest NewRequest(int operation, NameValueCollection form, Dictionary<string, object> f)
        {
            WorkRequest r = new WorkRequest();
            r.Operation = operation;
            r.Account = SessionAccount(form)[0];
            string[] info = Required(form, "client_info").Split(';');
            r.HostID = HostID(form);
            r.IP = info[2];
            r.UploadID = form["upload_id"];
            r.Reason = JsonString(f, "mReason");
            Dictionary<string, object> group = f.ContainsKey("mStartGroup") ? f["mStartGroup"] as Dictionary<string, object> : null;
            r.GroupID = group == null ? "" : JsonString(group, "mGroupID");
            r.GroupName = group == null ? "" : JsonString(group, "mGroupName");
            r.RequestTime = (long)(DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
            return r;
        }

        /// <summary>Takes the files of the form, checks the group and the upload, and keeps the request.</summary>
        private string AddRequest(WorkRequest r, Dictionary<string, object> f)
        {
            bool member = false;
            foreach (string[] g in ReadGroups())
            {
                if (g[0] == r.GroupID && InList(g[2], r.Account))
                    member = true;
            }
            if (!member || !f.ContainsKey("mRequestFileInfos") || !(f["mRequestFileInfos"] is IEnumerable))
                return "" + REQUESTFORM_SEND_FAIL;
            string uploadDir = r.UploadID == null ? null : Path.Combine(Path.Combine(stateDir, "uploads"), Path.GetFileName(r.UploadID));
            foreach (Dictionary<string, object> info in (IEnumerable)f["mRequestFileInfos"])
            {
                WorkItem i = new WorkItem();
                i.Filename = JsonString(info, "mFilename");
                i.FileMD5 = JsonString(info, "mFileMD5");
                i.Length = Convert.ToInt64(info["mLength"]);
                i.State = r.Operation == OPERATION_DECRYPT ? 1 : 2;
                if (uploadDir != null && !File.Exists(Path.Combine(uploadDir, UploadName(i.Filename))))
                    return "" + REQUESTFORM_SEND_FAIL;
                r.Items.Add(i);
            }
            if (r.Items.Count == 0)
                return "" + REQUESTFORM_SEND_FAIL;
            lock (requests)
            {
                r.TaskID = "T" + (++lastTaskNo);
                foreach (WorkItem i in r.Items)
                    i.ItemID = "I" + (++lastItemNo);
                requests.Add(r);
                SaveRequests();
            }
            return "0";
        }

        private string Ack(int operation, NameValueCollection form)
        {
            string account = SessionAccount(form)[0];
            string itemID = Required(form, "fileitem_id");
            int ack = Convert.ToInt32(Required(form, "ack_type"));
            lock (requests)
            {
                foreach (WorkRequest r in requests)
                {
                    if (r.Operation != operation || r.Account != account)
                        continue;
                    foreach (WorkItem i in r.Items)
                    {
                        if (i.ItemID == itemID)
                        {
                            i.Ack = ack;
                            i.Cleaned = ack != 2;
                            SaveRequests();
                            return "0";
                        }
                    }
                }
            }
            throw new Exception("No file item " + itemID + " of " + account);
        }

        private void Review(WorkRequest r, bool approve, string reviewer, string reason)
        {
            r.Reviewer = reviewer;
            foreach (WorkItem i in r.Items)
            {
                if (r.Operation == OPERATION_DECRYPT)
                    i.State = approve ? 2 : 3;
                else
                    i.State = approve ? 3 : 4;
                i.StateReason = reason;
            }
            if (approve)
            {
                lock (sessions)
                    File.AppendAllText(Path.Combine(stateDir, "events.txt"),
                        (r.Operation == OPERATION_DECRYPT ? "5" : "6") + ";@NULL@\n", new UTF8Encoding(false));
            }
        }

        private bool IsPending(WorkRequest r)
        {
            foreach (WorkItem i in r.Items)
            {
                if (i.State != (r.Operation == OPERATION_DECRYPT ? 1 : 2))
                    return false;
            }
            return true;
        }

        private bool IsReviewer(string account, string groupID)
        {
            foreach (string[] g in ReadGroups())
            {
                if (g[0] == groupID && InList(g[3], account))
                    return true;
            }
            return false;
        }

        private WorkRequest FindTask(string taskID)
        {
            foreach (WorkRequest r in requests)
            {
                if (r.TaskID == taskID)
                    return r;
            }
            return null;
        }

        /// <summary>requests.txt in the state dir: one line per file item (see the top of this file).</summary>
        private void SaveRequests()
        {
            StringBuilder sb = new StringBuilder();
            foreach (WorkRequest r in requests)
            {
                foreach (WorkItem i in r.Items)
                {
                    sb.Append(String.Join("|", new string[] { r.TaskID, r.Operation == OPERATION_DECRYPT ? "decrypt" : "freeviewer",
                        r.Account, r.GroupID, i.ItemID, "" + i.State, r.Reviewer, "" + i.Ack, Plain(i.Filename) })).Append("\n");
                }
            }
            File.WriteAllText(Path.Combine(stateDir, "requests.txt"), sb.ToString(), new UTF8Encoding(false));
        }

        /// <summary>data/groups.txt: id|name|members(;)|reviewers(;).</summary>
        private List<string[]> ReadGroups()
        {
            List<string[]> groups = new List<string[]>();
            foreach (string line in File.ReadAllLines(Path.Combine(dataDir, "groups.txt"), Encoding.UTF8))
            {
                if (line.StartsWith("#") || line.Trim().Length == 0)
                    continue;
                string[] fields = line.Trim().Split('|');
                if (fields.Length == 4)
                    groups.Add(fields);
            }
            return groups;
        }

        private static bool InList(string list, string account)
        {
            foreach (string a in list.Split(';'))
            {
                if (a.Trim().Equals(account, StringComparison.OrdinalIgnoreCase))
                    return true;
            }
            return false;
        }

        /// <summary>The name the upload servlet keeps a client file under.</summary>
        private static string UploadName(string clientPath)
        {
            return Path.GetFileName(clientPath.Replace('\\', '/'));
        }

        private static Dictionary<string, object> JsonObject(string json)
        {
            Dictionary<string, object> o = new JavaScriptSerializer().DeserializeObject(json) as Dictionary<string, object>;
            if (o == null)
                throw new Exception("Bad form: " + json);
            return o;
        }

        private static string JsonString(Dictionary<string, object> o, string name)
        {
            object v;
            return o.TryGetValue(name, out v) && v != null ? v.ToString() : "";
        }

        /// <summary>A text field of a '|' line: no separators or line breaks in it.</summary>
        private static string Plain(string s)
        {
            return (s ?? "").Replace('|', ' ').Replace('\r', ' ').Replace('\n', ' ');
        }

        /// <summary>As Plain, with an empty text written as "@NULL@".</summary>
        private static string Field(string s)
        {
            return String.IsNullOrEmpty(s) ? "@NULL@" : Plain(s);
        }

        private static string DateText(long cTime)
        {
            return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(cTime).ToLocalTime().ToString("yyyy-MM-dd HH:mm:ss");
        }

        // ---- offline agent: a licence server that refuses every offline licence ---------------

        /// <summary>"null": no offline licence request is ever kept (RequestOfflineAgent* fail).</summary>
        private string ListReqOfflineAgentLicFiles2(string version, NameValueCollection form)
        {
            return "null";
        }

        /// <summary>"Y": the user may ask (the request itself is refused by RequestOfflineAgent).</summary>
        private string CanRequestOfflineAgent(string version, NameValueCollection form)
        {
            return "Y";
        }

        /// <summary>"2": denied.</summary>
        private string GetOfflineAgentState(string version, NameValueCollection form)
        {
            return "2";
        }

        /// <summary>"0;0": no days of offline work are allowed.</summary>
        private string GetOfflineAgentLmt(string version, NameValueCollection form)
        {
            return "0;0";
        }

        /// <summary>"N": there is no granted licence to return.</summary>
        private string CanReturnOfflineAgentLicense(string version, NameValueCollection form)
        {
            return "N";
        }

        private string ReturnOfflineAgentLicense(string version, NameValueCollection form)
        {
            throw new Exception("No offline agent license " + (form["licenseID"] ?? "") + " was granted");
        }

        private string FireOfflineAgentAck(string version, NameValueCollection form)
        {
            throw new Exception("No offline agent license file was handed to host " + (form["host_id"] ?? ""));
        }

        // ---- mail, alerts, operation logs --------------------------------------------------------

        /// <summary>
        /// "send,127.0.0.1,port,encryption,admin,auth,account;password" from data/smtp.txt.
        /// </summary>
        private string GetDSServerSmtpSetting(string version, NameValueCollection form)
        {
            Dictionary<string, string> s = ReadSettings("smtp.txt");
            return s["Send"] + ",127.0.0.1," + s["Port"] + "," + s["Encryption"] + "," + s["Admin"] + "," +
                s["Auth"] + "," + s["Account"] + ";" + s["Password"];
        }

        /// <summary>Kept in logs/alerts.txt as "AlertLock|hostID|alertType|alertLock"; "0".</summary>
        private string AlertLock(string version, NameValueCollection form)
        {
            KeepLog("alerts.txt", "AlertLock|" + HostID(form) + "|" + Required(form, "alertType") + "|" + Plain(Required(form, "alertLock")) + "\n");
            return "0";
        }

        /// <summary>Kept in logs/alerts.txt as "AlertUnlock|hostID|alertType|alertLock|unlockType"; "0".</summary>
        private string AlertUnlock(string version, NameValueCollection form)
        {
            KeepLog("alerts.txt", "AlertUnlock|" + HostID(form) + "|" + Required(form, "alertType") + "|" + Plain(Required(form, "alertLock")) +
                "|" + Required(form, "unlockType") + "\n");
            return "0";
        }

        /// <summary>Kept in logs/alerts.txt as "ComputerUnlock|hostID|unlockTime(ms)"; "0".</summary>
        private string ComputerUnlock(string version, NameValueCollection form)
        {
            KeepLog("alerts.txt", "ComputerUnlock|" + HostID(form) + "|" + Required(form, "unlockTime") + "\n");
            return "0";
        }

        /// <summary>The log lines (log_infos) kept in logs/encryptfiles.txt; "0". The five below likewise.</summary>
        private string LogEncryptFiles(string version, NameValueCollection form)
        {
            KeepLog("encryptfiles.txt", Required(form, "log_infos"));
            return "0";
        }

        private string LogDecryptFiles(string version, NameValueCollection form)
        {
            KeepLog("decryptfiles.txt", Required(form, "log_infos"));
            return "0";
        }

        private string LogOutOfVault(string version, NameValueCollection form)
        {
            KeepLog("outofvault.txt", Required(form, "log_infos"));
            return "0";
        }

        private string LogFreeViewer(string version, NameValueCollection form)
        {
            KeepLog("freeviewer.txt", Required(form, "log_infos"));
            return "0";
        }

        private string LogSetFileRoleToken(string version, NameValueCollection form)
        {
            KeepLog("setfileroletoken.txt", Required(form, "log_infos"));
            return "0";
        }

        private string LogCustomize(string version, NameValueCollection form)
        {
            KeepLog("customize.txt", Required(form, "log_infos"));
            return "0";
        }

        // ---- client update and client settings ---------------------------------------------------

        /// <summary>The version offered (data/update.txt Version), the same for every UI mode.</summary>
        private string GetUpdateVersion(string version, NameValueCollection form)
        {
            return ReadSettings("update.txt")["Version"];
        }

        /// <summary>data/update.txt Mode: -1 or 2 none, 0 any other version, 1 the user decides, 3 a newer version.</summary>
        private string GetUpdateMode(string version, NameValueCollection form)
        {
            return ReadSettings("update.txt")["Mode"];
        }

        /// <summary>
        /// The URL path of the update file (data/update/wjfs_inst.exe), handed out as a method file
        /// named after the offered version; the client's DownloadUpdateClient fetches it.
        /// </summary>
        private string GetUpdateClientURL(string version, NameValueCollection form)
        {
            string file = Path.Combine(Path.Combine(dataDir, "update"), "wjfs_inst.exe");
            if (!File.Exists(file))
                throw new Exception("No update file");
            string dir = Path.Combine(stateDir, "methodfiles");
            Directory.CreateDirectory(dir);
            string name = "update_" + Path.GetFileName(ReadSettings("update.txt")["Version"]) + "_wjfs_inst.exe";
            File.Copy(file, Path.Combine(dir, name), true);
            return MethodFileUrlPath + name;
        }

        /// <summary>"quantity;unit" (unit 0 day, 1 month, 2 year) from data/client.txt ReadOnlyFileLmt.</summary>
        private string GetReadOnlyFileLmt(string version, NameValueCollection form)
        {
            return ReadSettings("client.txt")["ReadOnlyFileLmt"];
        }

        /// <summary>data/client.txt AgentUninstallPassword (empty for none).</summary>
        private string GetAgentUninstallPassword(string version, NameValueCollection form)
        {
            return ReadSettings("client.txt")["AgentUninstallPassword"];
        }

        /// <summary>The "key=value" lines of a data file.</summary>
        private Dictionary<string, string> ReadSettings(string file)
        {
            Dictionary<string, string> s = new Dictionary<string, string>();
            foreach (string line in File.ReadAllLines(Path.Combine(dataDir, file), Encoding.UTF8))
            {
                int eq = line.IndexOf('=');
                if (!line.StartsWith("#") && eq > 0)
                    s[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim();
            }
            return s;
        }
    }
}
