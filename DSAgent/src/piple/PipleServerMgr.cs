/*
 * Declares PipleServerMgr, a public class in the agent's piple namespace whose only member is a
 * parameterless constructor with an empty body.
 */
using System.IO.Pipes;
using DSAgent.protocol;
using System.Windows.Forms;
using DSShared.com.lanmeno.dsclient.docmeta;
using System.Runtime.Serialization.Formatters.Binary;
using DSShared.com.lanmeno.dsclient.protocol.pipe.payload;
using DSShared.com.lanmeno.pipe.serialization;
using DSAgent.com.lanmeno.dsclient.monitor;
using DSShared.com.lanmeno.pipe;
using DSAgent.com.lanmeno.dsclient.debug;
using DSAgent.com.lanmeno.dsclient.agent.mode;

namespace DSAgent.com.lanmeno.dsclient.piple
{
    public class PipleServerMgr
    {
        public PipleServerMgr()
        {
        }
    }
}
