using System;
using System.IO;
using System.Linq;
using System.Threading;
using Xunit;

namespace DSUI.Tests
{
    /// <summary>
    /// The offline-agent requests, the review job list, the working directory and the
    /// operation logs, each from its item of DSUI's tray menu (or the path the program takes)
    /// on the logged-in DSUI of WorkFixture.
    /// </summary>
    [Collection("DSUI work jobs")]
    public class DSUIOfflineReviewAndLogTests
    {
        private readonly WorkFixture dsui;
        private readonly DSUIHost host;
        private readonly LoginServer server;

        public DSUIOfflineReviewAndLogTests(WorkFixture dsui)
        {
            this.dsui = dsui;
            host = dsui.LoggedIn();
            server = dsui.Server;
        }

        private static void waitFor(Func<bool> condition, int ms, string what)
        {
            DSUILoginTests.waitFor(condition, ms, what);
        }

        private string res(string key, params object[] args)
        {
            return string.Format(host.Res(key), args);
        }

        // The offline-agent requests reach the server, which grants no offline licence:
        // the request is refused with the code's message; the mail request (no mail program
        // here) falls back to the mail text window; the request list is empty; getting the
        // licence is denied, returning one fails; no licence file is left.
        [Fact]
        public void OfflineAgentRequestsReachTheServerWhichGrantsNone()
        {
            host.Click("offlineRequestMI");
            Assert.True(host.WaitFor("RequestOfflineAgentForm", 30000));
            waitFor(() => host.Get("RequestOfflineAgentForm", "groupCB.Items.Count") == "1", 30000, "the groups");
            host.Set("RequestOfflineAgentForm", "becauseTA.Text", "working at home");
            host.Do("RequestOfflineAgentForm", "okJB.PerformClick");
            Assert.Contains(host.Res("InfoMsg_RequestOfflineAgentForm_Msg4"), host.Answer("ConformMsgForm", null, true));
            Assert.Contains(res("ErrorMsg_Exception_Msg5", 1), host.Answer("InfoMsgForm", null, true));
            Assert.Equal(1, server.Count("RequestOfflineAgent"));
            Assert.True(host.WaitFor("RequestOfflineAgentForm", 10000));
            host.Do("RequestOfflineAgentForm", "Close");

            // The tray's mail request (menuEmailOffline, what its item runs).
            host.Do("GUICtrl", "menuEmailOffline");
            host.Answer("ConformTextForm", new[] { "no network on the train" }, true);
            Assert.True(host.WaitFor("EmailContentForm", 30000));
            Assert.Contains("no network on the train", host.Get("EmailContentForm", "contextTA.Text"));
            host.Do("EmailContentForm", "okJB.PerformClick");

            host.Click("offlineDownloadMI");
            Assert.True(host.WaitFor("QueryOfflineDownloadForm", 30000));
            waitFor(() => server.Count("ListReqOfflineAgentLicFiles2") > 0, 30000, "the request list");
            Assert.Equal("0", host.Get("QueryOfflineDownloadForm", "fileListView.Items.Count"));
            host.Do("QueryOfflineDownloadForm", "Close");

            // Get and return are the items' own calls: with a request allowed, the menu disables them.
            host.Do("GUICtrl", "menuGetOfflineAgent");
            Assert.Contains(host.Res("InfoMsg_OfflineAgentCtrl_Msg4"), host.Answer("InfoMsgForm", null, true));
            Assert.True(server.Count("GetOfflineAgentState") > 0);
            host.Do("GUICtrl", "menuReturnOfflineAgent");
            Assert.Contains(host.Res("InfoMsg_OfflineAgentCtrl_Msg12"), host.Answer("ConformMsgForm", null, true));
            Assert.Contains(host.Res("InfoMsg_NetCtrl_Msg10"), host.Answer("InfoMsgForm", null, true));
            Assert.Equal(1, server.Count("ReturnOfflineAgentLicense"));
            Assert.Equal("False", host.Static("DSUI.com.lanmeno.dsclient.ui.mode.OfflineAgentCtrl, DSUI", "isInOfflineTime"));
        }

        // The review job list shows the decryption requests waiting for the user (a
        // reviewer of their group) from the server's checklist; approving one and rejecting the
        // other send ReviewMultiForms with their task ids and actions.
        [Fact]
        public void JobListShowsWaitingRequestsAndReviewsThem()
        {
            // A group of its own for this test, so that its requests are the only ones of their group.
            using (server.AddGroup("G8|Reviewers|user1|user1"))
            {
                string info = host.ClientInfo();
                string[] tasks = new[] { "job8-a.txt", "job8-b.txt" }.Select(name =>
                {
                    string json = "{\"mDemandDate\":0,\"mReason\":\"for review\",\"mStartGroup\":{\"mGroupID\":\"G8\",\"mGroupName\":\"Reviewers\"},"
                        + "\"mRequestFileInfos\":[{\"mFilename\":\"C:\\\\" + name + "\",\"mFileMD5\":\"00\",\"mLength\":1}]}";
                    Assert.Equal("0\n0", server.Post("RequestDecryption", "client_info", info, "decryption_form_json", json));
                    return server.State("requests.txt").Split('\n').Single(l => l.EndsWith("|" + "C:\\" + name)).Split('|')[0];
                }).ToArray();

                try
                {
                    host.Click("jobListMI");
                    Assert.True(host.WaitFor("QueryJobListForm", 30000));
                    waitFor(() => tasks.All(t => host.Items("QueryJobListForm", "fileListView.Objects", "m_TaskID").Contains(t)), 30000, "the requests listed");
                    int reviews = server.Count("ReviewMultiForms");
                    foreach (var review in new[] { new { task = tasks[0], button = "decryptJB", ask = "InfoMsg_QueryJobListForm_Msg3", state = "2" },
                        new { task = tasks[1], button = "cleanJB", ask = "InfoMsg_QueryJobListForm_Msg4", state = "3" } })
                    {
                        host.SelectRows("QueryJobListForm", "fileListView", "m_TaskID", review.task);
                        host.Do("QueryJobListForm", review.button + ".PerformClick");
                        Assert.Contains(host.Res(review.ask), host.Answer("ConformMsgForm", null, true));
                        Assert.Contains(host.Res("InfoMsg_ReviewCtrl_Msg3"), host.Answer("InfoMsgForm", null, true));
                        Assert.Contains(review.task + "|decrypt|user1|G8|", server.State("requests.txt").Split('\n').Single(l => l.StartsWith(review.task + "|")));
                        Assert.Equal(review.state + "|user1", string.Join("|", server.State("requests.txt").Split('\n').Single(l => l.StartsWith(review.task + "|")).Split('|').Skip(5).Take(2)));
                    }
                    Assert.Equal(reviews + 2, server.Count("ReviewMultiForms"));
                    waitFor(() => !host.Items("QueryJobListForm", "fileListView.Objects", "m_TaskID").Intersect(tasks).Any(), 30000, "the reviewed requests leave the list");
                    host.Do("QueryJobListForm", "Close");
                }
                finally
                {
                    // The requester's side is done with them (as its query window acks a file), so no
                    // other job's query lists them.
                    foreach (string t in tasks)
                        server.Post("FireDecryptFileAck", "client_info", info, "fileitem_id",
                            server.State("requests.txt").Split('\n').Single(l => l.StartsWith(t + "|")).Split('|')[4], "ack_type", "5");
                }
            }
        }

        /// <summary>
        /// The UI mode the server hands user1, taken by the session at its next setting check (the
        /// agent's keep-alive): OnlineMC.syncServerSettingAfterLogin makes the mode's UI mode the
        /// server's, tells the agent, and applies that UI mode's menu (its working-directory item).
        /// </summary>
        private void serverUIMode(int serverMode, string uiMode, bool workDirShown)
        {
            string change = host.SettingChange();
            server.SetUIMode("user1", serverMode);
            waitFor(() => host.SettingChange() != change && host.Get("GUICtrl", "modeCtrl.uiMode").EndsWith(uiMode)
                && host.Shown("workDirMI") == workDirShown, 60000, "setting change to " + uiMode);
            Thread.Sleep(2000); // the rest of that setting change
        }

        // In the UI mode that has it (Advance, 3, handed by the server), the working
        // directory window writes the chosen folders to IncludeList.ini; the folders that exist go
        // to AvailableList.ini, a missing one doesn't; the agent is told and loads the list (seen
        // with its folder monitor's flag set, as its troubleshooting command sets it).
        [Fact]
        public void WorkingDirectoryWritesTheListsAndTellsTheAgent()
        {
            string dir = dsui.Folder("workdir");
            string missing = Path.Combine(dsui.Folder("workdir-none"), "gone");
            serverUIMode(3, "UIMode_Advance", true);
            try
            {
                host.AgentCommand("monitor Enable true");
                host.Click("workDirMI");
                Assert.True(host.WaitFor("IncludeListForm", 30000));
                host.Call("IncludeListForm", "includeListCtrl.addToIncludeList", dir);
                host.Call("IncludeListForm", "includeListCtrl.addToIncludeList", missing);
                host.Do("IncludeListForm", "okJB.PerformClick");
                Assert.True(host.WaitFor("IncludeListForm", 10000, false));
                Assert.Equal(new[] { dir, missing }, File.ReadAllLines(host.UserSettingPath("IncludeList.ini")));
                string available = host.UserSettingPath("AvailableList.ini");
                waitFor(() => File.Exists(available) && File.ReadAllLines(available).Contains(dir) && !File.ReadAllLines(available).Contains(missing), 60000, "AvailableList.ini");
                string dump = Path.Combine(dsui.Folder("workdir-dump"), "dump.txt");
                waitFor(() =>
                {
                    File.Delete(dump);
                    host.AgentCommand("dump " + dump);
                    Thread.Sleep(500);
                    return File.Exists(dump) && File.ReadAllText(dump).Contains("Local      " + dir);
                }, 30000, "the agent's folder list");
            }
            finally
            {
                host.AgentCommand("monitor Enable false");
                serverUIMode(1, "UIMode_Full", false);
            }
        }

        // The operation logs queued by the work jobs (as their controllers queue them) are
        // sent with the six log methods when the sync is triggered, and the queue files are gone.
        [Fact]
        public void OperationLogsAreSentAndTheQueueEmptied()
        {
            string f = Path.Combine(dsui.Folder("oplogs"), "job11-" + Guid.NewGuid().ToString("N").Substring(0, 8));
            host.Call("GUICtrl", "modeCtrl.logMgr.log_ClientEncryptFiles", false, 1, f + ".enc", f + ".enc");
            host.Call("GUICtrl", "modeCtrl.logMgr.log_ClientDecryptFiles", false, 1, f + ".dec", f + ".dec");
            host.Call("GUICtrl", "modeCtrl.logMgr.log_ClientOutOfVault", false, 1, f + ".vault", f + ".out");
            host.Call("GUICtrl", "modeCtrl.logMgr.log_InfoForFreeViewer", false, 1, 0L, 0L, 3, "H1", "00", f + ".fv", f + ".fve");
            host.Call("GUICtrl", "modeCtrl.logMgr.log_ClientSetFileRoleToken", false, 1, f + ".role", new[] { 1025 }, new[] { 1 }, new int[0], new int[0], f + ".role");
            host.Call("GUICtrl", "modeCtrl.logMgr.log_ClientCustomize", 1, 2, f + ".custom", "customized");
            host.Call("GUICtrl", "modeCtrl.logMgr.triggerSyncLogToServer");
            var sent = new[] { new[] { "encryptfiles.txt", ".enc" }, new[] { "decryptfiles.txt", ".dec" }, new[] { "outofvault.txt", ".vault" },
                new[] { "freeviewer.txt", ".fv" }, new[] { "setfileroletoken.txt", ".role" }, new[] { "customize.txt", ".custom" } };
            waitFor(() => sent.All(s => server.State("logs/" + s[0]).Contains(f + s[1])), 30000,
                "logs sent: " + string.Join(",", sent.Where(s => server.State("logs/" + s[0]).Contains(f + s[1])).Select(s => s[0])));
            waitFor(() => host.LogQueueFiles().Length == 0, 30000, "the queue emptied: " + string.Join(",", host.LogQueueFiles()));
        }
    }
}
