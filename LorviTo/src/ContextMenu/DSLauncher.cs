/*
 * Opens a file with DSRuntime.ShellExec away from the caller's thread. All opens are serialized
 * through one shared queue. Each DSLauncher owns a thread that only adds its path to the singleton
 * ShellExecQueue, and the queue's single worker thread takes paths off and opens them one at a
 * time. Launch may be called only once per instance, because starting the same Thread twice throws
 * ThreadStateException.
 */
using System;
using System.Windows.Forms;
using System.Collections;
using System.Threading;
using LorviTo.Tools;
using System.Collections.Generic;

namespace LorviTo.ContextMenu
{
    class DSLauncher
    {
        private string mFileName;
        private Thread mLaunchThread;

        public DSLauncher(string filename)
        {
            mFileName = filename;
            // The thread is created here but not started until Launch.
            mLaunchThread = new Thread(new ThreadStart(Run));
        }

        public void Launch()
        {
            mLaunchThread.Start();
        }

        /// <summary>
        /// Only enqueues the path, so this thread ends almost at once; exceptions are logged.
        /// </summary>
        public void Run()
        {
            try
            {
                //採用舊處理程序
                DebugMgr.Info("呼叫 DSRuntime.ShellExec() - {0}", mFileName);

                ShellExecQueue.Execute(mFileName);
            }
            catch (Exception e)
            {
                DebugMgr.Error(e);
            }
        }

        private class ShellExecQueue
        {
            #region 使用同一 thread 來做排序. 20110801

            private Queue<string> mFileNames;
            private Thread mExecThread;
            private static ShellExecQueue mInstance;

            /// <summary>
            /// Created on the first Execute. Its worker thread is a foreground thread that loops
            /// forever.
            /// </summary>
            private ShellExecQueue()
            {
                mFileNames = new Queue<string>();
                mExecThread = new Thread(new ThreadStart(ShellExecLoop));
                mExecThread.Start();
            }

            /// <summary>
            /// After opening a file, the loop dequeues the next one at once. It sleeps 300 ms only
            /// when the queue is empty or the path no longer exists, and missing paths are dropped
            /// without retry. An exception is logged with the path, and the loop keeps running.
            /// </summary>
            private void ShellExecLoop()
            {
                while (true)
                {
                    string filename = null;

                    try
                    {
                        filename = Dequeue();

                        if (filename != null && DSCoreAPI.FileExists(filename))
                        {
                            DSRuntime.ShellExec(filename);
                        }
                        else
                        {
                            Thread.Sleep(300);
                        }
                    }
                    catch (System.Exception ex)
                    {
                        DebugMgr.Error("[ShellExec]{0}", filename);
                        DebugMgr.Error(ex);
                    }
                }
            }

            /// <summary>
            /// A path already waiting in the queue is not added again. Once dequeued, it can be
            /// queued anew. For example, opening A twice before the worker reaches it opens A once.
            /// </summary>
            public void Enqueue(string filename)
            {
                lock (mFileNames)
                {
                    if (mFileNames.Contains(filename) == false)
                    {
                        mFileNames.Enqueue(filename);
                    }
                }
            }

            /// <summary>
            /// Returns null when the queue is empty instead of throwing, which the loop treats as
            /// "sleep and retry".
            /// </summary>
            public string Dequeue()
            {
                lock (mFileNames)
                {
                    if (mFileNames.Count == 0)
                    {
                        return null;
                    }
                    else
                    {
                        return mFileNames.Dequeue();
                    }
                }
            }

            /// <summary>
            /// The first call creates the instance, which also starts the worker thread.
            /// </summary>
            private static ShellExecQueue GetInstance()
            {
                if (mInstance == null)
                {
                    mInstance = new ShellExecQueue();
                }
                return mInstance;
            }

            public static void Execute(string filename)
            {
                GetInstance().Enqueue(filename);
            }
            #endregion
        }
    }
}
