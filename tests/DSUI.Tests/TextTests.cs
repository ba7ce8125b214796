using System.IO;
using System.Linq;
using Xunit;

namespace DSUI.Tests
{
    /// <summary>
    /// Texts of DSUI's windows that say what their call sites do, as the fixtures' DSUI
    /// (language zh-TW) shows them.
    /// </summary>
    [Collection("DSUI work jobs")]
    public class DSUIReviewTextTests
    {
        private readonly DSUIHost host;
        private readonly LoginServer server;

        public DSUIReviewTextTests(WorkFixture dsui)
        {
            host = dsui.LoggedIn();
            server = dsui.Server;
        }

        // The review list names a waiting decryption request "解密申請" (decryption request) and a
        // free-viewer request "交換申請" (exchange request); its buttons read "核准" (Approve) and
        // "拒絕" (Reject).
        [Fact]
        public void ReviewListNamesEachRequestByItsType()
        {
            using (server.AddGroup("G22|Reviewers|user1|user1"))
            {
                string info = host.ClientInfo();
                const string form = "\"mReason\":\"types\",\"mStartGroup\":{\"mGroupID\":\"G22\",\"mGroupName\":\"Reviewers\"},"
                    + "\"mRequestFileInfos\":[{\"mFilename\":\"C:\\\\job22.txt\",\"mFileMD5\":\"00\",\"mLength\":1}]}";
                Assert.Equal("0\n0", server.Post("RequestDecryption", "client_info", info, "decryption_form_json", "{\"mDemandDate\":0," + form));
                Assert.Equal("0\n0", server.Post("RequestFreeViewerFiles", "client_info", info, "freeviewer_form_json",
                    "{\"mStartTime\":0,\"mEndTime\":0,\"mOpenTimesLmt\":0,\"mAcl\":0," + form));
                string[][] requests = server.State("requests.txt").Split('\n').Where(l => l.Contains("|G22|")).Select(l => l.Split('|')).ToArray();
                try
                {
                    host.Click("jobListMI");
                    Assert.True(host.WaitFor("QueryJobListForm", 30000));
                    DSUILoginTests.waitFor(() => host.Items("QueryJobListForm", "fileListView.Objects", "m_TaskID").Intersect(requests.Select(r => r[0])).Count() == 2,
                        30000, "the requests listed");
                    string[] rows = host.Items("QueryJobListForm", "fileListView.Objects", "m_TaskID", "getJobType()");
                    Assert.Contains(requests.Single(r => r[1] == "decrypt")[0] + "|解密申請", rows);
                    Assert.Contains(requests.Single(r => r[1] == "freeviewer")[0] + "|交換申請", rows);
                    Assert.Equal("核准|拒絕", host.Get("QueryJobListForm", "decryptJB.Text") + "|" + host.Get("QueryJobListForm", "cleanJB.Text"));
                    host.Do("QueryJobListForm", "Close");
                }
                finally
                {
                    // The requester's side is done with them, so no other job's list shows them.
                    foreach (string[] r in requests)
                        server.Post(r[1] == "decrypt" ? "FireDecryptFileAck" : "FireFreeViewerFileAck", "client_info", info, "fileitem_id", r[4], "ack_type", "5");
                }
            }
        }
    }

    [Collection("DSUI exchange mode")]
    public class DSUIExchangeTextTests
    {
        private readonly ExchangeFixture dsui;

        public DSUIExchangeTextTests(ExchangeFixture dsui)
        {
            this.dsui = dsui;
        }

        // Build Client ID on a machine without a free-viewer machine ID makes no key file and says
        // "未能產生用戶端代碼檔 <file>。" (the client ID file <file> was not built).
        [Fact]
        public void BuildClientIDSaysTheKeyFileWasNotBuilt()
        {
            DSUIHost host = dsui.Host;
            bool login = host.LoggedIn() == null;
            if (login)
            {
                host.Click("loginMI");
                DSUILoginTests.waitFor(() => host.LoggedIn() != null, 120000, "exchange login");
            }
            try
            {
                const string mid = "HKEY_LOCAL_MACHINE\\SOFTWARE\\BelroVio";
                string set = host.Static("Microsoft.Win32.Registry", "GetValue", mid, "FreeViewerMID", null);
                if (!string.IsNullOrEmpty(set))
                {
                    // An ID another test set is emptied; Mono writes the key's file a few seconds later.
                    host.Static("Microsoft.Win32.Registry", "SetValue", mid, "FreeViewerMID", "");
                    DSUILoginTests.waitFor(() => Directory.GetFiles(Path.Combine(dsui.Install.Dir, "registry"), "values.xml", SearchOption.AllDirectories)
                        .All(f => !File.ReadAllText(f).Contains(set)), 30000, "the machine ID emptied");
                }
                string key = Path.Combine(dsui.Install.Tmp, "none.key");
                host.ClickNoWait("buildClientIDMI");
                Assert.True(host.WaitFor("DialogForm", 30000));
                host.Set("DialogForm", "owner.fileNameComboBox.Text", key);
                Assert.True(host.Accept("DialogForm"));
                Assert.Contains("未能產生用戶端代碼檔 " + key + "。", host.Answer("InfoMsgForm", null, true));
                Assert.False(File.Exists(key));
            }
            finally
            {
                if (login)
                    host.Call("GUICtrl", "menuLogout", false);
            }
        }
    }
}
