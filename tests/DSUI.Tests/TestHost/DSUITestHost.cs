// The process that the DSUI tests run DSUI in: it loads a class of the tests' assembly (DSUIHost)
// with the copy of out/ as its base folder and serves it over .NET remoting on a loopback port, so
// a DSUI that ends its process (its exception handler calls Environment.Exit) ends only this one.
// Built by DSUI.Tests.csproj with mcs into the tests' bin folder.
// Arguments: <tests assembly> <class> <port>. Ends when its standard input closes.
using System;
using System.Collections;
using System.Reflection;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;

class DSUITestHost
{
    static void Main(string[] args)
    {
        Hashtable props = new Hashtable();
        props["port"] = int.Parse(args[2]);
        props["bindTo"] = "127.0.0.1";
        props["name"] = "dsui-tests";
        ChannelServices.RegisterChannel(new TcpChannel(props, null, null), false);
        MarshalByRefObject host = (MarshalByRefObject)Assembly.LoadFrom(args[0]).CreateInstance(args[1]);
        RemotingServices.Marshal(host, "DSUIHost");
        Console.WriteLine("ready");
        Console.In.ReadToEnd();
        Environment.Exit(0);
    }
}
