/*
 * Shows a borderless, topmost notification popup that grows upward from the bottom edge of the
 * screen's working area, stays for a set time, then shrinks back down and hides. A caller passes
 * text, timings and click handlers to showMsg, which measures the hot rectangles, advances a
 * four-state machine on the UI thread and signals notifyEvent. The background thread begun by
 * start() then steps the animation about every 30 ms through Invoke until the state is hidden
 * again. contentLock keeps text, fonts and rectangles steady while OnPaintBackground draws, and
 * windowLock serialises animation state between showMsgAction, the step loop and
 * SetBackgroundBitmap. The background bitmap must be set before a message is shown, because its
 * scaled height drives every animation step.
 */
using DSShared.com.lanmeno.dsclient.util;
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;


using DSAgent.com.lanmeno.dsclient.debug;
using DSLib.com.lanmeno.dslib.util; // MY TOOL ASSISTANCE METHODS



namespace DSAgent.com.lanmeno.dsclient.agent.form {
    /// <summary>
    /// The popup moves through TaskbarStates: hidden, appearing, visible, disappearing. Mouse
    /// hover, clicks and power events can change that state from the UI thread while the step loop
    /// reads it.
    /// </summary>
    public class ZenraraTaskbarNotifier : Form
    {
        #region Public Variables

        /// <summary>
        /// These two flags, with TitleClickable below, decide whether OnMouseMove treats a region
        /// as a hot zone. A region that is not clickable never gets the hover look and never raises
        /// its click event.
        /// </summary>
        public bool ContentClickable = true;
        public bool CloseClickable = true;

        /// <summary>
        /// When true, hovering the content draws an etched border around RealContentRectangle.
        /// </summary>
        public bool EnableSelectionRectangle = true;

        /// <summary>
        /// Filled only by setDefaultClickHandler and used only by the string overload of showMsg.
        /// They stay null until that call, and a null handler means the click raises nothing.
        /// </summary>
        public EventHandler default_CloseClick;
        public EventHandler default_TitleClick;
        public EventHandler default_ContentClick;

        #endregion

        #region Protected Variables

        /// <summary>
        /// The enum's zero value is hidden, so a new popup starts hidden.
        /// </summary>
        protected ZenraraTaskbarNotifier.TaskbarStates taskbarState;

        /// <summary>
        /// Read again from the form owner on each showMsgAction. It mirrors the close button and
        /// content position, swaps fonts, sets right-to-left text direction and puts the popup in
        /// the bottom-left corner.
        /// </summary>
        protected bool isRTLMode = false;

        /// <summary>
        /// Each refresh passes the previous value to Screen.GetWorkingArea, so the screen holding
        /// most of the last area is the one that is picked.
        /// </summary>
        protected Rectangle WorkAreaRectangle;

        protected string titleText;
        protected string contentText;

        /// <summary>
        /// Layout slots in the background bitmap's own unscaled coordinates. Text is drawn into
        /// them under the paint ScaleTransform, and CalculateMouseRectangles scales them to window
        /// pixels.
        /// </summary>
        public Rectangle TitleRectangle;
        public Rectangle ContentRectangle;

        /// <summary>
        /// Hit-test rectangles in window pixels, sized to the measured text rather than to the
        /// whole slot.
        /// </summary>
        protected Rectangle RealTitleRectangle;
        protected Rectangle RealContentRectangle;

        public bool TitleClickable = false;

        protected Bitmap BackgroundBitmap;
        /// <summary>
        /// The popup's full size in window pixels: the image size times winFormScale, not the
        /// image's own size.
        /// </summary>
        protected int BackgroundBitmap_Width;
        protected int BackgroundBitmap_Height;

        /// <summary>
        /// The close image is a horizontal strip of three equal frames: normal, hover and pressed.
        /// </summary>
        protected Bitmap CloseBitmap;
        protected Point CloseBitmapLocation;
        /// <summary>
        /// The configured position. CloseBitmapLocation is derived from it and is mirrored in
        /// right-to-left mode, so this copy keeps the value to mirror from.
        /// </summary>
        protected Point CloseBitmapLocation_Setting;
        protected Size CloseBitmapSize;
        /// <summary>
        /// The close button hit area, scaled to window pixels by adjustRectangle.
        /// </summary>
        protected Rectangle RealCloseBitmapRectangle;


        // Event variables
        protected bool bIsMouseOverPopup;
        /// <summary>
        /// OnMouseMove keeps at most one of the close, content and title flags true at a time, and
        /// OnMouseLeave clears all of them.
        /// </summary>
        protected bool bIsMouseOverClose;
        protected bool bIsMouseOverContent;
        protected bool bIsMouseOverTitle;
        protected bool bIsMouseDown;

        protected Color normalTitleColor = Color.FromArgb(255, 255, 255);
        protected Color hoverTitleColor = Color.FromArgb(255, 255, 255);
        protected Color normalContentColor = Color.FromArgb(255, 255, 255);
        protected Color hoverContentColor = Color.FromArgb(255, 255, 255);

        /// <summary>
        /// The four active fonts are replaced on every message by either the _fa set or the _other
        /// set, depending on the right-to-left flag. Pixel units let the paint ScaleTransform size
        /// them along with the bitmap.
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

        // For animating the window
        protected int nIncrementShow;
        protected int nIncrementHide;
        protected int nShowTimes;

        #endregion


        #region Constructors and Destructor

        public ZenraraTaskbarNotifier() {
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            // The DPI factor used throughout to turn bitmap coordinates into window pixels.
            winFormScale = HighDpiHelper.GetDpiScale(this);

            // The border style will be set to none at design time this
            // way the form can be seen easily and not just a line
            FormBorderStyle = FormBorderStyle.None;

            // Start minimized so the window is created without
            // being seen on the screen
            WindowState = FormWindowState.Minimized;

            // Force the creation of the form so no flickering occurs
            // when the window is animating for the first time
            this.Show();
            // Showing and hiding once creates the native handle. Handle and Invoke in
            // showMsgAction need it to exist before the first message.
            base.Hide();

            // Restore the Window State to its original value
            WindowState = FormWindowState.Normal;

            // We do not want the window title in the taskbar
            // just a popup window. Keep this true if you have 
            // an existing window where you want to popup the 
            // notification window
            ShowInTaskbar = false;

            // The window style is topmost (HWND_TOPMOST)
            TopMost = true;

            // Minimize and Maximize buttons are not required
            MaximizeBox = false;
            MinimizeBox = false;
            ControlBox = false;
            // Changing ShowInTaskbar made a new native window, which Mono shows: hidden here.
            Hide();

            // On suspend or resume the popup is hidden; see OnPowerChange.
            Microsoft.Win32.SystemEvents.PowerModeChanged += new Microsoft.Win32.PowerModeChangedEventHandler(OnPowerChange);
        }

        /// <summary>
        /// Both cases call Hide, which sets the state to hidden, so any running step loop ends
        /// after its current pass.
        /// </summary>
        private void OnPowerChange(object s, Microsoft.Win32.PowerModeChangedEventArgs e)
        {
            switch (e.Mode)
            {
                case Microsoft.Win32.PowerModes.Resume:
                    WorkAreaRectangle = Screen.GetWorkingArea(WorkAreaRectangle);
                    // Place the window just below the bottom of the working area
                    SetBounds(getSetBounds_X(), WorkAreaRectangle.Bottom, BackgroundBitmap_Width, BackgroundBitmap_Height);
                    DebugConsole.debug("[DSAgent] ZenraraTaskbarNotifier - PowerModes.Resume: " + WorkAreaRectangle.Width + ", " + WorkAreaRectangle.Height);
                    Logger.getInstance().logMsg("[DSAgent] ZenraraTaskbarNotifier - PowerModes.Resume: " + WorkAreaRectangle.Width + ", " + WorkAreaRectangle.Height);
                    Hide();
                    break;

                case Microsoft.Win32.PowerModes.Suspend:
                    WorkAreaRectangle = Screen.GetWorkingArea(WorkAreaRectangle);
                    Logger.getInstance().logMsg("[DSAgent] ZenraraTaskbarNotifier - PowerModes.Suspend: " + WorkAreaRectangle.Width + ", " + WorkAreaRectangle.Height);
                    Hide();
                    break;
            }
        }

        private void ZenraraTaskbarNotifier_Shown(object sender, EventArgs e) {
            // When the popup is not the foreground window, its state is toggled minimized and back
            // to normal before Activate is called.
            if (Handle != NativeMethods.GetForegroundWindow()) {
                WindowState = FormWindowState.Minimized;
                WindowState = FormWindowState.Normal;
            }
            Activate(); // ensure window gets activated and receives mouse-clicks and mouse-down/up sequences that we rely upon for the balloon close/clicking
        }

        #endregion

        #region Public Delegates

        /// <summary>
        /// Same signature as EventHandler, so setDefaultClickHandler can wrap each one through its
        /// Invoke method.
        /// </summary>
        public delegate void SelfCloseClick(object obj, EventArgs ea);
        public delegate void SelfTitleClick(object obj, EventArgs ea);
        public delegate void SelfContentClick(object obj, EventArgs ea);

        #endregion

        #region Events

        public event EventHandler CloseClick;
        public event EventHandler TitleClick;
        public event EventHandler ContentClick;

        #endregion


        #region Public Methodes

        // To set the default handlers for Self, 
        // some handlers can pass specially
        public void setDefaultClickHandler(SelfCloseClick scc, SelfTitleClick stc, SelfContentClick sccc) {
            // All three delegates must be non-null, since each is wrapped through its Invoke
            // method.
            default_CloseClick = new EventHandler(scc.Invoke);
            default_TitleClick = new EventHandler(stc.Invoke);
            default_ContentClick = new EventHandler(sccc.Invoke);
        }


        // To ShowSelfMessage from taskbarNotifierMessage object
        public void showMsg(TaskbarNotifierMsg msg, int toShow, int toSay, int toHide) {
            // Uses the message's own click handlers instead of the defaults.
            showMsgAction(msg.getTitle(), msg.getContent(),
                toShow, toSay, toHide,
                 msg.msgCloseClick, msg.msgTitleClick, msg.msgContentClick);
        }

        // To ShowSelfMessage with the default click handlers
        public void showMsg(string title, string content, int toShow, int toStay, int toHide) {
            showMsgAction(title, content,
            toShow, toStay, toHide,
             default_CloseClick, default_TitleClick, default_ContentClick);
        }

        /// <summary>
        /// The length of one animation step. It is also the divisor that turns the toShow, toStay
        /// and toHide milliseconds into step counts.
        /// </summary>
        private int showSpeed = 30;   // 30 mseconds
        // For delaying the disappearance of the window.
        private int visibleTime = 0;

        private DateTime startShow = DateTime.Now;
        private DateTime endShow = DateTime.Now;

        /// <summary>
        /// contentLock pairs showMsgAction's text, font and rectangle updates with painting.
        /// windowLock pairs the animation state with the step loop and the bitmap setters.
        /// </summary>
        private object contentLock = new object();
        private object windowLock = new object();

        private float winFormScale = 1f;

        /// <summary>
        /// Example: a work area whose right edge is at 1920 and a popup 300 wide give x = 1920 -
        /// 300 - 17 = 1603. In right-to-left mode the popup sits 17 px from the screen's left
        /// instead.
        /// </summary>
        protected int getSetBounds_X() {
            if (isRTLMode) {
                return 17; //left bottom corner
            }
            return WorkAreaRectangle.Right - BackgroundBitmap_Width - 17; // right bottom corner
        }

        /// <summary>
        /// Computes the close button's position in unscaled bitmap coordinates, then scales it for
        /// hit-testing. CloseBitmapLocation stays unscaled because DrawCloseButton draws under the
        /// ScaleTransform.
        /// </summary>
        protected void adjustRectangle() {
            if (isRTLMode) {
                // Mirrors the x position. For example, width 450 at scale 1.5 is 300 unscaled; a
                // setting X of 10 with a 16-wide button gives 300 - 10 - 16 = 274.
                int x_ = (int)(BackgroundBitmap_Width / winFormScale) - CloseBitmapLocation_Setting.X - CloseBitmapSize.Width;
                CloseBitmapLocation = new Point(x_, CloseBitmapLocation_Setting.Y);
            } else {
                CloseBitmapLocation = CloseBitmapLocation_Setting;
            }
            RealCloseBitmapRectangle = new Rectangle(CloseBitmapLocation, CloseBitmapSize);

            RealCloseBitmapRectangle = HighDpiHelper.ScaleRectangle(RealCloseBitmapRectangle, winFormScale);
        }

        // To ShowSelfMessage the popup window from your application.
        // Parameters:
        //   toShow -- define the time to show the message
        //   toStay -- define the time to let the message stay
        //   toHide -- define the time to hide burst
        protected void showMsgAction(string title, string content,
            int toShow, int toStay, int toHide,
            EventHandler scc, EventHandler stc, EventHandler sccc
        ) {
            // Content changes happen under contentLock, so a paint never sees new text measured
            // with old fonts. The lock is released before Invoke, so a paint on the UI thread can
            // still run.
            lock (contentLock) {
                // The right-to-left mode comes from the owner form on every call, so each message
                // follows that owner's current direction.
                isRTLMode = GUICtrl.getInstance().dsFormLib.getFormOwner().isRightToLeft();

                if (isRTLMode) {
                    normalTitleFont = normalTitleFont_fa;
                    hoverTitleFont = hoverTitleFont_fa;
                    normalContentFont = normalContentFont_fa;
                    hoverContentFont = hoverContentFont_fa;
                } else {
                    normalTitleFont = normalTitleFont_other;
                    hoverTitleFont = hoverTitleFont_other;
                    normalContentFont = normalContentFont_other;
                    hoverContentFont = hoverContentFont_other;
                }

                CloseClick = scc;
                TitleClick = stc;
                ContentClick = sccc;

                // Retrieves the size of the working area excluding taskbars, docked windows, and docked tool bars.
                WorkAreaRectangle = Screen.GetWorkingArea(WorkAreaRectangle);

                titleText = title;
                contentText = content;

                // Runs after the text, fonts and right-to-left flag are set, because the hot
                // rectangles are measured and mirrored with them.
                adjustRectangle();

                // Calculate the necessary rectangles that will be "hot" and react on mouse events
                CalculateMouseRectangles();
            }

            // Invoke runs the state change on the UI thread and blocks until it finishes. This
            // also keeps it from overlapping one step of runTaskbarMsg, which holds the same lock.
            this.Invoke((MethodInvoker)delegate {
            lock (windowLock) {
                // Calculate the number of times the popup window will increment
                int showingTimes = toShow / showSpeed;
                nIncrementShow = BackgroundBitmap_Height / showingTimes;

                showingTimes = toHide / showSpeed;
                nIncrementHide = BackgroundBitmap_Height / showingTimes;

                // This is the number of times the popup will be visible
                // before disappearing....
                nShowTimes = toStay / showSpeed;

                // A new message starts growing from hidden, only repaints while appearing,
                // restarts the stay timer while visible, and jumps back to full height while
                // disappearing.
                switch (taskbarState) {
                    case TaskbarStates.hidden:
                        // Locate Window 1 pixel below the bottom right corner
                        // Y-axes coordinate starts from upper left corner thus we
                        // are subtracting it from the Bottom of the working area. 
                        SetBounds(getSetBounds_X(), WorkAreaRectangle.Bottom - 1,
                            BackgroundBitmap_Width, 0);

                        ShowWindow(Handle, 1); // 1==SW_SHOWNORMAL
                        taskbarState = TaskbarStates.appearing;
                        break;

                    case TaskbarStates.appearing:
                        Refresh();
                        break;

                    case TaskbarStates.visible:
                        // We need to stay a little longer now...
                        visibleTime = 0;
                        startShow = DateTime.Now;
                        Refresh();
                        break;

                    case TaskbarStates.disappearing:
                        taskbarState = TaskbarStates.visible;
                        // Full height with the top one pixel above the bottom, the same final
                        // position the appearing step snaps to.
                        SetBounds(getSetBounds_X(),
                            WorkAreaRectangle.Bottom - BackgroundBitmap_Height - 1,
                            BackgroundBitmap_Width, BackgroundBitmap_Height);
                        visibleTime = 0;
                        startShow = DateTime.Now;
                        Refresh();
                        break;
                }
            }
            });

            notifyEvent.Set(); // when message is shown, ensure timer is run for it to disappear when its due.
        }

        /// <summary>
        /// Declared without override, so it replaces Form.Hide only for calls made through this
        /// class's type. Setting the state to hidden is what ends runTaskbarMsg's loop.
        /// </summary>
        public void Hide() {
            taskbarState = TaskbarStates.hidden;
            base.Hide();
            // 0 is SW_HIDE: the window that ShowWindow showed is hidden the same way (Mono's form
            // does not know it was shown, so base.Hide leaves it on screen).
            ShowWindow(Handle, 0);
        }
        #endregion Hide

        #region run
        public void start() {
            isWork = true;
            threadInstance = new Thread(run);
            // A background thread, so it does not keep the process alive.
            threadInstance.IsBackground = true;
            threadInstance.Start();
        }
        /// <summary>
        /// Setting the event wakes whichever wait the thread is in, so it sees isWork as false
        /// without waiting out the timeout.
        /// </summary>
        public void stop() {
            isWork = false;
            notifyEvent.Set();
        }
        private bool isWork = true;
        /// <summary>
        /// Auto-reset: each Set releases one wait. showMsgAction sets it to start the animation.
        /// Inside runTaskbarMsg it also serves as an interruptible 30 ms pause, so a Set there only
        /// shortens one step.
        /// </summary>
        public AutoResetEvent notifyEvent = new AutoResetEvent(false);
        public void run() {
            bool IsOk = false;
            while (isWork) {
                // Waits up to 10 seconds for a signal. On a timeout the loop only checks isWork
                // again, so the animation starts only when it is signalled.
                IsOk = notifyEvent.WaitOne(10000);
                if (!(isWork && IsOk)) continue;
                if (taskbarState != TaskbarStates.hidden) {
                    runTaskbarMsg();
                }
            }
        }

        private Thread threadInstance;

        /// <summary>
        /// Each pass marshals one animation step to the UI thread under windowLock, then pauses for
        /// showSpeed. It returns once the state is hidden or stop() has cleared isWork.
        /// </summary>
        public void runTaskbarMsg() {
            while (isWork && taskbarState != TaskbarStates.hidden) {
                this.Invoke((MethodInvoker)delegate {
                lock (windowLock) {
                    switch (taskbarState) {
                        case TaskbarStates.appearing:
                            // newX is the new top edge. Raising the top and adding the same height
                            // keeps the bottom edge fixed.
                            int newX = this.Top - nIncrementShow;
                            int newHeight = this.Height + nIncrementShow;

                            // Clamps the last step. For example, with height 150 and 9 px steps,
                            // heights go 9, 18 and on to 144; the next would be 153, so the popup
                            // snaps to full height and starts its visible phase.
                            if (newHeight >= BackgroundBitmap_Height) {
                                newHeight = BackgroundBitmap_Height;
                                newX = WorkAreaRectangle.Bottom - BackgroundBitmap_Height - 1;
                                this.Height = BackgroundBitmap_Height;
                                taskbarState = TaskbarStates.visible;
                                visibleTime = 0;
                                startShow = DateTime.Now;
                            }

                            SetBounds(this.Left, newX, this.Width, newHeight);
                            break;

                        case TaskbarStates.visible:
                            // Hovering keeps restarting the stay timer, so the popup never leaves
                            // while the mouse is over it.
                            if (bIsMouseOverPopup) {
                                visibleTime = 0;
                                startShow = DateTime.Now;
                            } else {
                                endShow = DateTime.Now;
                                TimeSpan ts = endShow.Subtract(startShow);
                                // For example, with nShowTimes at 100, the popup starts
                                // disappearing after 3000 ms, or after more than 100 counted
                                // steps, whichever comes first.
                                if (visibleTime > nShowTimes ||
                                    ts.TotalMilliseconds > (nShowTimes * showSpeed)
                                ) {
                                    taskbarState = TaskbarStates.disappearing;
                                }

                                visibleTime++;
                            }
                            break;

                        case TaskbarStates.disappearing:
                            // Hovering while it shrinks turns it back to appearing, which grows it
                            // again from its current height.
                            if (bIsMouseOverPopup) {
                                taskbarState = TaskbarStates.appearing;
                                break;
                            }

                            // The top plus the height stays one pixel above the working area's
                            // bottom. So once the top reaches the bottom, the height would have
                            // gone below zero, and it is clamped to 0.
                            int newX_ = this.Top + nIncrementHide;
                            int newHeight_ = this.Height - nIncrementHide;

                            // check if We have reached the bottom of the screen.
                            if (newX_ >= WorkAreaRectangle.Bottom) {
                                newX_ = WorkAreaRectangle.Bottom - 1;
                                newHeight_ = 0;
                            }

                            SetBounds(this.Left, newX_, this.Width, newHeight_);

                            // Reaching zero height hides the popup and sets the state to hidden,
                            // which ends the loop.
                            if (newHeight_ == 0) {
                                Hide();
                            }

                            break;
                    }

                } // lock
                });

                // Paces the steps at showSpeed; a Set from showMsgAction or stop() ends the pause
                // early.
                notifyEvent.WaitOne(showSpeed);
            } // while
        }

        #endregion

        #region Protected Methodes

        /// <summary>
        /// Measures the text with the hover fonts, limited to each slot's width, in unscaled units.
        /// It then scales both sizes and slots by winFormScale, so the hot rectangles match window
        /// pixels as seen by the mouse handlers.
        /// </summary>
        protected void CalculateMouseRectangles() {
            Graphics g = CreateGraphics();

            StringFormat stringFormat = new StringFormat();
            stringFormat.Alignment = StringAlignment.Center;
            stringFormat.LineAlignment = StringAlignment.Center;
            stringFormat.FormatFlags = StringFormatFlags.MeasureTrailingSpaces;

            SizeF titleSize = g.MeasureString(titleText, hoverTitleFont, TitleRectangle.Width, stringFormat);
            SizeF contentSize = g.MeasureString(contentText, hoverContentFont, ContentRectangle.Width, stringFormat);

            titleSize = HighDpiHelper.ScaleSize(titleSize, winFormScale); //winFormScale
            contentSize = HighDpiHelper.ScaleSize(contentSize, winFormScale);

            g.Dispose();

            Rectangle tmpTitleRect_ = HighDpiHelper.ScaleRectangle(TitleRectangle, winFormScale);

            // Text taller than its slot is clipped to the slot height. The title keeps its slot's
            // left edge, while the content keeps its near edge and is centred vertically below.
            if (titleSize.Height > tmpTitleRect_.Height) {
                RealTitleRectangle = new Rectangle(
                    tmpTitleRect_.Left,
                    tmpTitleRect_.Top,
                    tmpTitleRect_.Width,
                    tmpTitleRect_.Height
                    );
            } else {
                RealTitleRectangle = new Rectangle(
                    tmpTitleRect_.Left,
                    tmpTitleRect_.Top,
                    (int)titleSize.Width,
                    (int)titleSize.Height
                    );
            }

            // Adds 2 px above and below the title's hot area, making it 4 px taller.
            RealTitleRectangle.Inflate(0, 2);

            Rectangle tmpContentRect_ = HighDpiHelper.ScaleRectangle(ContentRectangle, winFormScale);
            // In right-to-left mode the content's hot area is aligned to the slot's right edge
            // instead of its left.
            int contentLeft = isRTLMode ? tmpContentRect_.Right - (int)contentSize.Width : tmpContentRect_.Left;

            if (contentSize.Height > tmpContentRect_.Height) {
                RealContentRectangle = new Rectangle(
                        contentLeft,
                        tmpContentRect_.Top,
                        (int)contentSize.Width,
                        tmpContentRect_.Height
                    );
            } else {
                // This centres the measured text vertically in its slot, at its near edge. For
                // example, a 200x60 slot with 150x20 text gives a vertical offset of 20.
                RealContentRectangle = new Rectangle(
                        contentLeft,
                        (tmpContentRect_.Height - (int)contentSize.Height) / 2 + tmpContentRect_.Top,
                        (int)contentSize.Width,
                        (int)contentSize.Height
                );
            }

            // Adds the same 2 px margin above and below as the title.
            RealContentRectangle.Inflate(0, 2);
        }

        /// <summary>
        /// Builds a region from every pixel that differs from transparencyColor, one row at a time.
        /// Each run of such pixels becomes a 1-pixel-tall rectangle; for example, pixels 3 to 7 in
        /// a row give Rectangle(3, y, 5, 1).
        /// </summary>
        protected Region BitmapToRegion(Bitmap bitmap, Color transparencyColor) {
            if (bitmap == null) {
                throw new ArgumentNullException("Bitmap", "Bitmap cannot be null!");
            }

            int height = bitmap.Height;
            int width = bitmap.Width;

            GraphicsPath path = new GraphicsPath();

            for (int y = 0; y < height; y++) {
                for (int x = 0; x < width; x++) {
                    if (bitmap.GetPixel(x, y) != transparencyColor) {
                        int x0 = x;

                        // Extends the run up to the next transparent pixel or the row's end. The
                        // outer loop's ++x then steps past that transparent pixel.
                        while ((x < width) && (bitmap.GetPixel(x, y) != transparencyColor)) {
                            ++x;
                        }

                        path.AddRectangle(new Rectangle(x0, y, x - x0, 1));
                    }
                }
            }

            Region region = new Region(path);
            path.Dispose();
            return region;
        }

        #endregion

        #region Functions for Drawing popup Window

        /// <summary>
        /// Sizes the form to the image times winFormScale and records that size for the animation
        /// and painting. The bitmap keeps its own resolution, and OnPaintBackground stretches it to
        /// this size.
        /// </summary>
        public void SetBackgroundBitmap(string strFilename, Color transparencyColor) {
            lock (windowLock) {
                BackgroundBitmap = new Bitmap(strFilename);

                Width = (int)(BackgroundBitmap.Width * winFormScale);
                Height = (int)(BackgroundBitmap.Height * winFormScale);

                BackgroundBitmap_Width = Width;
                BackgroundBitmap_Height = Height;
            }
        }

        //
        public void SetBackgroundBitmap(Image image, Color transparencyColor) {
            // Same as the file-name overload but copies an Image. It holds the same lock because
            // runTaskbarMsg reads these sizes.
            lock (windowLock) {
                BackgroundBitmap = new Bitmap(image);

                Width = (int)(BackgroundBitmap.Width * winFormScale);
                Height = (int)(BackgroundBitmap.Height * winFormScale);

                BackgroundBitmap_Width = Width;
                BackgroundBitmap_Height = Height;

            }
        }

        /// <summary>
        /// Each frame is a third of the strip's width; for example, a 48x16 strip gives 16x16
        /// frames. The position is stored as the setting, and adjustRectangle mirrors it per
        /// message.
        /// </summary>
        public void SetCloseBitmap(string strFilename, Color transparencyColor, Point position) {
            CloseBitmap = new Bitmap(strFilename);
            CloseBitmap.MakeTransparent(transparencyColor);
            CloseBitmapSize = new Size(CloseBitmap.Width / 3, CloseBitmap.Height);
            CloseBitmapLocation = position;
            CloseBitmapLocation_Setting = position;
        }

        public void SetCloseBitmap(Image image, Color transparencyColor, Point position) {
            CloseBitmap = new Bitmap(image);
            CloseBitmap.MakeTransparent(transparencyColor);
            CloseBitmapSize = new Size(CloseBitmap.Width / 3, CloseBitmap.Height);
            CloseBitmapLocation = position;
            CloseBitmapLocation_Setting = position;
        }

        /// <summary>
        /// Picks the pressed frame when the mouse is down over the button, the hover frame when it
        /// is only over it, and the normal frame otherwise. The frame is drawn at
        /// CloseBitmapLocation in unscaled coordinates.
        /// </summary>
        protected void DrawCloseButton(Graphics grfx) {
            // Draws the close button onto the window
            if (CloseBitmap != null) {
                Rectangle rect;

                rect = new Rectangle(CloseBitmapLocation, CloseBitmapSize); // position on back panel


                // 根据各种情况判断绘制的位置
                Rectangle drawRect;

                if (bIsMouseOverClose) {
                    if (bIsMouseDown) {
                        drawRect = new Rectangle(new Point(CloseBitmapSize.Width * 2, 0), CloseBitmapSize);
                    } else {
                        drawRect = new Rectangle(new Point(CloseBitmapSize.Width, 0), CloseBitmapSize);
                    }
                } else {
                    drawRect = new Rectangle(new Point(0, 0), CloseBitmapSize);
                }

                grfx.DrawImage(CloseBitmap, rect, drawRect, GraphicsUnit.Pixel);
            }
        }

        /// <summary>
        /// Draws the title on one line, trimmed with an ellipsis, and lets the content wrap at word
        /// boundaries. Both use the hover or normal font and color for their region, and follow the
        /// right-to-left flag.
        /// </summary>
        protected void DrawText(Graphics grfx) {
            if (titleText != null && titleText.Length > 0) {
                StringFormat stringFormat = new StringFormat();
                stringFormat.LineAlignment = StringAlignment.Center;
                stringFormat.FormatFlags = (StringFormatFlags.NoWrap | (isRTLMode ? StringFormatFlags.DirectionRightToLeft : 0));
                stringFormat.Trimming = StringTrimming.EllipsisCharacter;
                if (bIsMouseOverTitle) {
                    grfx.DrawString(titleText, hoverTitleFont,
                        new SolidBrush(hoverTitleColor), TitleRectangle, stringFormat);
                } else {
                    grfx.DrawString(titleText, normalTitleFont,
                        new SolidBrush(normalTitleColor), TitleRectangle, stringFormat);
                }
            }
            if (contentText != null && contentText.Length > 0) {
                StringFormat stringFormat = new StringFormat();
                stringFormat.LineAlignment = StringAlignment.Center;
                stringFormat.FormatFlags = (StringFormatFlags.MeasureTrailingSpaces | (isRTLMode ? StringFormatFlags.DirectionRightToLeft : 0));
                stringFormat.Trimming = StringTrimming.Word;

                if (bIsMouseOverContent) {
                    grfx.DrawString(contentText, hoverContentFont,
                        new SolidBrush(hoverContentColor), ContentRectangle, stringFormat);
                    if (EnableSelectionRectangle) {
                        ControlPaint.DrawBorder3D(grfx, RealContentRectangle,
                            Border3DStyle.Etched, Border3DSide.Left | Border3DSide.Top | Border3DSide.Right | Border3DSide.Bottom);
                    }
                } else {
                    grfx.DrawString(contentText, normalContentFont,
                        new SolidBrush(normalContentColor), ContentRectangle, stringFormat);
                }
            }
        }

        #endregion

        #region Overridden Methodes

        /// <summary>
        /// Paints the whole window into an offscreen bitmap of the scaled size, then copies it in
        /// one draw. The background is stretched to full size first, and then ScaleTransform lets
        /// the close button and text be drawn in bitmap coordinates. Any exception is logged
        /// instead of thrown.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs pea) {
            lock (contentLock) {
                try {
                    Graphics grfx = pea.Graphics;
                    grfx.PageUnit = GraphicsUnit.Pixel;

                    Graphics grfx2;
                    Bitmap windowBitmap = new Bitmap(BackgroundBitmap_Width, BackgroundBitmap_Height);
                    grfx2 = Graphics.FromImage(windowBitmap);
                    grfx2.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                    grfx2.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
                    grfx2.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;
                    grfx2.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;

                    if (BackgroundBitmap != null) {
                        grfx2.DrawImage(BackgroundBitmap, 0, 0, BackgroundBitmap_Width, BackgroundBitmap_Height);
                    }

                    // Applied after the background is drawn, because the background is already
                    // drawn at its scaled size.
                    grfx2.ScaleTransform(winFormScale, winFormScale);


                    DrawCloseButton(grfx2);
                    DrawText(grfx2);

                    grfx.DrawImage(windowBitmap, 0, 0);
                    grfx2.Dispose();
                    windowBitmap.Dispose();
                } catch (Exception e) {
                    Logger.getInstance().logException(e);
                }
            }
        }

        /// <summary>
        /// bIsMouseOverPopup pauses the stay timer and reverses a disappearing popup in
        /// runTaskbarMsg.
        /// </summary>
        protected override void OnMouseEnter(EventArgs ea) {
            base.OnMouseEnter(ea);
            bIsMouseOverPopup = true;
            Refresh();
        }

        protected override void OnMouseLeave(EventArgs ea) {
            base.OnMouseLeave(ea);
            bIsMouseOverPopup = false;
            bIsMouseOverClose = false;
            bIsMouseOverTitle = false;
            bIsMouseOverContent = false;

            Refresh();
        }

        /// <summary>
        /// Hit tests run in priority order: close, then content, then title. The window repaints
        /// only when the hot zone changes, not on every move.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs mea) {
            base.OnMouseMove(mea);
            bool hotZoneChanged = false;

            if (RealCloseBitmapRectangle.Contains(new Point(mea.X, mea.Y))
                && CloseClickable) {
                if (!bIsMouseOverClose) {
                    bIsMouseOverClose = true;
                    bIsMouseOverTitle = false;
                    bIsMouseOverContent = false;
                    Cursor = Cursors.Hand;
                    hotZoneChanged = true;
                }
            }
            else if (RealContentRectangle.Contains(new Point(mea.X, mea.Y))
                && ContentClickable) {
                if (!bIsMouseOverContent) {
                    bIsMouseOverClose = false;
                    bIsMouseOverTitle = false;
                    bIsMouseOverContent = true;
                    Cursor = Cursors.Hand;
                    hotZoneChanged = true;
                }
            }
            else if (RealTitleRectangle.Contains(new Point(mea.X, mea.Y))
                && TitleClickable) {
                if (!bIsMouseOverTitle) {
                    bIsMouseOverClose = false;
                    bIsMouseOverTitle = true;
                    bIsMouseOverContent = false;
                    Cursor = Cursors.Hand;
                    hotZoneChanged = true;
                }
            } else {
                if (bIsMouseOverClose || bIsMouseOverTitle || bIsMouseOverContent) {
                    hotZoneChanged = true;
                }
                bIsMouseOverClose = false;
                bIsMouseOverTitle = false;
                bIsMouseOverContent = false;
                Cursor = Cursors.Default;
            }

            if (hotZoneChanged) {
                Refresh();
            }
        }

        /// <summary>
        /// Only the close button has a pressed look, so only that case needs a repaint.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs mea) {
            base.OnMouseDown(mea);
            bIsMouseDown = true;

            if (bIsMouseOverClose) {
                Refresh();
            }
        }

        protected override void OnMouseUp(MouseEventArgs mea) {
            base.OnMouseUp(mea);
            bIsMouseDown = false;

            // The close button hides the popup before raising CloseClick. Title and content clicks
            // leave it on screen for their handlers.
            if (bIsMouseOverClose) {
                Hide();
                if (CloseClick != null) {
                    CloseClick(this, new EventArgs());
                }
            }
            else if (bIsMouseOverTitle) {
                if (TitleClick != null) {
                    TitleClick(this, new EventArgs());
                }
            }
            else if (bIsMouseOverContent) {
                if (ContentClick != null) {
                    ContentClick(this, new EventArgs());
                }
            }
        }

        #endregion

        #region Flags

        /// <summary>
        /// hidden is 0, so it is the default state. A new message moves disappearing back to
        /// visible, and hover moves disappearing back to appearing.
        /// </summary>
        public enum TaskbarStates {
            hidden = 0,
            appearing,
            visible,
            disappearing
        }

        #endregion

        #region DLL Involved Constants and Imports

        /// <summary>
        /// Win32 ShowWindow, called with 1 to show the popup and 0 to hide it.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "ShowWindow")]
        private static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);

        #endregion
        
    }
}
