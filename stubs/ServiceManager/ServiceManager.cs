// Stand-in for the Windows service control manager, for the custom commands that
// ServiceController.ExecuteCommand sends on Windows and that neither Mono's ServiceController nor
// mono-service passes on. It starts a service program as mono-service does (the program's Main
// hands its services to ServiceBase.Run, which calls each one's OnStart), then hands every number
// read from standard input to the services' OnCustomCommand. The end of the input stops the
// services that can stop and ends the process.
//
//   MONO_IOMAP=all mono out/ServiceManager.exe out/<Service>.exe
using System;
using System.Reflection;
using System.ServiceProcess;

namespace ServiceManager
{
    public class Program
    {
        private const BindingFlags Flags = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;

        public static int Main(string[] args)
        {
            if (args.Length != 1)
            {
                Console.Error.WriteLine("usage: ServiceManager <service.exe>");
                return 1;
            }
            Assembly service = Assembly.LoadFrom(args[0]);
            // ServiceBase.Run hands the services to this callback when it is set (mono-service sets it too).
            FieldInfo hook = typeof(ServiceBase).GetField("RunService", BindingFlags.Static | BindingFlags.NonPublic);
            Type callback = typeof(ServiceBase).GetNestedType("RunServiceCallback", BindingFlags.NonPublic);
            hook.SetValue(null, Delegate.CreateDelegate(callback, typeof(Program).GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic)));
            service.EntryPoint.Invoke(null, service.EntryPoint.GetParameters().Length == 0 ? null : new object[] { new string[0] });
            return 0;
        }

        private static void Run(ServiceBase[] services)
        {
            foreach (ServiceBase s in services)
            {
                Call(s, "OnStart", new object[] { new string[0] });
                Console.WriteLine("Service " + s.ServiceName + " started");
            }
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                int command;
                if (!int.TryParse(line.Trim(), out command) || command < 128 || command > 255)
                {
                    Console.WriteLine("custom commands are 128 to 255");
                    continue;
                }
                foreach (ServiceBase s in services)
                    Call(s, "OnCustomCommand", new object[] { command });
                Console.WriteLine("command " + command + " sent");
            }
            foreach (ServiceBase s in services)
            {
                if (s.CanStop)
                    Call(s, "OnStop", null);
            }
            Environment.Exit(0);
        }

        private static void Call(ServiceBase s, string method, object[] args)
        {
            foreach (MethodInfo m in s.GetType().GetMethods(Flags))
            {
                if (m.Name == method && m.GetParameters().Length == (args == null ? 0 : args.Length))
                {
                    m.Invoke(s, args);
                    return;
                }
            }
        }
    }
}
