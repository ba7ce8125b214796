/*
 * Holds a CPU usage figure and lets callers block until it drops below a threshold, checking again
 * at a fixed interval. stopThread ends every wait through isWork and stopEvent, and startThread
 * rearms both before new waits.
 */
namespace DSShared.com.lanmeno.dsclient.util
{
    using System.Management;
    using System.Threading;

    public class CPUUsageThread
    {
        /// <summary>
        /// Starts at -1, so until another value is stored any positive low_cpu threshold passes at
        /// once.
        /// </summary>
        private float currentCPUUsage = -1f;

        public ManualResetEvent stopEvent = new ManualResetEvent(false);

        private bool isWork = true;

        public CPUUsageThread()
        {
        }

        public float getCurrentCPU_Usage()
        {
            return currentCPUUsage;
        }

        public int waitForCPULow(float low_cpu, int check_interval)
        {
            while (isWork)
            {
                if (currentCPUUsage < low_cpu)
                {
                    return 0;
                }
                // Sleeps on stopEvent rather than Thread.Sleep so stopThread wakes the wait early;
                // the loop then sees isWork false and returns -1.
                stopEvent.WaitOne(check_interval);
            }
            return -1;
        }

        public int waitForCPULow(ManualResetEvent cancelEvent, float low_cpu, int check_interval)
        {
            while (isWork)
            {
                if (currentCPUUsage < low_cpu)
                {
                    return 0;
                }
                // Only cancelEvent interrupts this sleep; a stopThread call is noticed only after
                // the current interval ends.
                if (cancelEvent.WaitOne(check_interval))
                {
                    return -1;
                }
            }
            return -1;
        }

        public void startThread()
        {
            isWork = true;
            stopEvent.Reset();
        }

        public void stopThread()
        {
            isWork = false;
            stopEvent.Set();
        }

        public void run()
        {
        }
    }
}
