using System;

namespace DSShared.com.lanmeno.dsclient.property
{
    /// <summary>
    /// One management server of the [PolicyServer] list: IPn and PORTn, named "ServerIP" + n.
    /// </summary>
    public class ServerIP
    {
        public string name;
        public string ip;
        public int port;

        /// <summary>
        /// Same address (ignoring case) and port.
        /// </summary>
        public bool isSame(string ip, int port)
        {
            return this.ip != null && ip != null && this.ip.ToLower() == ip.ToLower() && this.port == port;
        }
    }
}
