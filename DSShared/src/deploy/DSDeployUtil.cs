using System;
using System.IO;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using DSShared.com.lanmeno.dsclient.util;
using System.Threading;

namespace DSShared.com.lanmeno.dsclient.deploy
{
    [Serializable]
    public class  DSPlugInResult{
        public int result;
        public System.Collections.Hashtable resultTable;
        public DSPlugInResult() { 
        }

        public DSPlugInResult(int ret)
        {
            result = ret;
        }
    }

    public class DSDeployUtil
    {

        

        private static TcpChannel tcpChannel;

        public static int createRemoteChannel(string name)
        {
                try{
                    if (tcpChannel == null)
                    {
                        

                        BinaryServerFormatterSinkProvider serverProv = new BinaryServerFormatterSinkProvider();
                        serverProv.TypeFilterLevel = System.Runtime.Serialization.Formatters.TypeFilterLevel.Low;
                        System.Collections.Hashtable prop = new System.Collections.Hashtable();
                        prop["name"] = name;
                        tcpChannel = new TcpChannel(prop, null, serverProv);

                        ChannelServices.RegisterChannel(tcpChannel, false);
                    }
                    return 0;
                }catch(Exception ex){
                    Logger.getInstance().logException(ex);
                    return -1;
                }

        }

        public static object getRemoteObj(String remoteIP, String remotePortStr)
        {
            if (tcpChannel == null) {
                return null;
            }
            Type DSDeployObjType = typeof(DSDeployInterface);
            int remotePort = Convert.ToInt32(remotePortStr);
            return Activator.GetObject(DSDeployObjType, "tcp://" + remoteIP + ":" + remotePort + "/DSDeployInterface");
        }

        public static object getRemoteAliveObjWithTimeOut(String remoteIP, String remotePortStr,int timeout_sec)
        {
            if (tcpChannel == null)
            {
                return null;
            }
            Type DSDeployObjType = typeof(DSDeployInterface);
            int remotePort = Convert.ToInt32(remotePortStr);
            object remoteObj = Activator.GetObject(DSDeployObjType, "tcp://" + remoteIP + ":" + remotePort + "/DSDeployInterface");
            if (remoteObj == null)
            {
                return null;
            }

            System.Reflection.MethodInfo AliveFunc = DSDeployObjType.GetMethod("isAlive");
            if (AliveFunc == null)
            {
                return null;
            }

            TimeSpan maxWaitTime = TimeSpan.FromSeconds(timeout_sec);
            Exception pingexception = null;

            Thread askAliveThread = new Thread(new ThreadStart(() =>
            {
                try
                {
                    AliveFunc.Invoke(remoteObj, null);
                }
                catch (Exception ex) {
                    pingexception = ex;
                }
            }));
            askAliveThread.Start();
            if (askAliveThread.Join(maxWaitTime) && pingexception == null)
            {
                return remoteObj;
            }
            else { 
                return null;
            }

        }


        
        public static int sendFile(DSDeployInterface dsInterface,String full_filename,String filename,bool isReplace)
        {
            if (!File.Exists(full_filename)) {
                Console.WriteLine(full_filename + " not exist.");
                return -1;
            }
            String targetFilename = dsInterface.receiveFile_Start(filename, isReplace);
            if (targetFilename == null)
            {
                Console.WriteLine("client file exist.");
                return -1;
            }
            Console.WriteLine("client-tmp-filename:" + targetFilename);

            FileStream fileStream = new FileStream(full_filename, FileMode.Open, FileAccess.Read);
            BinaryReader fileReader = new BinaryReader(fileStream);
            try
            {
                Byte[] fileBuff = fileReader.ReadBytes(1024 * 1024);
                while (fileBuff.Length != 0)
                {
                    int retSize = dsInterface.receiveFile_SendBuff(targetFilename, fileBuff, fileBuff.Length);
                    if (retSize != fileBuff.Length)
                    {
                        return -1;
                    }
                    fileBuff = fileReader.ReadBytes(1024 * 1024);
                }
            }
            finally
            {
                fileReader.Close();
                fileStream.Close();
            }
            return dsInterface.receiveFile_End(targetFilename, filename);
        }

        public static int receiveFile(DSDeployInterface dsInterface, String client_filename, String local_filename)
        {
            if (File.Exists(local_filename))
            {
                Console.WriteLine("local file (" + local_filename + ") exist.");
                return -1;
            }
            long file_len = dsInterface.sendFile_Start(client_filename);
            if ((file_len == -1) || (file_len == 0))
            {
                Console.WriteLine("client file ("+client_filename+") not exist.");
                return -1;
            }
            FileStream fs = File.Create(local_filename);
            long readed = 0;
            while (readed < file_len) {
                int readSize=Math.Min(1024 * 1024, (int)(file_len - readed));
                byte[] readBuff = dsInterface.sendFile_SendBuff(client_filename, (int)readed, readSize);
                if (readBuff == null)
                {
                    Console.WriteLine("recive client file (" + client_filename + ") error.");
                    return -1;
                }
                fs.Write(readBuff, 0, readBuff.Length);
                readed += readSize;
            }
            fs.Close();
            return 0;
        }

        public static DSPlugInResult runPlugIn(DSDeployInterface dsInterface,String full_pluginName,String pluginName,params Object[] args)
        {
            int ret = sendFile(dsInterface, full_pluginName, pluginName,true);
            if (ret != 0)
            {
                return new DSPlugInResult(ret);
            }
            return dsInterface.runDSPlugin(pluginName, args);
        }

        public static DSPlugInResult runPlugIn(DSDeployInterface dsInterface,String[] full_refName, String[] refName, String full_pluginName, String pluginName, params Object[] args)
        {

            if ((full_refName == null) || (full_refName.Length == 0))
            {
                return runPlugIn(dsInterface,full_pluginName, pluginName, args);
            }

            
            int ret = 0;
            for(int i=0;i<full_refName.Length;i++){

                ret = sendFile(dsInterface, full_refName[i], refName[i],true);
                if (ret != 0)
                {
                    return new DSPlugInResult(ret);
                }
            }

            ret = sendFile(dsInterface, full_pluginName, pluginName, true);
            if (ret != 0)
            {
                return new DSPlugInResult(ret);
            }

            return dsInterface.runDSPlugin(refName,pluginName, args);
        }
    }
}
