/*
 * Holds a notification's title and content with overridable show, click and hide hooks, and runs a
 * background thread that raises onTimer about every Interval milliseconds while started. The
 * thread blocks on runEvent until Start sets it; Stop resets runEvent and signals isWorkEvent so a
 * pending wait ends early. Exceptions from onTimer handlers are logged through the library and the
 * loop keeps running.
 */
using System;
using System.Windows.Forms;
using System.Threading;

namespace DSLib.com.lanmeno.dslib.form
{
    public class TaskbarNotifierMsg
    {
        protected DSFormLib dsFormLib;
        public String title="";
        public String content = "";

        public TaskbarNotifierMsg(DSFormLib lib)
        {
            dsFormLib = lib;
        }

        public virtual String msgTitle()
        {
            return title;
        }

        public virtual String msgContent()
        {
            return content;
        }

        public virtual void msgShow()
        { 
        }

        public virtual void msgClick()
        {
            dsFormLib.showSystemMsgBox(title, content);
        }

        public virtual void msgHide()
        { 
        }

        public virtual bool isEqual(TaskbarNotifierMsg msg)
        {
            if (title == msg.title && content == msg.content)
                return true;
            return false;
        }
    }

    public class TaskbarNotifierThread
    {
        public delegate void TimerHandler(object sender);
        public event TimerHandler onTimer;

        private Thread threadInstance;
        private DSFormLib dsFormLib;
        private bool isStart = false;
        private bool isWoker = true;
        public ManualResetEvent runEvent = new ManualResetEvent(false);
        public AutoResetEvent isWorkEvent = new AutoResetEvent(false);
        public int Interval = 1000;

        public TaskbarNotifierThread(DSFormLib lib)
        {
            dsFormLib = lib;
            threadInstance = new Thread(new ThreadStart(run));
            threadInstance.IsBackground = true;
            threadInstance.Start();
        }

        public void Start()
        {
            isStart = false;
            // Setting and then resetting isWorkEvent while isStart is false cuts short a wait
            // already in progress, and the reset clears the signal if no waiter took it.
            isWorkEvent.Set();
            isWorkEvent.Reset();
            isStart = true;
            runEvent.Set();
        }

        public void Stop()
        {
            isStart = false;
            runEvent.Reset();
            isWorkEvent.Set();
        }

        public void run()
        {
            while (isWoker)
            {
                runEvent.WaitOne();
                // Returns after Interval milliseconds, or earlier when Start or Stop signals
                // isWorkEvent; either way onTimer fires only if isStart is still set.
                isWorkEvent.WaitOne(Interval);

                try
                {
                    if (isStart && onTimer != null)
                    {
                        onTimer(null);
                    }
                }
                catch (Exception ee)
                {
                    dsFormLib.logException(ee);
                }
            }
        }
    }
}
