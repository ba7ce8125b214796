using System.Runtime.Remoting;
using System.Runtime.Serialization.Formatters;
using System.Runtime.Remoting.Channels;
using System;
using DSShared.com.lanmeno.dsclient.util;

namespace DSShared.com.lanmeno.dsclient.remote.channel
{

    public class ClientIpcChannelCtrl
    {
        
        /** 리모트 클라이언트 채널*/
        private static System.Runtime.Remoting.Channels.Ipc.IpcChannel ipcChannel;

        

        /// <summary>
        /// Ipc 리모팅 채널을 생성하여 등록한다.
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public static int createRemoteChannel(System.String name)
        {
            try
            {

                if (ipcChannel == null)
                {
                    BinaryServerFormatterSinkProvider provider = new BinaryServerFormatterSinkProvider();
                    provider.TypeFilterLevel = TypeFilterLevel.Full;

                    ///Ipc채널을 생성한다.
                    System.Collections.IDictionary properties = new System.Collections.Hashtable();
                    properties["name"] = name;
                    properties["authorizedGroup"] = "Everyone";
                    ipcChannel = new System.Runtime.Remoting.Channels.Ipc.IpcChannel(properties, null, provider);

                    System.Runtime.Remoting.Channels.ChannelServices.RegisterChannel(ipcChannel, false);

                }

                return 0;

            }
            catch (System.Exception ex)
            {
                Logger.getInstance().logException(ex);
                return -1;
            }
        }

       
        public static object getRemoteObj(string remotePortStr)
        {
            if (ipcChannel == null)
            {
                return null;
            }

            System.Type dsRemObj = typeof(DSAgentInterface);

            int myCurSession= System.Diagnostics.Process.GetCurrentProcess().SessionId;

            return System.Activator.GetObject(dsRemObj, "ipc://" + remotePortStr + "_" + myCurSession + "/DSAgentInterface");
            
        }
    }
}
