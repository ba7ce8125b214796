/*
 * Edits the limits attached to an exchange: an open-count limit, a protection password, a MAC
 * value and a list of selected key files, each switched on by its own checkbox. initPanel must run
 * first, because it creates the shared data model and stores the library that every message lookup
 * uses. Key files come in through the browse dialog or by drag and drop, and both paths hand the
 * file names to FileSelectCtrl with this panel as its IFileSelectOwner. getInputData then copies
 * the checkbox-gated values into the same model instance that already holds the key file list.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.Threading;
using System.Windows.Forms;
using DSLib.com.lanmeno.dslib.form.common.ctrl;
using DSLib.com.lanmeno.dslib.form.common.data;
using DSLib.com.lanmeno.dslib.form.ctrl;

namespace DSLib.com.lanmeno.dslib.form.common
{
    public partial class ExchangeLimitPanel : UserControl, IFileSelectOwner
    {
        public ExchangeLimitPanel()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Set by initPanel; every resource-string lookup and message box goes through it, so those
        /// calls fail if initPanel has not run.
        /// </summary>
        DSFormLib dsLib;
        IExchangeLimitPanel owner;

        /// <summary>
        /// One instance lives for the life of the panel; getInputData fills and returns this same
        /// object, so callers all share its secuFileList.
        /// </summary>
        ExchangeLimitPanel_DataModel dataModel;

        // 初始化
        public void initPanel(DSFormLib lib, IExchangeLimitPanel o)
        {
            dsLib = lib;
            owner = o;

            dataModel = new ExchangeLimitPanel_DataModel();

            // The list view shows dataModel.secuFileList, so adding or removing items in that list
            // followed by BuildList is how the view changes.
            SecuIDListView.SetObjects(dataModel.secuFileList);
            SecuIDListView.BuildList(true);
            // The key group starts disabled to match isHandleSecuID being unchecked; its
            // CheckedChanged handler turns the group on.
            secuIDGroup.Enabled = false;
            // Raising the maximum to int.MaxValue keeps the (int) cast in getInputData from
            // overflowing.
            openTimesNum.Maximum = int.MaxValue;
        }

        private Thread ownerThread;
        private void ExchangeLimitPanel_Load(object sender, EventArgs e)
        {
            // Records the UI thread so that changeLanguage can switch its culture; before Load
            // this stays null and only the resources are reapplied.
            ownerThread = Thread.CurrentThread;
        }

        // 设置语言包
        public void changeLanguage(CultureInfo info)
        {
            if (ownerThread != null)
            {
                ownerThread.CurrentCulture = info;
                ownerThread.CurrentUICulture = info;
            }
            // The resource manager reads the thread's current UI culture, so the culture switch
            // above must come first.
            ComponentResourceManager rm = new ComponentResourceManager(typeof(ExchangeLimitPanel));
            rm.ApplyResources(this, "$this");
            dsLib.ApplyResouce(this, rm);
            dsLib.ApplyResouce(components, rm);
            // The columns and the file dialog are applied one by one because they are not children
            // of this control.
            rm.ApplyResources(secuFileCol, "secuFileCol");
            rm.ApplyResources(secuIDCol, "secuIDCol");
            rm.ApplyResources(secuPathCol, "secuPathCol");
            rm.ApplyResources(browseSecuIDDialog, "browseSecuIDDialog");
            if (SecuIDListView.Enabled)
            {
                SecuIDListView.EmptyListMsg = dsLib.getResString("InfoMsg_ExchangeForm_Msg12");
            }
            else
            {
                SecuIDListView.EmptyListMsg = "";
            }
            // Resources just applied may have changed these states, so they are set again from the
            // checkboxes.
            openTimesNum.Enabled = isOpenTimesCB.Checked;
            secuIDGroup.Enabled = isHandleSecuID.Checked;
            SecuIDListView.BuildList(true);
        }

        // 检测输入是否符合要求
        public bool checkInput()
        {
            if (isSetPassword.Checked && setPasswordTA.Text.Length == 0)
            {
                // The balloon shows 50 pixels above the password box for 5000 ms, and the caller
                // receives false.
                validateTip.Show(dsLib.getResString("InfoMsg_ExchangeForm_Msg13"), setPasswordTA, 0, -50, 5000);
                return false;
            }

            return true;
        }

        // 开关打开次数生效
        private void isOpenTimesCB_CheckedChanged(object sender, EventArgs e)
        {
            openTimesNum.Enabled = isOpenTimesCB.Checked;
        }

        // 开关指定密钥生效
        private void isHandleSecuID_CheckedChanged(object sender, EventArgs e)
        {
            secuIDGroup.Enabled = isHandleSecuID.Checked;
        }

        // 收集输入的限制数据
        public ExchangeLimitPanel_DataModel getInputData()
        {
            // openTimesNum has a minimum of 1, so 0 marks the limit as switched off; for example,
            // unchecked gives 0 and checked with 3 gives 3.
            dataModel.openTimes = isOpenTimesCB.Checked ? ((int)openTimesNum.Value) : 0;

            // Null, rather than the box's text, marks an option that is switched off.
            dataModel.mac = isSetMac.Checked ? setMacTA.Text : null;

            dataModel.password = isSetPassword.Checked ? setPasswordTA.Text : null;

            dataModel.isSecuList = isHandleSecuID.Checked;
            return dataModel;
        }

        // 开关分组显示
        private void isSecuIDGroupCB_CheckedChanged(object sender, EventArgs e)
        {
            SecuIDListView.ShowGroups = isSecuIDGroupCB.Checked;
            SecuIDListView.BuildList(true);
        }

        // 浏览协同密钥
        private void browseSecuIDJB_Click(object sender, EventArgs e)
        {
            if (browseSecuIDDialog.ShowDialog(this) == DialogResult.OK)
            {
                // Fires only on OK; several files may be selected because the dialog allows
                // multiselect.
                new FileSelectCtrl(this, browseSecuIDDialog.FileNames, SecuIDListView).addSelectFileUI();
            }
        }

        // 删除协同密钥
        private void deleteSecuIDJB_Click(object sender, EventArgs e)
        {
            // 列表中无文件
            if (dataModel.secuFileList.Count == 0)
            {
                return;
            }

            if (SecuIDListView.SelectedObjects == null || SecuIDListView.SelectedObjects.Count == 0)
            {
                dsLib.showSystemMsgBox(dsLib.getResString("InfoMsg_DecryptForm_Msg9"));
                return;
            }
            foreach (SecuIDFile f in SecuIDListView.SelectedObjects)
            {
                dataModel.secuFileList.Remove(f);
            }

            // The removals change only the model list, so the view is rebuilt to show them.
            SecuIDListView.BuildList(true);
        }

        // 右键菜单栏
        private void secuIDDeleteFileMI_Click(object sender, EventArgs e)
        {
            deleteSecuIDJB_Click(null, null);
        }

        // 选择全部文件
        private void secuIDSelectAllMI_Click(object sender, EventArgs e)
        {
            SecuIDListView.SelectAll();
        }

        #region 拖拽选择素材文件

        // 开始拖动操作时
        private void SecuIDListView_CanDrop(object sender, BrightIdeasSoftware.OlvDropEventArgs e)
        {
            // Accepts only drags that carry a file-drop list; any other data gets
            // DragDropEffects.None.
            if (e.DataObject != null && e.DataObject is DataObject && ((DataObject)e.DataObject).GetDataPresent(DataFormats.FileDrop))
            {
                e.Effect = DragDropEffects.Move;
                StringCollection fileList = ((DataObject)e.DataObject).GetFileDropList();
                string fileListMsg = "";
                int idx = 0;
                foreach (string file in fileList)
                {
                    // The hint lists at most three paths: with five files, indexes 0 to 2 add a
                    // line each, and at index 3 "..." is added and the loop ends; with exactly
                    // three files no "..." appears.
                    if (idx < 3)
                    {
                        fileListMsg += file.ToString() + "\n";
                    }
                    else
                    {
                        fileListMsg += "...\n";
                        break;
                    }
                    ++idx;
                }
                e.InfoMessage = fileListMsg;
            }
            else
            {
                e.Effect = DragDropEffects.None;
            }
        }

        // 拖动结束
        private void SecuIDListView_Dropped(object sender, BrightIdeasSoftware.OlvDropEventArgs e)
        {
            if (e.DataObject != null && e.DataObject is DataObject && ((DataObject)e.DataObject).GetDataPresent(DataFormats.FileDrop))
            {
                new FileSelectCtrl(this, (string[])((DataObject)e.DataObject).GetData(DataFormats.FileDrop, false), SecuIDListView).addSelectFileUI();
            }
        }

        // Delete键删除选中文件
        private void SecuIDListView_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Delete)
            {
                // Reuses the delete button's logic, including its empty-list and no-selection
                // checks.
                deleteSecuIDJB_Click(sender, null);
            }
        }

        #endregion

        // 协同密钥列表控件生效变化
        private void SecuIDListView_EnabledChanged(object sender, EventArgs e)
        {
            if (SecuIDListView.Enabled)
            {
                // The hint shown for an empty list appears only while the list can be used; this
                // event also fires when the whole secuIDGroup is enabled or disabled.
                SecuIDListView.EmptyListMsg = dsLib.getResString("InfoMsg_ExchangeForm_Msg12");
            }
            else
            {
                SecuIDListView.EmptyListMsg = "";
            }
        }

        // 开关保护密码
        private void isSetPassword_CheckedChanged(object sender, EventArgs e)
        {
            setPasswordTA.Enabled = isSetPassword.Checked;
        }

        // 开关 MAC地址验证功能
        private void isSetMac_CheckedChanged(object sender, EventArgs e)
        {
            setMacTA.Enabled = isSetMac.Checked;
        }

        #region 友方接口

        public DSFormLib getDSLib()
        {
            return dsLib;
        }

        public Form getOwnerForm()
        {
            return owner.getOwnerForm();
        }

        /// <summary>
        /// Appends straight to the model list the view is bound to; the view is not rebuilt here.
        /// </summary>
        public void addRange(List<IData> range)
        {
            dataModel.secuFileList.AddRange(range);
        }

        public void buildList(bool isTrue)
        {

        }

        public IData createDataInstance(string filename)
        {
            return new SecuIDFile(dsLib, owner, filename);
        }

        /// <summary>
        /// Returning true means the file is rejected: it is already listed by full path, it does
        /// not exist, its name does not end in ".key" in any letter case, or getSecuID returns
        /// null. A file named "A.KEY" passes the extension test because the name is lowercased
        /// first.
        /// </summary>
        public bool checkIsInFileList(IData data, WaitingCancelForm wf)
        {
            SecuIDFile secuFile = data as SecuIDFile;

            // 校验文件是否已存在于列表中,同时不添加自身
            foreach (IData d in dataModel.secuFileList)
            {
                if (d.fileInfo.FullName.Equals(secuFile.fileInfo.FullName))
                {
                    return true;
                }
            }

            // 校验文件是否存在
            if (!secuFile.fileInfo.Exists)
            {
                return true;
            }

            // 校验文件是否是协同密钥
            if (!secuFile.fileInfo.FullName.ToLower().EndsWith(".key") || secuFile.getSecuID() == null)
            {
                return true;
            }

            return false;
        }

        public void ownerDoing()
        {

        }

        #endregion

        // 密码盒改变时处理非法字符控制
        private void setPasswordTA_TextChanged(object sender, EventArgs e)
        {
            int j = setPasswordTA.SelectionStart;
            int removeNum = 0;
            bool isChanged = false;
            int removeIndex = -1;

            string input = setPasswordTA.Text;
            // Every ';' and '|' is stripped, and each one removed adds to removeNum so the caret
            // can be moved back.
            while ((removeIndex = input.IndexOf(';')) != -1)
            {
                input = input.Remove(removeIndex, 1);
                isChanged = true;
                removeNum++;
            }
            while ((removeIndex = input.IndexOf('|')) != -1)
            {
                input = input.Remove(removeIndex, 1);
                isChanged = true;
                removeNum++;
            }

            if (isChanged)
            {
                validateTip.Show(dsLib.getResString("Validate_Toolip_Msg2"), setPasswordTA, 60, -50, 5000);
                setPasswordTA.Text = input;
                // For example, "ab;c|" with the caret at 5 becomes "abc" with the caret at 3.
                // Setting Text raises this handler again, but the second pass finds nothing to
                // remove, so it does not repeat.
                setPasswordTA.SelectionStart = j - removeNum;
                setPasswordTA.ScrollToCaret();
            }
        }
    }
}
