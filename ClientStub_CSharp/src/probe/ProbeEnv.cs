/*
 * Holds static, writable defaults for reaching the probe service, shared by every caller in the
 * process.
 */
using System;

namespace ClientStub_CSharp.com.lanmeno.clientstub.probe
{
    public class ProbeEnv
    {
        public static string ip = "192.168.5.154";
        public static int port = 80;
        public static string webRoot = "Probe";
        public static string webPath = "/servlet/ProbeServiceServlet";

        public static String getWebPath()
        {
            // With the defaults this returns "/Probe/servlet/ProbeServiceServlet".
            return "/" + webRoot + webPath;
        }
    }
}
