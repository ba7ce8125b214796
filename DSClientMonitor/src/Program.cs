/*
 * Entry point that either hosts the monitor service or acts as a control client. With no
 * arguments, it runs DSCliMonitorSV as a service. With one integer argument, it sends that number
 * as a custom command to the installed service of that name, printing any parse or controller
 * error.
 */
using System;
using System.ServiceProcess;

namespace DSClientMonitor {
    class Program {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        static void Main(string[] args) {
            if (args == null || args.Length == 0) {
                ServiceBase[] ServicesToRun;

                ServicesToRun = new ServiceBase[] { new DSCliMonitorSV() };

                ServiceBase.Run(ServicesToRun);
            } else if (args != null && args.Length == 1) {
                try {
                    int command = Int32.Parse(args[0]);
                    ServiceController myController = new ServiceController("DSCliMonitorSV");
                    myController.ExecuteCommand(command);
                } catch (Exception e) {
                    Console.WriteLine(e);
                }               
            } else {
                Console.WriteLine("Argument error!");
            }            
        }
    }
}
