using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using DSClient.Tests;
using Xunit;

namespace DSClientProxy.Tests
{
    public class DSClientProxyTests
    {
        /// <summary>
        /// DSClientProxy.exe started from its Main in a copy of out/, its port from DSSetting.ini;
        /// curl sends two requests through it to a small server of the test's own.
        /// </summary>
        [Fact]
        public void RequestsThroughTheProxyAreListedWithTheirDetail_FilteredAndCleaned()
        {
            int proxyPort = Install.FreePort();
            Install install = new Install(Install.FreePort());
            install.AddSetting("[DSClientProxy]\nPort=" + proxyPort);
            int serverPort = Install.FreePort();
            HttpListener server = new HttpListener();
            server.Prefixes.Add("http://127.0.0.1:" + serverPort + "/");
            server.Start();
            new Thread(() => Serve(server)) { IsBackground = true }.Start();

            Assembly program = Assembly.LoadFrom(Path.Combine(install.Dir, "DSClientProxy.exe"));
            program.EntryPoint.Invoke(null, new object[] { new string[0] });
            Form form = null;
            for (int i = 0; i < 100 && form == null; i++)
            {
                Thread.Sleep(100);
                form = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Name == "DebugForm" && f.Visible);
            }
            Assert.NotNull(form);

            string url = "http://127.0.0.1:" + serverPort;
            Assert.Equal("hello", Curl(proxyPort, url + "/hello"));
            Assert.Equal("got a=1", Curl(proxyPort, "-d", "a=1", url + "/post"));

            ListView list = (ListView)form.Controls.Find("sessionListView", true)[0];
            TextBox detail = (TextBox)form.Controls.Find("detailTB", true)[0];
            ToolStrip tools = (ToolStrip)form.Controls.Find("toolStrip1", true)[0];
            ToolStrip detailTools = (ToolStrip)form.Controls.Find("toolStrip2", true)[0];
            Func<string[][]> rows = () => (string[][])form.Invoke(new Func<string[][]>(() =>
                list.Items.Cast<ListViewItem>().Select(r => r.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(c => c.Text).ToArray()).ToArray()));
            for (int i = 0; i < 50 && rows().Length < 2; i++)
                Thread.Sleep(100);

            string[][] shown = rows();
            Assert.Equal(2, shown.Length);
            Assert.Equal(new[] { "1", "Forward", "200", url + "/hello" }, new[] { shown[0][0], shown[0][2], shown[0][4], shown[0][5] });
            Assert.StartsWith("curl:", shown[0][1]);
            Assert.Equal(new[] { "2", "201", url + "/post" }, new[] { shown[1][0], shown[1][4], shown[1][5] });

            // the detail of the POST: request line, headers and body, then with the response too
            string text = (string)form.Invoke(new Func<string>(() =>
            {
                ((ToolStripButton)detailTools.Items["showResJB"]).PerformClick();
                list.Items[1].Selected = true;
                Application.DoEvents();
                return detail.Text;
            }));
            Assert.StartsWith("POST " + url + "/post HTTP/1.1", text);
            Assert.Contains("Content-Type: application/x-www-form-urlencoded", text);
            Assert.Contains("-- Request Body -- \r\na=1", text);
            Assert.Contains("HTTP/1.1 201 Created", text);
            Assert.Contains("got a=1", text);

            // the filter box keeps the matching rows; Clean empties the list
            form.Invoke(new Action(() => tools.Items["highlightTB"].Text = "post"));
            Assert.Equal("2", rows().Single()[0]);
            form.Invoke(new Action(() => tools.Items["highlightTB"].Text = ""));
            Assert.Equal(2, rows().Length);
            form.Invoke(new Action(() => ((ToolStripButton)tools.Items["cleanJB"]).PerformClick()));
            Assert.Empty(rows());
            server.Stop();
        }

        private static void Serve(HttpListener server)
        {
            try
            {
                while (true)
                {
                    HttpListenerContext c = server.GetContext();
                    string body = new StreamReader(c.Request.InputStream).ReadToEnd();
                    byte[] answer = Encoding.UTF8.GetBytes(c.Request.HttpMethod == "POST" ? "got " + body : "hello");
                    c.Response.StatusCode = c.Request.HttpMethod == "POST" ? 201 : 200;
                    c.Response.ContentLength64 = answer.Length;
                    c.Response.OutputStream.Write(answer, 0, answer.Length);
                    c.Response.Close();
                }
            }
            catch (Exception)
            {
                // stopped
            }
        }

        private static string Curl(int proxyPort, params string[] args)
        {
            ProcessStartInfo psi = new ProcessStartInfo("curl", "-s -x http://127.0.0.1:" + proxyPort + " " + string.Join(" ", args));
            psi.UseShellExecute = false;
            psi.RedirectStandardOutput = true;
            using (Process p = Process.Start(psi))
            {
                string output = p.StandardOutput.ReadToEnd();
                p.WaitForExit();
                return output;
            }
        }
    }
}
