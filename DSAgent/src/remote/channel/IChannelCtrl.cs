/*
 * Contract for starting a remote channel from a base port given as text.
 */
using System;

namespace DSAgent.com.lanmeno.dsclient.remote.channel
{
    public interface IChannelCtrl
    {
        void start(String basePortStr);
    }
}
