/*
 * Shows queued notifications in a borderless, topmost popup that slides up from the bottom of the
 * screen's work area, stays for a while, then slides back down. Callers hand messages to
 * putMsgToQueue; a background thread started by initMsgQueueThread takes them one at a time,
 * passes each to showMsg, and then blocks on an event that Hide sets, so the next message waits
 * until the popup is hidden. A second thread started by start() wakes on notifyEvent and drives
 * the appearing, visible and disappearing steps, running each step on the UI thread through
 * Invoke. Painting draws the background, a three-frame close button and the text into an
 * off-screen bitmap scaled by the DPI factor. Mouse handling hit-tests the pixel rectangles built
 * by adjustRectangle and CalculateMouseRectangles, then raises a click event and hides the popup.
 * contentLock guards text, fonts and hit rectangles, and windowLock guards the animation state and
 * bounds.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using DSLib.com.lanmeno.dslib.util;
using System.Drawing.Drawing2D;

namespace DSLib.com.lanmeno.dslib.form
{
    public class ZenraraTaskbarNotifier: Form
    {
        /// <summary>
        /// Slide states: runTaskbarMsg moves appearing to visible to disappearing to hidden, and a
        /// mouse over the popup while disappearing sends it back to appearing.
        /// </summary>
        public enum TaskbarStates
        {
            hidden,
            appearing,
            visible,
            disappearing
        }

        /// <summary>
        /// Set from the owner form at each showMsg; it selects the font set, mirrors the close
        /// button, picks the window's x position and sets the text direction.
        /// </summary>
        protected bool isRTLMode = false;

        /// <summary>
        /// Work area of the screen holding the previous area, refreshed in showMsg and on resume;
        /// its Bottom is the edge the popup grows up from and shrinks back into.
        /// </summary>
        protected Rectangle WorkAreaRectangle;
        protected String titleText;
        protected String contentText;

        /// <summary>
        /// Layout boxes in unscaled units: DrawText draws into them under a ScaleTransform, while
        /// the Real rectangles below hold the matching window-pixel areas used for hit tests.
        /// </summary>
        public Rectangle TitleRectangle;
        public Rectangle ContentRectangle;
        /// <summary>
        /// Built by CalculateMouseRectangles: scaled to pixels, shrunk to the measured text where
        /// it fits, then grown 2 pixels above and below.
        /// </summary>
        protected Rectangle RealTitleRectangle;
        protected Rectangle RealContentRectangle;
        public Boolean ContentClickable = true;
        public Boolean TitleClickable;
        public Boolean CloseClickable = true;
        /// <summary>
        /// When true, a hovered content area gets an etched border; initMsgQueueThread turns it
        /// off.
        /// </summary>
        public Boolean EnableSelectionRectangle = true;
        protected Color normalTitleColor = Color.FromArgb(255, 255, 255);
        protected Color hoverTitleColor = Color.FromArgb(255, 255, 255);
        protected Color normalContentColor = Color.FromArgb(255, 255, 255);
        protected Color hoverContentColor = Color.FromArgb(255, 255, 255);
        /// <summary>
        /// These four are the active fonts; showMsg overwrites them from the _fa or _other set on
        /// every call, so values assigned here directly last only until the next message.
        /// </summary>
        protected Font normalTitleFont = new Font("Arial", 14, FontStyle.Regular, GraphicsUnit.Pixel);
        protected Font hoverTitleFont = new Font("Arial", 14, FontStyle.Bold, GraphicsUnit.Pixel);
        protected Font normalContentFont = new Font("Arial", 11, FontStyle.Regular, GraphicsUnit.Pixel);
        protected Font hoverContentFont = new Font("Arial", 11, FontStyle.Regular, GraphicsUnit.Pixel);

        protected Font normalTitleFont_fa = new Font("B Nazanin", 14, FontStyle.Regular, GraphicsUnit.Pixel);
        protected Font hoverTitleFont_fa = new Font("B Nazanin", 14, FontStyle.Bold, GraphicsUnit.Pixel);
        protected Font normalContentFont_fa = new Font("B Nazanin", 11, FontStyle.Regular, GraphicsUnit.Pixel);
        protected Font hoverContentFont_fa = new Font("B Nazanin", 11, FontStyle.Regular, GraphicsUnit.Pixel);

        protected Font normalTitleFont_other = new Font("Arial", 14, FontStyle.Regular, GraphicsUnit.Pixel);
        protected Font hoverTitleFont_other = new Font("Arial", 14, FontStyle.Bold, GraphicsUnit.Pixel);
        protected Font normalContentFont_other = new Font("Arial", 11, FontStyle.Regular, GraphicsUnit.Pixel);
        protected Font hoverContentFont_other = new Font("Arial", 11, FontStyle.Regular, GraphicsUnit.Pixel);

        /// <summary>
        /// The Width and Height fields below hold the window size in pixels (bitmap size times
        /// winFormScale), not the bitmap's own size; bounds, the off-screen buffer and the slide
        /// steps use them.
        /// </summary>
        protected Bitmap BackgroundBitmap;
        protected int BackgroundBitmap_Width;
        protected int BackgroundBitmap_Height;

        /// <summary>
        /// Sprite strip of three equal frames side by side: normal, hover and pressed;
        /// CloseBitmapSize is one frame.
        /// </summary>
        protected Bitmap CloseBitmap;
        /// <summary>
        /// Position as given by the caller, in unscaled units from the left edge;
        /// CloseBitmapLocation is the position actually drawn, mirrored in RTL mode.
        /// </summary>
        protected Point CloseBitmapLocation_Setting;
        protected Point CloseBitmapLocation;
        protected Size CloseBitmapSize;
        protected Rectangle RealCloseBitmapRectangle;
        protected Boolean bIsMouseOverPopup;
        protected Boolean bIsMouseOverClose;
        protected Boolean bIsMouseOverContent;
        protected Boolean bIsMouseOverTitle;
        protected Boolean bIsMouseDown;

        /// <summary>
        /// Pixels added or removed per step while appearing or disappearing, and the number of
        /// steps the popup stays visible; all three are set in showMsg.
        /// </summary>
        protected Int32 nIncrementShow;
        protected Int32 nIncrementHide;
        protected Int32 nShowTimes;
        protected TaskbarStates taskbarState;
        private Thread threadInstance;
        private DSFormLib dsFormLib;

        /// <summary>
        /// Multiplier from unscaled units to window pixels; 1 means no scaling, and at 1.5 a
        /// 200x100 background gives a 300x150 window.
        /// </summary>
        private float winFormScale = 1;

        /// <summary>
        /// dsLib must be usable before the constructor ends, since initMsgQueueThread creates its
        /// thread through it. Showing once while minimized creates the native window, so Handle and
        /// Invoke work before the first message arrives.
        /// </summary>
        public ZenraraTaskbarNotifier(DSFormLib dsLib)
        {
            dsFormLib = dsLib;

            this.AutoScaleDimensions = new SizeF(96F, 96F);
            this.AutoScaleMode = AutoScaleMode.Dpi;
            winFormScale = HighDpiHelper.GetDpiScale(this);

            FormBorderStyle = FormBorderStyle.None;
            WindowState = FormWindowState.Minimized;
            base.Show();
            base.Hide();
            WindowState = FormWindowState.Normal;
            ShowInTaskbar = false;
            TopMost = true;
            MaximizeBox = false;
            MinimizeBox = false;
            ControlBox = false;
            // Changing ShowInTaskbar made a new native window, which Mono shows: hidden here.
            Hide();


            // Only the queue thread starts here; the slide animation runs once start() has been
            // called, and without it a shown message stays at the zero height it starts with.
            initMsgQueueThread();

            this.Shown += new System.EventHandler(ZenraraTaskbarNotifier_Shown);
            SystemEvents.PowerModeChanged += OnPowerChange;
        }

        private void ZenraraTaskbarNotifier_Shown(Object sender, System.EventArgs e)
        {
            dsFormLib.formShown(this);
        }

        /// <summary>
        /// On resume the work area is re-read and the window parked just below it at full size,
        /// then hidden; Hide also frees the queue thread when a message was on screen.
        /// </summary>
        private void OnPowerChange(object s, PowerModeChangedEventArgs e)
        {
            switch (e.Mode)
            {
                case PowerModes.Resume:
                    WorkAreaRectangle = Screen.GetWorkingArea(WorkAreaRectangle);
                    this.SetBounds(getSetBounds_X(), this.WorkAreaRectangle.Bottom, BackgroundBitmap_Width, BackgroundBitmap_Height);
                    Hide();
                    break;
                case PowerModes.Suspend:
                    this.Hide();
                    break;
            }
        }

        #region 消息队列
        /// <summary>
        /// Loop condition of doInQueueMsg, checked once per message.
        /// </summary>
        public Boolean isQueueWork;
        public Thread doMsgQueueThread;
        /// <summary>
        /// Pending messages; every access goes through msgQueueLock.
        /// </summary>
        public Queue<TaskbarNotifierMsg> msgQueue = new Queue<TaskbarNotifierMsg>();
        private Object msgQueueLock = new Object();
        /// <summary>
        /// Manual-reset event that Hide sets while a message is current; doInQueueMsg waits on it
        /// and resets it so the next message waits again.
        /// </summary>
        private ManualResetEvent doMsgQueueThreadEvent = new ManualResetEvent(false);
        /// <summary>
        /// Message on screen, or null between messages, which is how Hide tells whether the queue
        /// thread is waiting.
        /// </summary>
        private TaskbarNotifierMsg currentMsg;

        /// <summary>
        /// The null check makes later calls do nothing. Besides starting the consumer thread it
        /// enables all click areas and routes title and content clicks to the current message,
        /// while a close click only hides.
        /// </summary>
        public void initMsgQueueThread()
        {
            if (doMsgQueueThread == null)
            {
                isQueueWork = true;
                doMsgQueueThread = dsFormLib.newThread(doInQueueMsg);
                doMsgQueueThread.IsBackground = true;
                doMsgQueueThread.Start();
                CloseClickable = true;
                TitleClickable = true;
                ContentClickable = true;
                EnableSelectionRectangle = false;

                TitleClick += new EventHandler(msgTitleClick);
                ContentClick += new EventHandler(msgContentClick);
            }
        }

        /// <summary>
        /// A message equal (by isEqual) to one still pending is dropped; the one on screen has
        /// already been dequeued, so it is not compared. Pulse wakes a consumer blocked in
        /// getMsgFromQueue.
        /// </summary>
        public void putMsgToQueue(TaskbarNotifierMsg msg)
        {
            lock (msgQueueLock)
            {
                foreach (TaskbarNotifierMsg tmsg in msgQueue)
                {
                    if (tmsg.isEqual(msg))
                    {
                        return;
                    }
                }
                msgQueue.Enqueue(msg);
                Monitor.Pulse(msgQueueLock);
            }
        }

        /// <summary>
        /// Blocks until a message exists. Monitor.Wait releases msgQueueLock while waiting and
        /// takes it back before returning, and the while loop re-checks the count after each wake.
        /// </summary>
        private TaskbarNotifierMsg getMsgFromQueue()
        {
            lock (msgQueueLock)
            {
                if (msgQueue.Count > 0)
                {
                    return msgQueue.Dequeue();
                }
                while (msgQueue.Count == 0)
                {
                    Monitor.Wait(msgQueueLock);
                }
                return msgQueue.Dequeue();
            }
        }

        /// <summary>
        /// One message per pass: msgShow, display through showMsg (which blocks until its Invoke
        /// finishes on the UI thread), wait for Hide, msgHide, then clear currentMsg. Hide may come
        /// from the slide-out ending, a click, or a power event.
        /// </summary>
        public void doInQueueMsg()
        {
            while (isQueueWork)
            {
                currentMsg = getMsgFromQueue();
                currentMsg.msgShow();
                ShowTaskbarNotifierMsg();
                doMsgQueueThreadEvent.WaitOne();
                doMsgQueueThreadEvent.Reset();
                currentMsg.msgHide();
                currentMsg = null;
            }
        }


        /// <summary>
        /// OnMouseUp raises TitleClick and ContentClick before calling Hide, so currentMsg is still
        /// set while this handler runs.
        /// </summary>
        public void msgTitleClick(Object obj, EventArgs ea)
        {
            currentMsg.msgClick();
        }

        public void msgContentClick(Object obj, EventArgs ea)
        {
            currentMsg.msgClick();
        }

        /// <summary>
        /// 500 ms to slide in, 3000 ms to stay, 500 ms to slide out.
        /// </summary>
        public void ShowTaskbarNotifierMsg()
        {
            showMsg(currentMsg.msgTitle(), currentMsg.msgContent(), 500, 3000, 500);
        }
        #endregion
        
        /// <summary>
        /// RTL returns the absolute x of 17; otherwise the right edge sits 17 pixels inside the
        /// work area, e.g. Right 1920 and width 300 give 1603.
        /// </summary>
        protected int getSetBounds_X()
        {
            if (isRTLMode)
            {
                return 17;
            }
            else
            {
                return WorkAreaRectangle.Right - BackgroundBitmap_Width - 17;
            }
        }

        /// <summary>
        /// In RTL the button keeps its distance from the right edge equal to the set distance from
        /// the left: a 300-pixel window at scale 1.5 is 200 units, so X 10 and width 16 give 174.
        /// Drawing uses the unscaled location under a transform; the hit rectangle is scaled here.
        /// </summary>
        protected void adjustRectangle()
        {
            if (isRTLMode)
            {
                int leftLocation = (int)(BackgroundBitmap_Width / winFormScale) - CloseBitmapLocation_Setting.X - CloseBitmapSize.Width;
                CloseBitmapLocation = new Point(leftLocation, CloseBitmapLocation_Setting.Y);
            }
            else
            {
                CloseBitmapLocation = CloseBitmapLocation_Setting;
            }
            RealCloseBitmapRectangle = new Rectangle(CloseBitmapLocation, CloseBitmapSize);
            RealCloseBitmapRectangle = HighDpiHelper.ScaleRectangle(RealCloseBitmapRectangle, winFormScale);
        }

        /// <summary>
        /// The first half runs on the calling thread under contentLock, so a paint cannot see new
        /// text with old fonts or rectangles. The second half runs on the UI thread under
        /// windowLock, and Invoke blocks the caller until it finishes.
        /// </summary>
        public void showMsg(String title, String content, Int32 toShow, Int32 toStay, Int32 toHide)
        {
            lock (contentLock)
            {
                isRTLMode = dsFormLib.getFormOwner().isRightToLeft();
                if (isRTLMode)
                {
                    normalTitleFont = normalTitleFont_fa;
                    hoverTitleFont = hoverTitleFont_fa;
                    normalContentFont = normalContentFont_fa;
                    hoverContentFont = hoverContentFont_fa;
                }
                else
                {
                    normalTitleFont = normalTitleFont_other;
                    hoverTitleFont = hoverTitleFont_other;
                    normalContentFont = normalContentFont_other;
                    hoverContentFont = hoverContentFont_other;
                }
                // Looking up the screen from the previous work area keeps the popup on the same
                // monitor between messages.
                WorkAreaRectangle = Screen.GetWorkingArea(WorkAreaRectangle);
                titleText = title;
                contentText = content;
                adjustRectangle();
                CalculateMouseRectangles();
            }

            this.Invoke((MethodInvoker)delegate {
            lock (windowLock)
            {
                // Integer steps: height 150, toShow 500, showSpeed 30 give 500/30 = 16 and 150/16
                // = 9 pixels per step; toStay 3000 gives 100 steps. A toShow or toHide below
                // showSpeed makes the divisor 0 and throws DivideByZeroException.
                this.nIncrementShow = this.BackgroundBitmap_Height / (toShow / showSpeed);
                this.nIncrementHide = this.BackgroundBitmap_Height / (toHide / showSpeed);
                this.nShowTimes = toStay / showSpeed;
                // Hidden starts a zero-height window on the work area's bottom edge; appearing
                // just repaints the new text; visible restarts the stay timer; disappearing jumps
                // back to full height and restarts the timer.
                switch (this.taskbarState)
                {
                    case TaskbarStates.hidden:
                        this.SetBounds(getSetBounds_X(), WorkAreaRectangle.Bottom - 1, BackgroundBitmap_Width, 0);
                        // ShowWindow with 1 (SW_SHOWNORMAL) shows the window without Form.Show;
                        // Hide undoes it with 0.
                        ShowWindow(this.Handle, 1);
                        this.taskbarState = TaskbarStates.appearing;
                        break;
                    case TaskbarStates.appearing:
                        this.Refresh();
                        break;
                    case TaskbarStates.visible:
                        visibleTime = 0;
                        this.startShow = DateTime.Now;
                        this.Refresh();
                        break;
                    case TaskbarStates.disappearing:
                        this.taskbarState = TaskbarStates.visible;
                        this.SetBounds(getSetBounds_X(), WorkAreaRectangle.Bottom - BackgroundBitmap_Height - 1, BackgroundBitmap_Width, BackgroundBitmap_Height);
                        visibleTime = 0;
                        this.startShow = DateTime.Now;
                        this.Refresh();
                        break;
                }
            }
            });
            // Wakes run so it enters runTaskbarMsg; while that loop is already running, the set
            // only shortens one step's wait.
            notifyEvent.Set();
            return;
        }

        /// <summary>
        /// Steps spent visible, compared with nShowTimes.
        /// </summary>
        int visibleTime;
        /// <summary>
        /// Declared with new, so a call made through a Form reference reaches only Form.Hide.
        /// Setting hidden ends the runTaskbarMsg loop, and the event is set only while a message is
        /// current.
        /// </summary>
        public new void Hide()
        {
            this.taskbarState = TaskbarStates.hidden;
            base.Hide();
            // 0 is SW_HIDE: the window that ShowWindow showed is hidden the same way (Mono's form
            // does not know it was shown, so base.Hide leaves it on screen).
            ShowWindow(this.Handle, 0);
            if (currentMsg != null)
            {
                doMsgQueueThreadEvent.Set();
            }
        }

        [DllImport("user32.dll")]
        private static extern Boolean ShowWindow(IntPtr hWnd, Int32 nCmdShow);

        /// <summary>
        /// Raised from OnMouseUp for the hovered area, just before the popup hides.
        /// </summary>
        public event EventHandler CloseClick = null;
        public event EventHandler TitleClick = null;
        public event EventHandler ContentClick = null;

        /// <summary>
        /// contentLock covers text, fonts and hit rectangles used when painting; windowLock covers
        /// the state and bounds and is taken inside Invoke on the UI thread.
        /// </summary>
        private Object contentLock = new Object();
        private Object windowLock = new Object();

        /// <summary>
        /// Loop flag for run; stop clears it and sets notifyEvent so a waiting thread wakes and
        /// leaves the loop.
        /// </summary>
        private Boolean isWork = true;
        /// <summary>
        /// Auto-reset, so each Set releases one WaitOne.
        /// </summary>
        public AutoResetEvent notifyEvent = new AutoResetEvent(false);
        /// <summary>
        /// Milliseconds per animation step, and the divisor that turns durations into step counts.
        /// </summary>
        private Int32 showSpeed = 30;

        /// <summary>
        /// Wall-clock start of the visible phase, checked beside visibleTime so slow steps do not
        /// stretch the stay.
        /// </summary>
        private DateTime startShow = DateTime.Now;
        private DateTime endShow = DateTime.Now;

        /// <summary>
        /// Each call starts another background thread running run.
        /// </summary>
        public void start()
        {
            isWork = true;
            this.threadInstance = new Thread(run);
            this.threadInstance.IsBackground = true;
            this.threadInstance.Start();
        }

        public void stop()
        {
            isWork = false;
            notifyEvent.Set();
        }

        /// <summary>
        /// isTimeout holds WaitOne's result: true when notifyEvent was set, false after 10000 ms
        /// with no signal. Only a signal, while the popup is not hidden, starts the animation loop.
        /// </summary>
        public void run()
        {
            Boolean isTimeout = false;
            while (isWork)
            {
                isTimeout = notifyEvent.WaitOne(10000);
                if (isWork && isTimeout) {
                    if (taskbarState != TaskbarStates.hidden)
                    {
                        runTaskbarMsg();
                    }
                }
            }
        }

        /// <summary>
        /// One step per pass, run on the UI thread, then a wait of showSpeed ms; the loop ends once
        /// a step or another caller sets the state to hidden.
        /// </summary>
        public void runTaskbarMsg()
        {
            while (isWork && this.taskbarState != TaskbarStates.hidden)
            {
                this.Invoke((MethodInvoker)delegate {
                lock (windowLock)
                {
                    switch (this.taskbarState)
                    {
                        case TaskbarStates.appearing:
                            // Grows upward: the top rises and the height grows by the same step.
                            // At full height it is clamped, e.g. Bottom 1040 and height 150 put
                            // the top at 889.
                            Int32 heightAppearing = this.Top - this.nIncrementShow;
                            Int32 heightAppearing2 = this.Height + this.nIncrementShow;
                            if (heightAppearing2 >= this.BackgroundBitmap_Height)
                            {
                                heightAppearing2 = this.BackgroundBitmap_Height;
                                heightAppearing = WorkAreaRectangle.Bottom - this.BackgroundBitmap_Height - 1;
                                this.Height = this.BackgroundBitmap_Height;
                                this.taskbarState = TaskbarStates.visible;
                                visibleTime = 0;
                                this.startShow = DateTime.Now;
                            }
                            this.SetBounds(this.Left, heightAppearing, this.Width, heightAppearing2);
                            break;
                        case TaskbarStates.visible:
                            // Hovering keeps restarting the timer, so the popup stays while the
                            // mouse is over it.
                            if (bIsMouseOverPopup)
                            {
                                visibleTime = 0;
                                this.startShow = DateTime.Now;
                                break;
                            }
                            TimeSpan rtt;
                            this.endShow = DateTime.Now;
                            rtt = this.endShow.Subtract(this.startShow);
                            // Leaves visible when either the step count passes nShowTimes or the
                            // elapsed time passes nShowTimes times showSpeed, e.g. 100 steps or
                            // 3000 ms, whichever comes first.
                            if ((visibleTime > this.nShowTimes) || (rtt.TotalMilliseconds > this.nShowTimes * showSpeed))
                            {
                                this.taskbarState = TaskbarStates.disappearing;
                            }
                            visibleTime++;
                            break;
                        case TaskbarStates.disappearing:
                            // Hovering reverses the slide, and the popup grows back from its
                            // current height.
                            if (bIsMouseOverPopup)
                            {
                                this.taskbarState = TaskbarStates.appearing;
                                break;
                            }
                            // Shrinks downward; once the top reaches the bottom it is clamped to
                            // height 0 at Bottom - 1, and Hide ends the loop and frees the queue
                            // thread.
                            Int32 heightDisappearing = this.Top + this.nIncrementHide;
                            Int32 heightDisappearing2 = this.Height - this.nIncrementHide;
                            if (heightDisappearing >= WorkAreaRectangle.Bottom)
                            {
                                heightDisappearing = WorkAreaRectangle.Bottom - 1;
                                heightDisappearing2 = 0;
                            }
                            this.SetBounds(this.Left, heightDisappearing, this.Width, heightDisappearing2);
                            if (heightDisappearing2 == 0)
                            {
                                Hide();
                            }
                            break;
                    }
                }
                });
                // Paces the steps; a Set from showMsg ends the wait early.
                notifyEvent.WaitOne(showSpeed);
            }
        }

        /// <summary>
        /// Text is measured with the hover fonts at the unscaled box widths, then scaled to pixels
        /// so the hit areas match what is drawn under the transform.
        /// </summary>
        protected void CalculateMouseRectangles()
        {
            Graphics graph = this.CreateGraphics();
            StringFormat stringFormat = new StringFormat();
            stringFormat.Alignment = StringAlignment.Center;
            stringFormat.LineAlignment = StringAlignment.Center;
            stringFormat.FormatFlags = StringFormatFlags.MeasureTrailingSpaces;
            SizeF orgTextSize_Title = graph.MeasureString(titleText, hoverTitleFont, TitleRectangle.Width, stringFormat);
            SizeF orgTextSize_Content = graph.MeasureString(contentText, hoverContentFont, ContentRectangle.Width, stringFormat);
            orgTextSize_Title = HighDpiHelper.ScaleSize(orgTextSize_Title, winFormScale);
            orgTextSize_Content = HighDpiHelper.ScaleSize(orgTextSize_Content, winFormScale);
            graph.Dispose();
            Rectangle RealTitleRectangle_t = HighDpiHelper.ScaleRectangle(TitleRectangle, winFormScale);
            // Text taller than the box keeps the box size. Otherwise the title area shrinks to the
            // text from the box's top-left, and the content area sits at the box's near edge,
            // centred vertically.
            if (orgTextSize_Title.Height > RealTitleRectangle_t.Height)
            {
                this.RealTitleRectangle = new Rectangle(RealTitleRectangle_t.Left, RealTitleRectangle_t.Top, RealTitleRectangle_t.Width, RealTitleRectangle_t.Height);
            }
            else
            {
                this.RealTitleRectangle = new Rectangle(RealTitleRectangle_t.Left, RealTitleRectangle_t.Top, (Int32)orgTextSize_Title.Width, (Int32)orgTextSize_Title.Height);
            }
            // Grows the area 2 pixels above and below, so its height gains 4.
            this.RealTitleRectangle.Inflate(0, 2);

            Rectangle RealContentRectangle_t = HighDpiHelper.ScaleRectangle(ContentRectangle, winFormScale);
            // In RTL the content area hugs the box's right edge: Right 280 and text width 120 give
            // a left of 160.
            int contentLeft = isRTLMode ? RealContentRectangle_t.Right - (Int32)orgTextSize_Content.Width : RealContentRectangle_t.Left;
            if (orgTextSize_Content.Height > RealContentRectangle_t.Height)
            {
                this.RealContentRectangle = new Rectangle(contentLeft, RealContentRectangle_t.Top, (Int32)orgTextSize_Content.Width, RealContentRectangle_t.Height);
            }
            else
            {
                this.RealContentRectangle = new Rectangle(contentLeft, (RealContentRectangle_t.Height - (Int32)orgTextSize_Content.Height) / 2 + RealContentRectangle_t.Top, (Int32)orgTextSize_Content.Width, (Int32)orgTextSize_Content.Height);
            }
            this.RealContentRectangle.Inflate(0, 2);
        }

        /// <summary>
        /// Scans each row and adds a one-pixel-high rectangle for every run of pixels that differ
        /// from transparencyColor; the region is the union of those runs. It costs one GetPixel per
        /// pixel.
        /// </summary>
        protected Region BitmapToRegion(Bitmap bitmap, Color transparencyColor)
        {
            if (bitmap == null)
            {
                throw new ArgumentNullException("Bitmap", "Bitmap cannot be null!");
            }
            Int32 height = bitmap.Height;
            Int32 width = bitmap.Width;
            GraphicsPath path = new GraphicsPath();
            for (Int32 j = 0; j < height; j++)
            {
                for (Int32 i = 0; i < width; i++)
                {
                    if (bitmap.GetPixel(i, j) != transparencyColor)
                    {
                        Int32 x0 = i;
                        while ((i < width) && (bitmap.GetPixel(i, j) != transparencyColor))
                        {
                            i++;
                        }
                        path.AddRectangle(new Rectangle(x0, j, (i - x0), 1));
                    }
                }
            }
            Region region = new Region(path);
            path.Dispose();
            return region;
        }

        /// <summary>
        /// Stores the window size as bitmap size times winFormScale, e.g. 200x100 at 1.5 gives
        /// 300x150; bounds, slide steps and the paint buffer use these values, so this must run
        /// before a message is shown.
        /// </summary>
        public void SetBackgroundBitmap(String strFilename, Color transparencyColor)
        {
            lock (windowLock)
            {
                this.BackgroundBitmap = new Bitmap(strFilename);
                this.Width = (int) (BackgroundBitmap.Width * winFormScale);
                this.Height = (int)(BackgroundBitmap.Height * winFormScale);
                this.BackgroundBitmap_Width = this.Width;
                this.BackgroundBitmap_Height = this.Height;
            }
        }

        public void SetBackgroundBitmap(Image image, Color transparencyColor)
        {
            lock (windowLock)
            {
                this.BackgroundBitmap = new Bitmap(image);
                this.Width = (int)(BackgroundBitmap.Width * winFormScale);
                this.Height = (int)(BackgroundBitmap.Height * winFormScale);
                this.BackgroundBitmap_Width = this.Width;
                this.BackgroundBitmap_Height = this.Height;
            }
        }

        public void SetCloseBitmap(String strFilename, Color transparencyColor, Point position)
        {
            this.CloseBitmap = new Bitmap(strFilename);
            this.CloseBitmap.MakeTransparent(transparencyColor);
            // One frame is a third of the strip's width: a 48x16 strip gives 16x16 frames.
            this.CloseBitmapSize = new Size(this.CloseBitmap.Width / 3, this.CloseBitmap.Height);
            this.CloseBitmapLocation = position;
            this.CloseBitmapLocation_Setting = position;
        }

        public void SetCloseBitmap(Image image, Color transparencyColor, Point position)
        {
            this.CloseBitmap = new Bitmap(image);
            this.CloseBitmap.MakeTransparent(transparencyColor);
            this.CloseBitmapSize = new Size(this.CloseBitmap.Width / 3, this.CloseBitmap.Height);
            this.CloseBitmapLocation = position;
            this.CloseBitmapLocation_Setting = position;
        }

        /// <summary>
        /// Picks the source frame: x 0 for normal, one frame width for hover, two for pressed while
        /// hovered. The destination is in unscaled units and the transform on grfx scales it.
        /// </summary>
        protected void DrawCloseButton(Graphics grfx)
        {
            if (this.CloseBitmap != null)
            {
                Rectangle rect = new Rectangle(this.CloseBitmapLocation, this.CloseBitmapSize);
                Rectangle rect2;
                if (this.bIsMouseOverClose)
                {
                    if (bIsMouseDown)
                    {
                        rect2 = new Rectangle(new Point(this.CloseBitmapSize.Width * 2, 0), this.CloseBitmapSize);
                    }
                    else
                    {
                        rect2 = new Rectangle(new Point(this.CloseBitmapSize.Width, 0), this.CloseBitmapSize);
                    }
                }
                else
                {
                    rect2 = new Rectangle(new Point(0, 0), this.CloseBitmapSize);
                }
                grfx.DrawImage(this.CloseBitmap, rect, rect2, GraphicsUnit.Pixel);
            }
        }

        /// <summary>
        /// The title shows only whole lines and ends cut text with an ellipsis; the content is not
        /// clipped to its box and is trimmed at word breaks. Hover picks the hover font and color
        /// for each part.
        /// </summary>
        protected void DrawText(Graphics grfx)
        {
            if (titleText != null && titleText.Length != 0)
            {
                StringFormat strFormat = new StringFormat();
                strFormat.LineAlignment = StringAlignment.Center;
                strFormat.FormatFlags = StringFormatFlags.LineLimit | (isRTLMode ? StringFormatFlags.DirectionRightToLeft : 0);
                strFormat.Trimming = StringTrimming.EllipsisCharacter;
                if (this.bIsMouseOverTitle)
                {
                    grfx.DrawString(titleText, hoverTitleFont, new SolidBrush(hoverTitleColor), this.TitleRectangle, strFormat);
                }
                else
                {
                    grfx.DrawString(titleText, normalTitleFont, new SolidBrush(normalTitleColor), this.TitleRectangle, strFormat);
                }
            }
            if (contentText != null && contentText.Length != 0)
            {
                StringFormat strFormat = new StringFormat();
                strFormat.LineAlignment = StringAlignment.Center;
                strFormat.FormatFlags = StringFormatFlags.NoClip | (isRTLMode ? StringFormatFlags.DirectionRightToLeft : 0);
                strFormat.Trimming = StringTrimming.Word;
                if (this.bIsMouseOverContent)
                {
                    grfx.DrawString(contentText, hoverContentFont, new SolidBrush(hoverContentColor), this.ContentRectangle, strFormat);
                    if (this.EnableSelectionRectangle)
                    {
                        ControlPaint.DrawBorder3D(grfx, RealContentRectangle, Border3DStyle.Etched, Border3DSide.Left | Border3DSide.Top | Border3DSide.Right | Border3DSide.Bottom);
                    }
                }
                else
                {
                    grfx.DrawString(contentText, normalContentFont, new SolidBrush(normalContentColor), this.ContentRectangle, strFormat);
                }
            }
        }
 
        /// <summary>
        /// Everything is composed in an off-screen bitmap of window size and copied in one
        /// DrawImage. The background is drawn before ScaleTransform because its size is already in
        /// pixels; the button and text follow in unscaled units. Exceptions are logged and not
        /// rethrown.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs pea)
        {
            lock (contentLock)
            {
                try
                {
                    Graphics graph = pea.Graphics;
                    graph.PageUnit = GraphicsUnit.Pixel;

                    Graphics grfx;
                    Bitmap offScreenBmp = new Bitmap(BackgroundBitmap_Width, BackgroundBitmap_Height);
                    grfx = Graphics.FromImage(offScreenBmp);
                    grfx.InterpolationMode = InterpolationMode.HighQualityBicubic;
                    grfx.SmoothingMode = SmoothingMode.HighQuality;
                    grfx.PixelOffsetMode = PixelOffsetMode.HighQuality;
                    grfx.CompositingQuality = CompositingQuality.HighQuality;

                    if (this.BackgroundBitmap != null)
                    {
                        grfx.DrawImage(BackgroundBitmap, 0, 0, this.BackgroundBitmap_Width, this.BackgroundBitmap_Height);
                    }
                    grfx.ScaleTransform(winFormScale, winFormScale);
                    DrawCloseButton(grfx);
                    DrawText(grfx);

                    graph.DrawImage(offScreenBmp, 0, 0);
                    grfx.Dispose();
                    offScreenBmp.Dispose();
                }
                catch (Exception e)
                {
                    dsFormLib.logException(e);
                }
            }
        }

        /// <summary>
        /// bIsMouseOverPopup pauses the stay timer and reverses a slide-out in runTaskbarMsg.
        /// </summary>
        protected override void OnMouseEnter(EventArgs ea)
        {
            base.OnMouseEnter(ea);
            this.bIsMouseOverPopup = true;
            this.Refresh();
        }

        protected override void OnMouseLeave(EventArgs ea)
        {
            base.OnMouseLeave(ea);
            this.bIsMouseOverPopup = false;
            this.bIsMouseOverClose = false;
            this.bIsMouseOverTitle = false;
            this.bIsMouseOverContent = false;
            this.Refresh();
        }

        /// <summary>
        /// When areas overlap, close wins over content and content over title, and only one hover
        /// flag is set at a time. A repaint happens only when the hovered area changes, not on
        /// every move.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs mea)
        {
            base.OnMouseMove(mea);
            Boolean isChanged = false;
            if (RealCloseBitmapRectangle.Contains(new Point(mea.X, mea.Y)) && CloseClickable)
            {   
                if (!this.bIsMouseOverClose)
                {
                    this.bIsMouseOverClose = true;
                    this.bIsMouseOverTitle = false;
                    this.bIsMouseOverContent = false;
                    this.Cursor = Cursors.Hand;
                    isChanged = true;
                }
            }
            else if ((RealContentRectangle.Contains(new Point(mea.X, mea.Y))) && ContentClickable)
            {
                if (!this.bIsMouseOverContent)
                {
                    this.bIsMouseOverClose = false;
                    this.bIsMouseOverTitle = false;
                    this.bIsMouseOverContent = true;
                    this.Cursor = Cursors.Hand;
                    isChanged = true;
                }
            }
            else if (RealTitleRectangle.Contains(new Point(mea.X, mea.Y)) && TitleClickable)
            {
                if (!this.bIsMouseOverTitle)
                {
                    this.bIsMouseOverClose = false;
                    this.bIsMouseOverTitle = true;
                    this.bIsMouseOverContent = false;
                    this.Cursor = Cursors.Hand;
                    isChanged = true;
                }
            }
            else
            {
                if (this.bIsMouseOverClose || this.bIsMouseOverTitle || this.bIsMouseOverContent)
                {
                    isChanged = true;
                }

                this.bIsMouseOverClose = false;
                this.bIsMouseOverTitle = false;
                this.bIsMouseOverContent = false;
                this.Cursor = Cursors.Default;
            }
            if (isChanged == true)
            {
                this.Refresh();
            }
        }

        /// <summary>
        /// Only the close button has a pressed frame, so only it needs a repaint.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs mea)
        {
            base.OnMouseDown(mea);
            bIsMouseDown = true;
            if (this.bIsMouseOverClose)
            {
                this.Refresh();
            }
        }

        /// <summary>
        /// The hovered area's event fires before Hide, so handlers still see the current message; a
        /// release outside every active area does nothing.
        /// </summary>
        protected override void OnMouseUp(MouseEventArgs mea)
        {
            base.OnMouseUp(mea);
            bIsMouseDown = false;
            if (this.bIsMouseOverClose)
            {
                if (this.CloseClick != null)
                {
                    this.CloseClick(this, new EventArgs());
                }
                Hide();
            }
            else
            {
                if (this.bIsMouseOverTitle)
                {
                    if (TitleClick != null)
                    {
                        TitleClick(this, new EventArgs());
                    }
                    Hide();
                }
                else
                {
                    if (this.bIsMouseOverContent)
                    {
                        if (ContentClick != null)
                        {
                            ContentClick(this, new EventArgs());
                        }
                        Hide();
                    }
                }
            }
        }
    }
}
