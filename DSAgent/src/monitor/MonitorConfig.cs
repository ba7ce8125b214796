/*
 * Holds process-wide tuning values for folder monitoring and event queue checks, as public static
 * fields that other code can read or overwrite at run time.
 */
namespace DSAgent.com.lanmeno.dsclient.monitor
{
    public class MonitorConfig
    {
        public static int FolderActionTimeOut = 10;                //秒
        public static int FolderActionFailedRetryInterval = 1000;   //毫秒
        public static int FolderActionThreadPool = 10;
        public static int EventQueueCtrl_CheckQueueInterval = 1000; //毫秒, EventQueue檢查間隔
        /// <summary>
        /// Percentage threshold, read together with the 100 ms interval below it.
        /// </summary>
        public static float EventQueueCtrl_WaitForLookupQueueWithCUPIdle = 70;     //%
        public static int EventQueueCtrl_WaitForLookupQueueWithCUPIdle_Interval = 100; //毫秒
   
        public MonitorConfig()
        {
        }
    }
}
