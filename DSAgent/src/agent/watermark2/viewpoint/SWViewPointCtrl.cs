/*
 * Tracks the mouse to drive a highlighted view-point area on the watermark window. Callers on any
 * thread push mouse points through handleMousePoint onto a locked stack. A handle thread takes
 * only the newest point and decides whether to repaint through swCtrl.wmWindow, and an animate
 * thread steps an animation counter and repaints at the painter's interval. setViewPoint must
 * enable the feature and supply the painter, because points are dropped while isViewPoint is
 * false. startHandleViewPoint starts both threads; stopHandleViewPoint clears isWork and signals
 * both events so the threads exit and can be joined.
 */
using System;
using System.Drawing;
using System.Threading;
using System.Collections.Generic;

using DSShared.com.lanmeno.dsclient.util;
using DSAgent.com.lanmeno.dsclient.agent.mode;
using DSAgent.com.lanmeno.dsclient.debug;

namespace DSAgent.com.lanmeno.dsclient.agent.watermark2.viewpoint
{
    //鼠标高亮区域控制
    public class SWViewPointCtrl
    {
        public bool isViewPoint;

        public SWViewPointPaint_Spotlight viewPointPaint;

        public Point viewPoint;

        /// <summary>
        /// Wakes handlePointStack early, either after a point is pushed or when stopping, instead
        /// of letting it wait the full second.
        /// </summary>
        public AutoResetEvent notifyEvent = new AutoResetEvent(false); //鼠标

        /// <summary>
        /// Wakes handleAnimate, either from triggerAnimate to restart the animation or from
        /// stopHandleViewPoint to end the thread.
        /// </summary>
        public AutoResetEvent animateEvent = new AutoResetEvent(false); //动画
        public double viewPointScale = 1d;

        private SWatermarkCtrl swCtrl;

        /// <summary>
        /// The newest point is on top; callers push under a lock on the stack itself and the handle
        /// thread drains it under the same lock.
        /// </summary>
        private Stack<Point> viewPointStack = new Stack<Point>();
        private Thread animateThread;
        private Thread handleThread;
        private bool isWork;
        /// <summary>
        /// Current animation step: the handle thread resets it to 0 in triggerAnimate while the
        /// animate thread increments it, with no lock between them.
        /// </summary>
        private int animateTime;
        public SWViewPointCtrl(SWatermarkCtrl ctrl)
        {
            this.swCtrl = ctrl;
        }

        public void handleMousePoint(System.Drawing.Point mousePoint)
        {
            if (!this.isViewPoint)
            {
                return;
            }
            lock (this.viewPointStack)
            {
                this.viewPointStack.Push(mousePoint);
            }
            this.notifyEvent.Set();
        }

        public void setViewPoint(bool set, double scale, SWViewPointPaint_Spotlight vpp)
        {
            this.isViewPoint = set;
            this.viewPointScale = scale;
            this.viewPointPaint = vpp;
        }

        public Point getViewPoint()
        {
            return this.viewPoint;
        }

       
        /// <summary>
        /// isWork is set before the threads start, otherwise both loops would see false and return
        /// at once.
        /// </summary>
        public void startHandleViewPoint()
        {
            try
            {
                this.isWork = true;
                this.handleThread = new Thread(new ThreadStart(this.handlePointStack));//启动 鼠标处理
                this.handleThread.Start();

                this.animateThread = new Thread(new ThreadStart(this.handleAnimate));
                this.animateThread.Start();
            }
            catch (Exception e)
            {
                Logger.getInstance().logException(e);
            }
            finally
            {
            }
        }

        public void stopHandleViewPoint()
        {
            try
            {
                if (this.handleThread != null)
                {
                    // Clearing isWork and then setting the event lets the waiting thread wake, see
                    // the flag and leave its loop, so Join returns without waiting out the
                    // one-second timeout.
                    this.isWork = false;
                    notifyEvent.Set();
                    this.handleThread.Join();
                    this.handleThread = null;
                }
            }
            catch (Exception e)
            {
                Logger.getInstance().logException(e);
            }

            try
            {
                if (this.animateThread != null)
                {
                    this.isWork = false;
                    animateEvent.Set();
                    this.animateThread.Join();
                    this.animateThread = null;
                }
            }
            catch (Exception e)
            {
                Logger.getInstance().logException(e);
            }
        }
        //根据鼠标触发 后面缓存一批 只处理最新的点 去除抖动问题
        public void handlePointStack() //根据鼠标触发 后面缓存一批
        {
            // A burst of moves collapses to one: if A, B and C are pushed before the thread runs,
            // C is popped, A and B are cleared, and only C is handled.
            bool bFetchPoint = false;
            while (this.isWork)
            {
                bFetchPoint = false;
                Point last_point = new Point();
                lock (this.viewPointStack)
                {
                    if (this.viewPointStack.Count != 0)
                    {
                        bFetchPoint = true;
                        last_point = this.viewPointStack.Pop(); //获取为最新节点
                        this.viewPointStack.Clear(); //清空队列里面的旧节点
                    }
                }
                if (bFetchPoint)
                {
                    //立即处理xy信息
                    handleViewPoint(last_point);
                }
                // After handling a point the loop goes round again without waiting, so points
                // pushed meanwhile are picked up at once; only an empty stack waits, for up to
                // 1000 ms.
                if (this.isWork && !bFetchPoint)
                {
                    //没有新的点 最多等待1秒
                    notifyEvent.WaitOne(1000); //进行等待  进行命令继续
                }
            }
        }

       
        /// <summary>
        /// Repaints only on entering or moving inside the painter's area (using its start animation
        /// time) or on leaving it (time 0); any other move just records the position, and
        /// exceptions are printed only when watermark_Debug is 1.
        /// </summary>
        protected void handleViewPoint(System.Drawing.Point mousePoint)
        {
            SWViewPointPaint_Spotlight _ViewPointPaint = null;
            if (!this.isViewPoint) //没有做高亮处理
            {
                return;
            }
            _ViewPointPaint = viewPointPaint;
            try
            {
                if (viewPoint == mousePoint) //和上一次的信息完全一样 返回即可
                {
                    return;
                }
                if (_ViewPointPaint.containPoint(mousePoint)) //如果在鼠标范围内
                {
                    // A move inside the area restarts the animation from step 0 when the painter
                    // supports it.
                    viewPoint = mousePoint;
                    this.swCtrl.wmWindow.UpdateViewPointWatermark(_ViewPointPaint.getStartAnimateTime()); //重绘制
                    if (_ViewPointPaint.supportAnimate()) //说明支持动画
                    {
                        this.triggerAnimate();

                    }
                }
                else if (_ViewPointPaint.containPoint(viewPoint)) //如果鼠标不在范围 即移开了 需要取消 即不产生高亮区域
                {
                    // The previous point was inside and the new one is not, so repainting with
                    // time 0 removes the highlight.
                    viewPoint = mousePoint;
                    this.swCtrl.wmWindow.UpdateViewPointWatermark(0); //重绘制
                }
                else
                {
                    viewPoint = mousePoint; //鼠标不在有效范围内
                }
            }
            catch (Exception e)
            {
                if (AgentDebugConfig.watermark_Debug == 1)
                {
                    DebugConsole.writeException(e);
                }
            }
            finally
            {
            }
        }

        /// <summary>
        /// Called from the handle thread; the reset to 0 lets the inner loop of handleAnimate run
        /// again.
        /// </summary>
        protected void triggerAnimate()
        {
            animateTime = 0;
            animateEvent.Set(); //到达就赋值 
        }

        /// <summary>
        /// Each step waits animateInterval ms (less if the event is set), repaints with the step
        /// and increments it, until the step passes animateTime(). With the bar painter (100 ms, 5)
        /// steps 0 to 5 give six repaints over about 600 ms. The step then stays above the limit,
        /// so the outer loop only waits in one-second slices until triggerAnimate resets it.
        /// </summary>
        public void handleAnimate()
        {
            animateTime = 0; //程序进来后从0开始。。。
            while(this.isWork)
            {
                try
                {
                    while (viewPointPaint!=null && viewPointPaint.supportAnimate() && animateTime <= viewPointPaint.animateTime())
                    {
                        animateEvent.WaitOne((int)(viewPointPaint.animateInterval())); //停顿
                        this.swCtrl.wmWindow.UpdateViewPointWatermark(animateTime); //更新水印
                        animateTime++;
                    }
                }
                catch (Exception e)
                {
                    if (AgentDebugConfig.watermark_Debug == 1)
                    {
                        DebugConsole.writeException(e);
                    }
                }
                finally
                {
                }
                if (this.isWork)
                {
                    animateEvent.WaitOne(1000);
                }
            }
        }
    }
}
