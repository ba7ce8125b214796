/*
 * Defines the plain data records the client stub exchanges as delimited text. Some classes flatten
 * their public fields into a string with ToString, and others fill their fields from such a string
 * with Parse or a numbered Parse variant. Fields are joined with ';' or '|', and an empty value
 * travels as the marker "@NULL@", which serializers write and parsers turn back into an empty
 * string. Each parser checks the field count first and throws a plain Exception on a mismatch,
 * while bad numeric text fails inside long.Parse, int.Parse or Convert. ClientStubDebugOwner
 * supplies a console-backed owner.
 */
using System;

using System.Net.Sockets;
using System.Windows.Forms;
using Newtonsoft.Json;

namespace ClientStub_CSharp
{
    /// <summary> 
    /// logInfoForFreeViewer
    /// </summary> 
    public class LogInfoForFreeViewer
    {
        /// <summary>
        /// Client identity that ToString prints first; it must be set before ToString is called,
        /// because its ToString is invoked without a null check.
        /// </summary>
        public CClientInfo CInfo;
        public int Type;
        public long StartTime;
        public long EndTime;
        /// <summary>
        /// Host ids joined by '|'. ToString rebuilds this list, so empty segments and a missing
        /// trailing '|' never reach the output.
        /// </summary>
        public String HostIDsLmt = "";
        public int OpenTimesLmt;
        public String FileSignature = "";
        public String Filename = "";
        public long Time;

        /// <summary>
        /// Produces nine ';'-separated fields in declaration order, with the host list in the fifth
        /// slot. FileSignature and Filename are written unescaped, so a ';' inside them adds extra
        /// fields for any reader that splits on ';'.
        /// </summary>
        public String ToString()
        {
            String str = "";
            if (HostIDsLmt != null && HostIDsLmt.Length > 0)
            {
                // This loop walks the host ids one at a time, putting a '|' after each
                // host id.
                String[] hostIds = HostIDsLmt.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
                for (int i = 0; i < hostIds.Length; i++)
                {
                    str += hostIds[i] + "|";
                }
            }
            // A null, empty or all-separator host list leaves str empty, and it is sent as the
            // @NULL@ marker instead.
            if (str.Equals(""))
            {
                str = "@NULL@";
            }
            return (CInfo.ToString() + ";" + Type + ";" + StartTime + ";" + EndTime + ";" +
                str + ";" + OpenTimesLmt + ";" + FileSignature + ";" + Filename + ";" + Time);
        }
    }
    /// <summary> 
    /// logInfoForClientIO
    /// </summary> 
    public class LogInfoForClientIO
    {
        public CClientInfo CInfo;
        public int Type;
        public String Filename = "";
        public long Time;
        public String ProcessName;

        public LogInfoForClientIO(CClientInfo clientInfo, int type, String filename, long time, String processName)
        {
            this.CInfo = clientInfo;
            this.Type = type;
            this.Filename = filename;
            this.Time = time;
            this.ProcessName = processName;
        }

        /// <summary>
        /// Five ';'-separated fields. If ProcessName is null, string concatenation writes nothing
        /// for it, so the last field is empty.
        /// </summary>
        public String ToString()
        {
            return ("" + CInfo.ToString() + ";" + Type + ";" + Filename + ";" + Time + ";" + ProcessName);
        }
    }

    /// <summary> 
    /// logInfoForDecryptFile
    /// </summary> 
    public class LogInfoForDecryptFile
    {
        public CClientInfo CInfo;
        public int Type;
        public String Filename = "";
        public long Time;

        public LogInfoForDecryptFile(CClientInfo clientInfo, int type, String filename, long time)
        {
            this.CInfo = clientInfo;
            this.Type = type;
            this.Filename = filename;
            this.Time = time;
        }

        /// <summary>
        /// Same layout as LogInfoForClientIO without the process name; CInfo must be non-null.
        /// </summary>
        public String ToString()
        {
            return ("" + CInfo.ToString() + ";" + Type + ";" + Filename + ";" + Time);
        }
    }

    /// <summary> 
    /// offlineAgentLicFileInfo
    /// </summary> 
    public class OfflineAgentLicFileInfo
    {
        public String TaskID = "";
        public long StartTime;
        public long EndTime;
        public String HostID = "";
        public String HostName = "";
        public String OfflineUser = "";
        public String Reason = "";
        public String StartGroup = "";
        public String Reviewer = "";
        public int State;
        public String stateReason = "";

        /// <summary>
        /// Legacy ';' form with exactly nine fields: task id, start, end, host id, user, reason,
        /// start group, reviewer, state. HostName and stateReason are not in this form and keep
        /// whatever value they had. Any other count throws. Non-numeric time or state text throws
        /// from long.Parse or int.Parse after the earlier fields have already been assigned.
        /// </summary>
        public void Parse(String data)
        {
            String[] datanames = data.Split(';');
            if (datanames != null && datanames.Length == 9)
            {
                TaskID = datanames[0];
                StartTime = long.Parse(datanames[1]);
                EndTime = long.Parse(datanames[2]);
                HostID = datanames[3];
                OfflineUser = datanames[4];
                Reason = datanames[5];
                // @NULL@ marks an empty reason on the wire.
                if (Reason.Equals("@NULL@"))
                {
                    Reason = "";
                }
                StartGroup = datanames[6];
                Reviewer = datanames[7];
                State = int.Parse(datanames[8]);
            }
            else
            {
                throw new Exception("Parse OfflineAgentLicFileInfo object fail!");
            }
        }
        /// <summary>
        /// '|' form with ten fields: the nine read by Parse, plus stateReason at index 9. HostName
        /// is still not carried.
        /// </summary>
        public void Parse_1010(String data)
        {
            String[] datanames = data.Split('|');
            if (datanames != null && datanames.Length == 10)
            {
                TaskID = datanames[0];
                StartTime = long.Parse(datanames[1]);
                EndTime = long.Parse(datanames[2]);
                HostID = datanames[3];
                OfflineUser = datanames[4];
                Reason = datanames[5];
                if (Reason.Equals("@NULL@"))
                {
                    Reason = "";
                }
                StartGroup = datanames[6];
                Reviewer = datanames[7];
                State = int.Parse(datanames[8]);
                stateReason = datanames[9];
                if (stateReason == "@NULL@")
                    stateReason = "";
            }
            else
            {
                throw new Exception("Parse OfflineAgentLicFileInfo object fail!");
            }
        }
        /// <summary>
        /// '|' form with eleven fields. HostName is inserted at index 4, so every later field sits
        /// one slot further than in Parse_1010; for example, the state is at index 9 instead of 8.
        /// </summary>
        public void Parse_1011(String data)
        {
            String[] datanames = data.Split('|');
            if (datanames != null && datanames.Length == 11)
            {
                TaskID = datanames[0];
                StartTime = long.Parse(datanames[1]);
                EndTime = long.Parse(datanames[2]);
                HostID = datanames[3];
                HostName = datanames[4];
                OfflineUser = datanames[5];
                Reason = datanames[6];
                if (Reason.Equals("@NULL@"))
                {
                    Reason = "";
                }
                StartGroup = datanames[7];
                Reviewer = datanames[8];
                State = int.Parse(datanames[9]);
                stateReason = datanames[10];
                if (stateReason == "@NULL@")
                    stateReason = "";
            }
            else
            {
                throw new Exception("Parse OfflineAgentLicFileInfo object fail!");
            }
        }

    }

    /// <summary>
    /// License record filled only by Parse, from one string shaped as header|policy lines&lt;rule
    /// lines.
    /// </summary>
    public class OfflineAgentLicense
    {
        public String licenseID = "";
        public long StartTime;
        public long EndTime;
        /// <summary>
        /// Null until Parse runs; each Parse call replaces it with a new UserSetting.
        /// </summary>
        public UserSetting Setting = null;
        /// <summary>
        /// Null when the policy block has no lines, or when it holds the two-line form whose second
        /// line is "null".
        /// </summary>
        public SecurityPolicy[] Policys;
        public String[] AppPacks;

        public void Parse(String data)
        {

            // Only the first '|' separates header from body, so the header cannot contain '|' but
            // the body can.
            int index = data.IndexOf('|');

            // index > 0 needs a '|' that is not the first character. An empty header or a string
            // with no '|' throws the parse-fail Exception.
            if (index > 0)
            {
                String sub_1 = data.Substring(0, index);

                int len = 0;

                // The header is licenseID;StartTime;EndTime;settings, where the settings text can
                // itself contain ';'.
                String[] basedata = sub_1.Split(";".ToCharArray());

                licenseID = basedata[0];
                // len counts the characters consumed so far, separators included. For the header
                // "L7;100;250;s1;s2" it is 3 after the id, then 3 + 3 + 3 + 2 = 11, so
                // Substring(11) hands "s1;s2" to UserSetting.Parse.
                len = licenseID.Length + 1;

                // A header with fewer than three fields fails on the array index, not with the
                // parse-fail Exception. A header of exactly three fields without a trailing ';'
                // makes Substring(len) start past the end and throw ArgumentOutOfRangeException.
                StartTime = Convert.ToInt64(basedata[1]);
                EndTime = Convert.ToInt64(basedata[2]);
                len += basedata[1].Length + basedata[2].Length + 2;

                Setting = new UserSetting();
                Setting.Parse(sub_1.Substring(len));

                String data_policyAndRules = data.Substring(index + 1);
                // '<' separates the policy block from the optional rule block. More than one '<'
                // gives three or more pieces and ends in the parse-fail Exception below.
                String[] policyAndRulesData = data_policyAndRules.Split('<');
                if (policyAndRulesData != null)
                {
                    if (policyAndRulesData.Length == 1 || policyAndRulesData.Length == 2)
                    {
                        // Lines are split on CRLF first. If that leaves a single piece, it is
                        // split again on LF, so LF-only text also yields one entry per line. Blank
                        // lines are dropped either way.
                        String[] policyDatas = policyAndRulesData[0].Split(new String[] { "\r\n" },
                            StringSplitOptions.RemoveEmptyEntries);
                        if (policyDatas != null && policyDatas.Length == 1)
                        {
                            policyDatas = policyDatas[0].Split(new String[] { "\n" },
                            StringSplitOptions.RemoveEmptyEntries);
                        }
                        if (policyDatas != null && policyDatas.Length > 0)
                        {
                            // Exactly two lines with "null" as the second means no policies. The
                            // first line is then not parsed at all.
                            if (policyDatas.Length == 2 && policyDatas[1].Equals("null"))
                            {
                                Policys = null;
                            }
                            else
                            {
                                // Every remaining line, the first one included, becomes one
                                // SecurityPolicy in input order. SecurityPolicy.Parse decides
                                // whether each line is acceptable.
                                Policys = new SecurityPolicy[policyDatas.Length];
                                for (int i = 0; i < policyDatas.Length; i++)
                                {
                                    SecurityPolicy policy = new SecurityPolicy();
                                    policy.Parse(policyDatas[i]);
                                    Policys[i] = policy;
                                }
                            }
                        }
                        else
                        {
                            Policys = null;
                        }
                        // With no '<' there is no rule block, and AppPacks keeps its previous
                        // value, which is null on a new object.
                        if (policyAndRulesData.Length == 2)
                        {
                            // Uses the same CRLF-then-LF splitting and the same two-line "null"
                            // rule as the policy block, but keeps rule lines as raw strings.
                            String[] applicationRules = policyAndRulesData[1].Split(new String[] { "\r\n" },
                                StringSplitOptions.RemoveEmptyEntries);

                            if (applicationRules != null && applicationRules.Length == 1)
                            {
                                applicationRules = applicationRules[0].Split(new String[] { "\n" },
                                StringSplitOptions.RemoveEmptyEntries);
                            }

                            if (applicationRules != null && applicationRules.Length > 0)
                            {
                                if (applicationRules.Length == 2 && applicationRules[1].Equals("null"))
                                {
                                    AppPacks = null;
                                }
                                else
                                {
                                    AppPacks = new String[applicationRules.Length];
                                    for (int i = 0; i < applicationRules.Length; i++)
                                    {
                                        AppPacks[i] = applicationRules[i];
                                    }
                                }
                            }
                            else
                            {
                                AppPacks = null;
                            }
                        }
                        // Success path. Falling through to the throw below means the body
                        // contained more than one '<'.
                        return;
                    }
                }
                throw new Exception("Parse OfflineAgentLicense object fail!");
            }
            else
            {
                throw new Exception("Parse OfflineAgentLicense object fail!");
            }
        }
    }

    /// <summary> 
    /// OfflineAgentForm
    /// </summary> 
    public class OfflineAgentForm
    {
        public long StartTime;
        public long EndTime;
        public String Reason = "";

        public String ToString()
        {
            String str_reason = Reason;
            if (str_reason.Equals(""))
            {
                str_reason = "@NULL@";
            }
            return (StartTime + ";" + EndTime + ";" + str_reason);
        }
    }

    /// <summary> 
    /// decryptFilesForm
    /// </summary> 
    public class DecryptFilesForm
    {
        public long DemandDate;
        public String Reason = "";
        public String ToString()
        {
            String tmp_reason = Reason;
            if (tmp_reason.Equals(""))
            {
                tmp_reason = "@NULL@";
            }
            return ("" + DemandDate + ";" + tmp_reason);
        }

    }

    /// <summary> 
    /// freeViewerForm
    /// </summary> 
    public class FreeViewerForm
    {
        public long StartTime;
        public long EndTime;
        /// <summary>
        /// Raw host ids; ToString trims each one and skips any that are blank.
        /// </summary>
        public String[] HostIDsLmt;
        public int OpenTimesLmt;
        public String Reason = "";
        public String password = "";
        public String macAddress = "";
        public String ToString()
        {
            String HostIDsLmts = "";
            if (HostIDsLmt != null && HostIDsLmt.Length > 0)
            {
                for (int i = 0; i < HostIDsLmt.Length; i++)
                {
                    if (!HostIDsLmt[i].Trim().Equals(""))
                    {
                        HostIDsLmts += (HostIDsLmt[i].Trim() + "|");
                    }
                }
            }
            else
            {
                HostIDsLmts = "@NULL@";
            }
            String reason = Reason;
            if (reason.Equals(""))
            {
                reason = "@NULL@";
            }

            return (StartTime + ";" + EndTime + ";" + HostIDsLmts + ";" + OpenTimesLmt + ";" + reason + ";" + password + ";" + macAddress);
        }

    }

    /// <summary> 
    /// DecryptFileItemInfo
    /// </summary> 
    public class DecryptFileItemInfo
    {
        /// <summary>
        /// Named values for State. The parsers store the integer as read and never check it against
        /// these.
        /// </summary>
        public const int State_Init = 0;
        public const int State_Upload = 1;
        public const int State_Auth = 2;
        public const int State_Decrypted = 3;

        public String ItemID = "";
        public String TaskID = "";
        public long RequestTime;
        public long DemandDate;
        public String HostID = "";
        public String Reason = "";
        public String StartGroup = "";
        public String Reviewer = "";
        public String FileSignature = "";
        public String Filename = "";
        public int State;
        public String stateReason = "";


        /// <summary>
        /// ';' form with exactly eleven fields. It has no stateReason slot, so that field keeps its
        /// old value.
        /// </summary>
        public void Parse(String data)
        {
            String[] datanames = data.Split(';');
            if (datanames != null && datanames.Length == 11)
            {
                ItemID = datanames[0];
                TaskID = datanames[1];
                RequestTime = long.Parse(datanames[2]);
                DemandDate = long.Parse(datanames[3]);
                HostID = datanames[4];
                Reason = datanames[5];
                if (Reason.Equals("@NULL@"))
                {
                    Reason = "";
                }
                StartGroup = datanames[6];
                Reviewer = datanames[7];
                State = int.Parse(datanames[8]);
                FileSignature = datanames[9];
                Filename = datanames[10];
            }
            else
            {
                throw new Exception("Parse DecryptFileItemInfo object fail!");
            }
        }
        /// <summary>
        /// '|' form with twelve fields. stateReason is inserted at index 9, which pushes
        /// FileSignature and Filename to 10 and 11.
        /// </summary>
        public void Parse_1010(String data)
        {
            String[] datanames = data.Split('|');
            if (datanames != null && datanames.Length == 12)
            {
                ItemID = datanames[0];
                TaskID = datanames[1];
                RequestTime = long.Parse(datanames[2]);

                DemandDate = long.Parse(datanames[3]);
                HostID = datanames[4];
                Reason = datanames[5];
                if (Reason.Equals("@NULL@"))
                {
                    Reason = "";
                }
                StartGroup = datanames[6];
                Reviewer = datanames[7];
                State = int.Parse(datanames[8]);
                stateReason = datanames[9];
                if (stateReason.Equals("@NULL@"))
                    stateReason = "";
                FileSignature = datanames[10];
                Filename = datanames[11];
            }
            else
            {
                throw new Exception("Parse DecryptFileItemInfo object fail!");
            }
        }
        /// <summary>
        /// Same eleven-field layout as Parse, separated by '|' instead of ';'.
        /// </summary>
        public void Parse_1008(String data)
        {
            String[] datanames = data.Split('|');
            if (datanames != null && datanames.Length == 11)
            {
                ItemID = datanames[0];
                TaskID = datanames[1];
                RequestTime = long.Parse(datanames[2]);
                DemandDate = long.Parse(datanames[3]);
                HostID = datanames[4];
                Reason = datanames[5];
                if (Reason.Equals("@NULL@"))
                {
                    Reason = "";
                }
                StartGroup = datanames[6];
                Reviewer = datanames[7];
                State = int.Parse(datanames[8]);
                FileSignature = datanames[9];
                Filename = datanames[10];
            }
            else
            {
                throw new Exception("Parse DecryptFileItemInfo object fail!");
            }
        }
    }

    /// <summary> 
    /// FreeViewerFileItemInfo
    /// </summary> 
    public class FreeViewerFileItemInfo
    {
        public String ItemID = "";
        public String TaskID = "";
        public long RequestTime;
        public long StartTime;
        public long EndTime;
        public String[] HostIDsLmt;
        public int OpenTimesLmt;
        public String HostID = "";
        public String Reason = "";
        public String StartGroup = "";
        public String Reviewer = "";
        public String FileSignature = "";
        public String Filename = "";
        public String Password = "";
        public String MacAddress = "";
        public int State;
        public String stateReason = "";
        /// <summary>
        /// The watermark and acl members are set only by Parse_1015, and only when its input is
        /// long enough; otherwise they keep their earlier values.
        /// </summary>
        public String wmTemplate = "";
        public int acl;
        public WatermarkInfo wmInfo;

        /// <summary>
        /// ';' form with at least fourteen fields. The host list in field 5 uses '|' as its inner
        /// separator, the reverse of the '|'-separated variants below, which use ';' inside it.
        /// Fields 14 and 15 are password and MAC address when present. Any further fields are
        /// ignored.
        /// </summary>
        public void Parse(String data)
        {
            String[] datanames = data.Split(';');
            if (datanames != null && datanames.Length >= 14)
            {
                ItemID = datanames[0];
                TaskID = datanames[1];
                RequestTime = long.Parse(datanames[2]);
                StartTime = long.Parse(datanames[3]);
                EndTime = long.Parse(datanames[4]);
                String hostIdsLmt = datanames[5];
                if (hostIdsLmt.Equals("@NULL@"))
                {
                    HostIDsLmt = null;
                }
                else
                {
                    // For example, "h1|h2|" gives ["h1","h2"].
                    HostIDsLmt = hostIdsLmt.Split(new String[] { "|" },
                        StringSplitOptions.RemoveEmptyEntries);
                }
                OpenTimesLmt = int.Parse(datanames[6]);
                HostID = datanames[7];
                Reason = datanames[8];
                if (Reason.Equals("@NULL@"))
                {
                    Reason = "";
                }
                StartGroup = datanames[9];
                Reviewer = datanames[10];
                State = int.Parse(datanames[11]);
                FileSignature = datanames[12];
                Filename = datanames[13];
                if (datanames.Length > 14)
                {
                    Password = datanames[14];
                }
                if (datanames.Length > 15)
                {
                    MacAddress = datanames[15];
                }
            }
            else
            {
                throw new Exception("Parse FreeViewerFileItemInfo object fail!");
            }
        }
        /// <summary>
        /// Same field positions as Parse, but with '|' between fields and ';' inside the host list.
        /// </summary>
        public void Parse_1008(String data)
        {
            String[] datanames = data.Split('|');
            if (datanames != null && datanames.Length >= 14)
            {
                ItemID = datanames[0];
                TaskID = datanames[1];
                RequestTime = long.Parse(datanames[2]);
                StartTime = long.Parse(datanames[3]);
                EndTime = long.Parse(datanames[4]);
                String hostIdsLmt = datanames[5];
                if (hostIdsLmt.Equals("@NULL@"))
                {
                    HostIDsLmt = null;
                }
                else
                {
                    HostIDsLmt = hostIdsLmt.Split(new String[] { ";" },
                        StringSplitOptions.RemoveEmptyEntries);
                }

                OpenTimesLmt = int.Parse(datanames[6]);
                HostID = datanames[7];
                Reason = datanames[8];
                if (Reason.Equals("@NULL@"))
                {
                    Reason = "";
                }
                StartGroup = datanames[9];
                Reviewer = datanames[10];
                State = int.Parse(datanames[11]);
                FileSignature = datanames[12];
                Filename = datanames[13];

                if (datanames.Length > 14)
                {
                    Password = datanames[14];
                }
                if (datanames.Length > 15)
                {
                    MacAddress = datanames[15];
                }
            }
            else
            {
                throw new Exception("Parse FreeViewerFileItemInfo object fail!");
            }
        }
        /// <summary>
        /// At least fifteen fields. stateReason sits at index 12, so signature, filename, password
        /// and MAC each move one slot later than in Parse_1008.
        /// </summary>
        public void Parse_1010(String data)
        {
            String[] datanames = data.Split('|');
            if (datanames != null && datanames.Length >= 15)
            {
                ItemID = datanames[0];
                TaskID = datanames[1];
                RequestTime = long.Parse(datanames[2]);
                StartTime = long.Parse(datanames[3]);
                EndTime = long.Parse(datanames[4]);
                String hostIdsLmt = datanames[5];
                if (hostIdsLmt.Equals("@NULL@"))
                {
                    HostIDsLmt = null;
                }
                else
                {
                    HostIDsLmt = hostIdsLmt.Split(new String[] { ";" },
                        StringSplitOptions.RemoveEmptyEntries);
                }

                OpenTimesLmt = int.Parse(datanames[6]);
                HostID = datanames[7];
                Reason = datanames[8];
                if (Reason.Equals("@NULL@"))
                {
                    Reason = "";
                }
                StartGroup = datanames[9];
                Reviewer = datanames[10];
                State = int.Parse(datanames[11]);
                stateReason = datanames[12];
                if (stateReason.Equals("@NULL@"))
                    stateReason = "";
                FileSignature = datanames[13];
                Filename = datanames[14];

                if (datanames.Length > 15)
                {
                    Password = datanames[15];
                }
                if (datanames.Length > 16)
                {
                    MacAddress = datanames[16];
                }

            }
            else
            {
                throw new Exception("Parse FreeViewerFileItemInfo object fail!");
            }
        }

        /// <summary>
        /// Same layout as Parse_1010, plus optional fields chosen by count: index 17 is acl, 18 is
        /// the watermark template and 19 is the watermark data. Each one is read only when the
        /// array reaches that index, so shorter input leaves the matching members untouched.
        /// </summary>
        public void Parse_1015(String data)
        {
            String[] datanames = data.Split('|');
            if (datanames != null && datanames.Length >= 15)
            {
                ItemID = datanames[0];
                TaskID = datanames[1];
                // Convert.ToInt64 and Convert.ToInt32 throw FormatException or OverflowException
                // on bad text, as the Parse calls in the other variants do.
                RequestTime = Convert.ToInt64(datanames[2]);
                StartTime = Convert.ToInt64(datanames[3]);
                EndTime = Convert.ToInt64(datanames[4]);
                String hostIdsLmt = datanames[5];
                if (hostIdsLmt.Equals("@NULL@"))
                {
                    HostIDsLmt = null;
                }
                else
                {
                    HostIDsLmt = hostIdsLmt.Split(new String[] { ";" },
                        StringSplitOptions.RemoveEmptyEntries);
                }

                OpenTimesLmt = Convert.ToInt32(datanames[6]);
                HostID = datanames[7];
                Reason = datanames[8];
                if (Reason.Equals("@NULL@"))
                {
                    Reason = "";
                }
                StartGroup = datanames[9];
                Reviewer = datanames[10];
                State = Convert.ToInt32(datanames[11]);
                stateReason = datanames[12];
                if (stateReason.Equals("@NULL@"))
                    stateReason = "";
                FileSignature = datanames[13];
                Filename = datanames[14];

                if (datanames.Length > 15)
                {
                    Password = datanames[15];
                }
                if (datanames.Length > 16)
                {
                    MacAddress = datanames[16];
                }
                if (datanames.Length > 17)
                {
                    acl = Convert.ToInt32(datanames[17]);
                }

                if (datanames.Length > 18)
                {
                    this.wmTemplate = datanames[18];
                    // @NULL@ stands for an empty template, the same convention used for Reason.
                    if (this.wmTemplate == "@NULL@")
                        this.wmTemplate = "";
                }

                if (datanames.Length > 19)
                {
                    string winf = datanames[19];
                    // @NULL@ clears wmInfo. Any other text goes to WatermarkInfo.Parse, and its
                    // result replaces the field.
                    if (winf == "@NULL@")
                    {
                        this.wmInfo = null;
                    }
                    else
                    {
                        //get the watermark data
                        this.wmInfo = WatermarkInfo.Parse(winf);
                    }
                }

            }
            else
            {
                throw new Exception("Parse FreeViewerFileItemInfo object fail!");
            }
        }
    }

    public class DSGroup
    {
        public String ID = "";
        public String Name = "";

        /// <summary>
        /// Exactly two ';' fields, id then name. ToString writes them back in the same form, so a
        /// name containing ';' cannot be read back by this Parse.
        /// </summary>
        public void Parse(String data)
        {
            String[] datanames = data.Split(';');
            if (datanames != null && datanames.Length == 2)
            {
                ID = datanames[0];
                Name = datanames[1];
            }
            else
            {
                throw new Exception("Parse DSGroup object fail!");
            }
        }

        public String ToString()
        {
            return (ID + ";" + Name);
        }
    }

    /// <summary>
    /// Marks the type for .NET runtime serialization; no other record in this file carries it.
    /// </summary>
    [SerializableAttribute]
    public class DSEvent
    {
        /// <summary>
        /// Stays -1 until Parse succeeds.
        /// </summary>
        public int Type = -1;
        public String Message = "";
        public void Parse(String data)
        {
            String[] datanames = data.Split(';');
            if (datanames != null && datanames.Length == 2)
            {
                Type = int.Parse(datanames[0]);
                Message = datanames[1];
                if (Message.Equals("@NULL@"))
                {
                    Message = "";
                }
            }
            else
            {
                throw new Exception("Parse DSEvent object fail!");
            }
        }
    }

    public class OfflineUserInfo
    {
        //WindowLoginName + ";" + WindowHostName + ";" + ClientMac
        public String WindowLoginName = "";
        public String WindowHostName = "";
        public String ClientMac = "";

        public String ToString()
        {
            return (WindowLoginName + ";" + WindowHostName + ";" + ClientMac);
        }
    }

    public class DateLmt
    {
        public int Qty;
        public int Unit;

        /// <summary>
        /// Trims the whole string first, so surrounding whitespace or a trailing newline is
        /// accepted. It then expects exactly two integers, quantity;unit, and any other count
        /// throws.
        /// </summary>
        public void Parse(String data)
        {
            String[] datanames = data.Trim().Split(';');
            if (datanames != null && datanames.Length == 2)
            {
                Qty = int.Parse(datanames[0]);
                Unit = int.Parse(datanames[1]);
            }
            else
            {
                throw new Exception("Parse DateLmt object fail!");
            }
        }
    }

    /// <summary>
    /// Console-backed owner. Debug and log output goes to standard output, and each switch it is
    /// asked about returns true.
    /// </summary>
    public class ClientStubDebugOwner : IClientStub_Owner
    {
        public void debug(String msg)
        {
            Console.WriteLine(msg);
        }
        public void log(Exception ex)
        {
            // Writes the message and then the stack trace as two separate lines.
            Console.WriteLine(ex.Message);
            Console.WriteLine(ex.StackTrace);
        }
        public void log(String msg)
        {
            Console.WriteLine(msg);
        }
        public bool isDebug()
        {
            return true;
        }
        public bool isTrace()
        {
            return true;
        }
        public bool supportSSL()
        {
            return true;
        }
        /// <summary>
        /// Returns ClientStub.ClientStubProtocolVersion, so this owner follows whatever version the
        /// stub itself declares.
        /// </summary>
        public int useClientStubProtocolVer()
        {
            return ClientStub.ClientStubProtocolVersion;
        }
    }

}
