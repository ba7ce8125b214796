using DSLib.com.lanmeno.dslib.form.common.ctrl;
using DSLib.com.lanmeno.dslib.util;
using System;
using System.ComponentModel;
using System.Globalization;
using System.Threading;
using System.Windows.Forms;

namespace DSLib.com.lanmeno.dslib.form.common
{
    /// <summary>
    /// Start and end of the period a file may be used in. The owner says whether times of day are
    /// chosen, whether a period must be given, and how far ahead it may reach (unit 0 day, 1
    /// month, 2 year; quantity -1 for no limit).
    /// </summary>
    public class DatePanel2 : UserControl
    {
        private DSFormLib dsLib;
        private IDatePanel owner;
        private Thread ownerThread;
        private DateTime applyNow;
        private long startTimeLong;
        private long endTimeLong;

        private IContainer components;
        public CheckBox isLimitDateJC;
        private Label label1;
        private Label label2;
        public DateTimePicker startDate;
        public DateTimePicker startTime;
        public DateTimePicker endDate;
        public DateTimePicker endTime;
        public ToolTip validateTip;

        public DatePanel2()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The period starts today and ends three days later, or at the owner's limit if that is
        /// nearer. Without times, the period runs from the start day's first second to the end
        /// day's last.
        /// </summary>
        public void initPanel(DSFormLib lib, IDatePanel o)
        {
            this.dsLib = lib;
            this.owner = o;

            DateTime now = DateTime.Now;
            applyNow = new DateTime(now.Year, now.Month, now.Day, 0, 0, 0, 0);
            int lmtQty = owner.getLimitQty();
            int lmtUnit = owner.getLimitUnit();

            startDate.MinDate = applyNow;
            endDate.MinDate = applyNow;
            if (lmtQty != -1)
            {
                DateTime max = DateTimePicker.MaximumDateTime;
                try
                {
                    switch (lmtUnit)
                    {
                        case 0:
                            max = now.AddDays(lmtQty);
                            break;
                        case 1:
                            max = now.AddMonths(lmtQty);
                            break;
                        case 2:
                            max = now.AddYears(lmtQty);
                            break;
                    }
                }
                catch (Exception e)
                {
                    dsLib.logException(e);
                }
                if (max > DateTimePicker.MaximumDateTime)
                    max = DateTimePicker.MaximumDateTime;
                startDate.MaxDate = max;
                endDate.MaxDate = max;
            }
            startDate.Value = now;
            startTime.Value = applyNow;
            int days = 3;
            if (lmtQty != -1 && lmtQty < 3 && lmtUnit == 0)
            {
                days = lmtQty;
            }
            endDate.Value = now.AddDays(days);
            endTime.Value = new DateTime(endDate.Value.Year, endDate.Value.Month, endDate.Value.Day, 23, 59, 59, 0);

            startTime.Visible = owner.isShowTime();
            endTime.Visible = owner.isShowTime();
            isLimitDateJC.Visible = !owner.isRequire();
            isLimitDateJC.Checked = owner.isRequire();
            isLimitDateJC_CheckedChanged(null, null);
        }

        public void changeLanguage(CultureInfo info)
        {
            if (ownerThread != null)
            {
                ownerThread.CurrentCulture = info;
                ownerThread.CurrentUICulture = info;
            }
            dsLib.RTLComponent(this);
        }

        private bool isLimitDate()
        {
            return owner.isRequire() || isLimitDateJC.Checked;
        }

        private DateTime getStart()
        {
            if (owner.isShowTime())
                return new DateTime(startDate.Value.Year, startDate.Value.Month, startDate.Value.Day, startTime.Value.Hour, startTime.Value.Minute, startTime.Value.Second);
            return new DateTime(startDate.Value.Year, startDate.Value.Month, startDate.Value.Day, 0, 0, 0);
        }

        private DateTime getEnd()
        {
            if (owner.isShowTime())
                return new DateTime(endDate.Value.Year, endDate.Value.Month, endDate.Value.Day, endTime.Value.Hour, endTime.Value.Minute, endTime.Value.Second);
            return new DateTime(endDate.Value.Year, endDate.Value.Month, endDate.Value.Day, 23, 59, 59);
        }

        /// <summary>
        /// The start may not lie before today and must come before the end; the checked values
        /// are kept for getStartTimeLong and getEndTimeLong. Without a period both stay 0.
        /// </summary>
        public bool checkInput()
        {
            if (!isLimitDate())
            {
                startTimeLong = 0;
                endTimeLong = 0;
                return true;
            }
            DateTime start = getStart();
            DateTime end = getEnd();
            if (start < applyNow)
            {
                string warn = string.Format(dsLib.getResString("InfoMsg_RequestOfflineAgentForm_Msg6"), "\n", applyNow.ToString());
                validateTip.Show(warn, startDate, 0, -65, 5000);
                return false;
            }
            if (start >= end)
            {
                validateTip.Show(dsLib.getResString("InfoMsg_RequestOfflineAgentForm_Msg2"), startDate, 0, -65, 5000);
                return false;
            }
            GUtilCtrl gutil = dsLib.getGUtilCtrl();
            startTimeLong = gutil.convertToCLongTime(start);
            endTimeLong = gutil.convertToCLongTime(end);
            return true;
        }

        public long getStartTimeLong()
        {
            return startTimeLong;
        }

        public long getEndTimeLong()
        {
            return endTimeLong;
        }

        private void isLimitDateJC_CheckedChanged(object sender, EventArgs e)
        {
            bool enabled = isLimitDate();
            startDate.Enabled = enabled;
            startTime.Enabled = enabled;
            endDate.Enabled = enabled;
            endTime.Enabled = enabled;
        }

        private void date_ValueChanged(object sender, EventArgs e)
        {
            validateTip.Hide(startDate);
        }

        private void DatePanel2_Load(object sender, EventArgs e)
        {
            ownerThread = Thread.CurrentThread;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.isLimitDateJC = new System.Windows.Forms.CheckBox();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.startDate = new System.Windows.Forms.DateTimePicker();
            this.startTime = new System.Windows.Forms.DateTimePicker();
            this.endDate = new System.Windows.Forms.DateTimePicker();
            this.endTime = new System.Windows.Forms.DateTimePicker();
            this.validateTip = new System.Windows.Forms.ToolTip(this.components);
            this.SuspendLayout();
            // 
            // isLimitDateJC
            // 
            this.isLimitDateJC.AutoSize = true;
            this.isLimitDateJC.Location = new System.Drawing.Point(6, 62);
            this.isLimitDateJC.Name = "isLimitDateJC";
            this.isLimitDateJC.TabIndex = 0;
            this.isLimitDateJC.Text = "限制使用期間";
            this.isLimitDateJC.UseVisualStyleBackColor = true;
            this.isLimitDateJC.CheckedChanged += new System.EventHandler(this.isLimitDateJC_CheckedChanged);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(6, 10);
            this.label1.Name = "label1";
            this.label1.Text = "開始日期:";
            // 
            // startDate
            // 
            this.startDate.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            this.startDate.Location = new System.Drawing.Point(90, 6);
            this.startDate.Name = "startDate";
            this.startDate.Size = new System.Drawing.Size(150, 22);
            this.startDate.TabIndex = 1;
            this.startDate.ValueChanged += new System.EventHandler(this.date_ValueChanged);
            // 
            // startTime
            // 
            this.startTime.Format = System.Windows.Forms.DateTimePickerFormat.Time;
            this.startTime.Location = new System.Drawing.Point(246, 6);
            this.startTime.Name = "startTime";
            this.startTime.ShowUpDown = true;
            this.startTime.Size = new System.Drawing.Size(100, 22);
            this.startTime.TabIndex = 2;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(6, 38);
            this.label2.Name = "label2";
            this.label2.Text = "結束日期:";
            // 
            // endDate
            // 
            this.endDate.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            this.endDate.Location = new System.Drawing.Point(90, 34);
            this.endDate.Name = "endDate";
            this.endDate.Size = new System.Drawing.Size(150, 22);
            this.endDate.TabIndex = 3;
            this.endDate.ValueChanged += new System.EventHandler(this.date_ValueChanged);
            // 
            // endTime
            // 
            this.endTime.Format = System.Windows.Forms.DateTimePickerFormat.Time;
            this.endTime.Location = new System.Drawing.Point(246, 34);
            this.endTime.Name = "endTime";
            this.endTime.ShowUpDown = true;
            this.endTime.Size = new System.Drawing.Size(100, 22);
            this.endTime.TabIndex = 4;
            // 
            // validateTip
            // 
            this.validateTip.IsBalloon = true;
            // 
            // DatePanel2
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.isLimitDateJC);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.startDate);
            this.Controls.Add(this.startTime);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.endDate);
            this.Controls.Add(this.endTime);
            this.Name = "DatePanel2";
            this.Size = new System.Drawing.Size(360, 90);
            this.Load += new System.EventHandler(this.DatePanel2_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
