/*
 * Runs one background thread that cycles the tray icon through a list of names until told to stop.
 * Three manual-reset events coordinate it: startWorker wakes the loop, stopWorker or
 * stopWorkerWithWait ends a cycle, and stopedEvent reports that the default icon is back.
 * deleteThread clears isWork and sets both wait events so the thread leaves its loop, then joins
 * it.
 */
using System;
using System.Threading;
namespace DSUI.com.lanmeno.dsclient.ui
{
    public class IconWorkerThread
    {
        public ManualResetEvent startEvent;
        public ManualResetEvent stopEvent;
        public ManualResetEvent stopedEvent;
        public bool isUseIconWorker = true;
        private Thread threadInstance;
        public String[] busyIconName = new String[] { "Busy1", "Busy2" };
        /// <summary>
        /// Delay in milliseconds between icon changes; it is also the stop-event timeout, so a stop
        /// takes effect within one interval.
        /// </summary>
        public int workingSpeed = 500;
        public Boolean isWork = true;
        public IconWorkerThread()
        {
            startEvent = new ManualResetEvent(false);
            stopEvent = new ManualResetEvent(false);
            stopedEvent = new ManualResetEvent(false);
        }
        public void setIcons(String[] icons)
        {
            busyIconName = icons;
        }
        public void newThread()
        {
            isWork = true;
            threadInstance = new Thread(run);
            threadInstance.Start();
        }
        public void deleteThread()
        {
            isWork = false;
            startEvent.Set();
            stopEvent.Set();
            threadInstance.Join();
        }
        public void startWorker()
        {
            if (isUseIconWorker)
            {
                // Clearing stop before setting start keeps a leftover stop signal from ending the
                // next cycle after a single frame.
                stopedEvent.Reset();
                stopEvent.Reset();
                startEvent.Set();
            }
        }
        public void stopWorker()
        {
            if (isUseIconWorker)
            {
                stopEvent.Set();
            }
        }
        public void stopWorkerWithWait()
        {
            if (isUseIconWorker)
            {
                stopEvent.Set();
                stopedEvent.WaitOne();
                stopedEvent.Reset();
            }
        }
        public void run()
        {
            while (isWork)
            {
                startEvent.WaitOne();
                // Manual-reset events stay signalled, so the loop must clear start itself or it
                // would begin another cycle at once.
                startEvent.Reset();
                if (!isWork)
                {
                    break;
                }
                int busyIconIndex = 0;
                do
                {
                    GUICtrl.getInstance().setNotifyIconIcon(busyIconName[busyIconIndex]);
                    busyIconIndex++;
                    // Wraps the index; with two names it goes 0, 1, 0, 1.
                    if (busyIconIndex >= busyIconName.Length)
                    {
                        busyIconIndex = 0;
                    }
                } while (!stopEvent.WaitOne(workingSpeed));
                stopEvent.Reset();
                GUICtrl.getInstance().setNotifyIconIcon();
                stopedEvent.Set();
            }
        }
    }
}
