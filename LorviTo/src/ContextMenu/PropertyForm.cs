/*
 * Fills a read-only properties dialog for one protected file. Load runs only when Filename is set.
 * It reads the raw header through DSCoreAPI, parses it into a DTFileHeader, adds name, type,
 * method and sizes to the general list and fills the watermark tab. It then branches on
 * PayloadType to add format-specific rows and role entries. Role names come from D_InterfaceBroker
 * and feed both the plain secuListView and the check-box dataListView1; when any non-first role
 * has nonzero permissions, secuPage2 replaces secuPage1. Any exception in Load is logged, and rows
 * already added stay in place.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Collections;
using System.Globalization;
using System.IO;
using DSLib.com.lanmeno.dslib.form.ctrl;
using LorviTo.ContextMenu.watermark;
using MINOZA.Headers;

namespace LorviTo.ContextMenu
{
    public partial class PropertyForm : Form
    {
        /// <summary>
        /// Supplies the localized captions and values; Load overwrites the designer's captions with
        /// these strings.
        /// </summary>
        private PropertyFomLang mLang = new PropertyFomLang();

        /// <summary>
        /// Path of the file to describe; it must be set before the form loads, or Load returns at
        /// once and the lists stay empty.
        /// </summary>
        string mFilename = null;
        /// <summary>
        /// When true, Load adds a raw ArchiveId row to the general list.
        /// </summary>
        bool mDebugMode = false;

        /// <summary>
        /// Row object for dataListView1. The designer binds each column's AspectName to a method
        /// here (GetName, IsReadOnly, IsCopyPaste, IsPrint, IsSnapshot, IsWatermark), so renaming a
        /// method breaks that column's binding. Each Is method tests one bit of the permission mask
        /// passed to the constructor.
        /// </summary>
        private class RoleListViewItem
        {
            /// <summary>
            /// Single-bit flags tested against mACL; for example a mask of 0x1300 has
            /// ACL_COPY_PASTE, ACL_PRINT and ACL_DISPLAY_WATERMARK set.
            /// </summary>
            private const int ACL_COPY_PASTE = 0x100;
            private const int ACL_PRINT = 0x200;
            private const int ACL_SNAPSHOT = 0x400;
            private const int ACL_COPY_PASTE_ALL = 0x800;
            private const int ACL_DISPLAY_WATERMARK = 0x1000;
            private const int ACL_SAVE_AS = 0x2000;
            private const int ACL_UM_SAVE = 0x4000;

            private bool mIsGroup;
            private string mName;
            /// <summary>
            /// Permissions value taken from the header entry, stored as given.
            /// </summary>
            private int mACL;

            public RoleListViewItem(bool is_group, string name, int acl)
            {
                mIsGroup = is_group;
                mName = name;
                mACL = acl;
            }

            /// <summary>
            /// Read by NameCol's ImageGetter to choose the group or user icon.
            /// </summary>
            public bool IsGroup
            {
                get { return mIsGroup; }
            }

            public string GetName()
            {
                return mName;
            }

            public bool IsCopyPaste()
            {
                return ((mACL & ACL_COPY_PASTE) != 0);
            }

            public bool IsPrint()
            {
                return ((mACL & ACL_PRINT) != 0);
            }

            public bool IsSnapshot()
            {
                return ((mACL & ACL_SNAPSHOT) != 0);
            }

            public bool IsWatermark()
            {
                return ((mACL & ACL_DISPLAY_WATERMARK) != 0);
            }

            /// <summary>
            /// Inverted test: a role counts as read-only when ACL_UM_SAVE is clear, so a mask of 0
            /// shows read-only checked and every other box unchecked.
            /// </summary>
            public bool IsReadOnly()
            {
                return ((mACL & ACL_UM_SAVE) == 0);
            }
        }

        public string Filename
        {
            get { return mFilename; }
            set { mFilename = value; }
        }

        public bool DebugMode
        {
            get { return mDebugMode; }
            set { mDebugMode = value; }
        }

        public PropertyForm()
        {
            InitializeComponent();

            // Locale id 4 switches the form, its lists and the tabs to right-to-left;
            // RightToLeftLayout only mirrors a control whose RightToLeft is Yes, so both are set
            // together.
            if (DSRuntime.LocaleId == 4)
            {
                this.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
                this.RightToLeftLayout = true;
                propList.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
                propList.RightToLeftLayout = true;
                dataListView1.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
                dataListView1.RightToLeftLayout = true;
                watermarkList.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
                watermarkList.RightToLeftLayout = true;
                tabControl1.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
                tabControl1.RightToLeftLayout = true;
            }

            // Drops the two sample items the designer puts in secuListView, so only roles read
            // from the file appear.
            secuListView.Items.Clear();
            // The dialog starts with only the plain security tab; secuPage2 is inserted later only
            // if a role carries nonzero permissions.
            tabControl1.TabPages.Remove(this.secuPage2);

            // Picks the NameCol icon from imageList1: index 0 for groups and 1 for users, matching
            // the ImageIndex given to secuListView rows. The cast uses as, so an object of another
            // type would leave role null and throw.
            this.NameCol.ImageGetter = delegate(object x)
            {
                RoleListViewItem role = x as RoleListViewItem;
                if (role.IsGroup)
                    return this.imageList1.Images[0];
                else
                    return this.imageList1.Images[1];
            };
        }

        /// <summary>
        /// Both buttons only close the dialog; nothing on the form is edited or saved.
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void button2_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Inserts an empty row into propList as a visual break between blocks of properties.
        /// </summary>
        private void AddListSeperator()
        {
            ListViewItem t = new ListViewItem();
            this.propList.Items.Add(t);
        }

        /// <summary>
        /// Adds a two-column row to the general list, with the name in the first column and the
        /// value as its subitem.
        /// </summary>
        private void AddListItem(string name, string value)
        {
            ListViewItem t = new ListViewItem(name);
            t.SubItems.Add(value);
            t.ImageIndex = 0;
            this.propList.Items.Add(t);
        }

        /// <summary>
        /// Same as AddListItem but targets the watermark tab's list.
        /// </summary>
        private void AddWMItem(string name, string value)
        {
            ListViewItem t = new ListViewItem(name);
            t.SubItems.Add(value);
            t.ImageIndex = 0;
            watermarkList.Items.Add(t);
        }

        /// <summary>
        /// Handles STD and MOSS payloads. ACE 0 becomes the ACL modifier row and the remaining ACEs
        /// become role rows. A role name has a type character at index 0 and its display text from
        /// index 2, so "Gxabc" shows as "abc" with the group icon.
        /// </summary>
        private void AddDefaultProperties(DTFileHeader header)
        {
            // ACEs[0] is read only when the header reports at least one role.
            if (header.RoleIdCounts != 0)
            {
                try
                {
                    string acl0 = D_InterfaceBroker.DS_GetRoleName(header.ACEs[0].RoleID);
                    // A name of two characters or fewer has no display text after the prefix and
                    // adds no row.
                    if (acl0 != null && acl0.Length > 2)
                    {
                        AddListItem(mLang.ACLModifier, acl0.Substring(2));
                    }
                }
                catch (Exception ex)
                {// the role may have been removed by the server configuration.
                    DebugMgr.Error(ex);
                }
            }

            // TokenId packs two values: the low 24 bits are the token and the high 8 bits the
            // security level. For 0x02000405, token_id is 0x405 (1029) and security_level is 2.
            // The shift is signed, so a value with the top bit set gives a negative level, which
            // is nonzero and still listed.
            int token_id = (header.TokenId & 0x00ffffff);
            int security_level = (header.TokenId >> 24);
            AddListItem(mLang.TokenId, string.Format("{0}", GetTokenName(token_id)));
            if (security_level != 0)
            {
                AddListItem(mLang.SecurityLevel, string.Format("{0}", GetSecurityLevel(security_level)));
            }

            // Rebuilt here because the role list depends on the header just read.
            secuListView.Items.Clear();
            List<RoleListViewItem> roleItems = new List<RoleListViewItem>();
            bool ExistOverwriteRole = false;
            // RoleIdCounts bounds the loop, so ACEs must hold at least that many entries; entry 0
            // was already shown as the modifier.
            for (int ix = 1; ix < header.RoleIdCounts; ++ix) //先顯示owner再顯示其他群組
            {
                try
                {
                    // Checked before the name lookup and the skip below, so a role whose name is
                    // empty still makes the detailed tab appear.
                    if (header.ACEs[ix].Permissions != 0)
                    {
                        ExistOverwriteRole = true;
                    }

                    string name = D_InterfaceBroker.DS_GetRoleName(header.ACEs[ix].RoleID);
                    // A null or empty name leaves the role out of both lists.
                    if ((name == null) || (name.Length == 0))
                    {
                        continue;
                    }

                    // Index 0 holds the type; 'G' marks a group and any other character a user.
                    char type = name[0];
                    name = name.Substring(2);

                    ListViewItem item = new ListViewItem(name);
                    item.ImageIndex = (type == 'G' ? 0 : 1);
                    secuListView.Items.Add(item);

                    // Only roles with a resolved name reach dataListView1; lookups that throw show
                    // up only in secuListView.
                    roleItems.Add(new RoleListViewItem(type == 'G', name, header.ACEs[ix].Permissions));
                }
                catch (Exception e)
                {
                    DebugMgr.Error(e);
                    // Fallback row shows the raw RoleID, so the entry stays visible when the
                    // lookup throws.
                    ListViewItem item = new ListViewItem(String.Format("RoleID={0}", header.ACEs[ix].RoleID));
                    secuListView.Items.Add(item);
                }
            }

            // Setting Objects replaces any earlier rows; sorting by NameCol orders them by
            // GetName.
            this.dataListView1.Objects = roleItems;
            this.dataListView1.Sort(this.NameCol, SortOrder.Ascending);

            // When a role has its own permissions, the check-box view in secuPage2 takes
            // secuPage1's place at tab position 1, right after the general tab.
            if (ExistOverwriteRole == true)
            {
                tabControl1.TabPages.Remove(this.secuPage1);
                tabControl1.TabPages.Insert(1, this.secuPage2);
            }
        }

        /// <summary>
        /// Appends the free-view limits after a blank row; Load also passes FreeViewHeaderACL and
        /// FreeViewHeader3 payloads here. The open-count rows appear only when MaxOpenTimes is
        /// positive, and 0 or less shows the limit as No. In the yyyy/MM/dd pattern the slash takes
        /// the current culture's date separator.
        /// </summary>
        private void AddFreeViewProperties(FreeViewHeader fvh)
        {
            AddListSeperator();
            AddListItem(mLang.LimitHost, (fvh.CheckClientID) ? mLang.BooleanYes : mLang.BooleanNo);
            AddListItem(mLang.LimitMac, (fvh.CheckMacAddress) ? mLang.BooleanYes : mLang.BooleanNo);
            AddListItem(mLang.NeedOpenPasswd, (fvh.CheckOpenPasswd) ? mLang.BooleanYes : mLang.BooleanNo);
            AddListItem(mLang.StartDate, fvh.StartTime.ToString("yyyy/MM/dd"));
            AddListItem(mLang.EndDate, fvh.EndTime.ToString("yyyy/MM/dd"));
            AddListItem(mLang.LimitOpenTimes, (fvh.MaxOpenTimes>0) ? mLang.BooleanYes : mLang.BooleanNo);
            if (fvh.MaxOpenTimes > 0)
            {
                AddListItem(mLang.MaxOpenTimes, fvh.MaxOpenTimes.ToString());
                AddListItem(mLang.CurrentOpenTimes, fvh.CurrentOpenTimes.ToString());
            }
        }

        /// <summary>
        /// Builds a space-separated permission summary. Read is always listed; bit 0x4000 adds
        /// Write, 0x2000 SaveAs and 0x200 Print, the same values as ACL_UM_SAVE, ACL_SAVE_AS and
        /// ACL_PRINT. For acl 0x4200 the result is the Read, Write and Print strings; for 0 it is
        /// Read alone.
        /// </summary>
        private string GetACLString(int acl)
        {
            List<string> acl_all = new List<string>();
            acl_all.Add(mLang.ACL_Read);
            if ((acl & 0x00004000) != 0)
                acl_all.Add(mLang.ACL_Write);
            if ((acl & 0x00002000) != 0)
                acl_all.Add(mLang.ACL_SaveAs);
            if ((acl & 0x00000200) != 0)
                acl_all.Add(mLang.ACL_Print);
            return String.Join(" ", acl_all.ToArray());
        }

        /// <summary>
        /// Like AddFreeViewProperties but without the host limit row, and ending with the ACL
        /// summary.
        /// </summary>
        private void AddADPProperties(ADPHeader adp)
        {
            AddListSeperator();
            AddListItem(mLang.LimitMac, (adp.CheckMacAddress) ? mLang.BooleanYes : mLang.BooleanNo);
            AddListItem(mLang.NeedOpenPasswd, (adp.CheckOpenPasswd) ? mLang.BooleanYes : mLang.BooleanNo);
            AddListItem(mLang.StartDate, adp.StartTime.ToString("yyyy/MM/dd"));
            AddListItem(mLang.EndDate, adp.EndTime.ToString("yyyy/MM/dd"));
            AddListItem(mLang.LimitOpenTimes, (adp.MaxOpenTimes > 0) ? mLang.BooleanYes : mLang.BooleanNo);
            if (adp.MaxOpenTimes > 0)
            {
                AddListItem(mLang.MaxOpenTimes, adp.MaxOpenTimes.ToString());
                AddListItem(mLang.CurrentOpenTimes, adp.CurrentOpenTimes.ToString());
            }
            AddListItem(mLang.ACL, GetACLString(adp.ACL));
        }        

        /// <summary>
        /// Handles DS55 payloads. It repeats AddDefaultProperties' token, level and role logic on
        /// ds55.ACLEntries, then adds the same limit rows as the free-view path plus the ACL
        /// summary. Unlike the default path, the entry 0 lookup is outside any try here, so an
        /// exception there reaches Load's catch and no later rows are added.
        /// </summary>
        private void AddDS55Properties(int sl_and_token, DS55Header ds55)
        {
            int token_id = (sl_and_token & 0x00ffffff);
            int security_level = (sl_and_token >> 24);
            AddListItem(mLang.TokenId, String.Format("{0}", GetTokenName(token_id)));
            if (security_level != 0)
            {
                AddListItem(mLang.SecurityLevel, String.Format("{0}", GetSecurityLevel(security_level)));
            }

            secuListView.Items.Clear();
            bool ExistOverwriteRole = false;
            List<RoleListViewItem> roleItems = new List<RoleListViewItem>();

            // An empty entry array skips the role section; dataListView1 still receives an empty
            // list below.
            if (ds55.ACLEntries.Length != 0)
            {
                string acl0 = null;
                // RoleID -1 in entry 0 skips the modifier row without a server call.
                if (ds55.ACLEntries[0].RoleID != -1)
                {
                    acl0 = D_InterfaceBroker.DS_GetRoleName(ds55.ACLEntries[0].RoleID);
                    if (acl0 != null && acl0.Length > 2)
                    {
                        AddListItem(mLang.ACLModifier, acl0.Substring(2));
                    }
                }

                for (int ix = 1; ix < ds55.ACLEntries.Length; ++ix)
                {
                    try
                    {
                        if (ds55.ACLEntries[ix].Permissions != 0)
                        {
                            ExistOverwriteRole = true;
                        }

                        string name = D_InterfaceBroker.DS_GetRoleName(ds55.ACLEntries[ix].RoleID);
                        if ((name == null) || (name.Length == 0))
                        {
                            continue;
                        }

                        char type = name[0];
                        name = name.Substring(2);

                        ListViewItem item = new ListViewItem(name);
                        item.ImageIndex = (type == 'G' ? 0 : 1);
                        secuListView.Items.Add(item);

                        roleItems.Add(new RoleListViewItem(type == 'G', name, ds55.ACLEntries[ix].Permissions));
                    }
                    catch (Exception e)
                    {
                        DebugMgr.Error(e);
                        ListViewItem item = new ListViewItem(String.Format("RoleID={0}", ds55.ACLEntries[ix].RoleID));
                        secuListView.Items.Add(item);
                    }
                }
            }

            this.dataListView1.Objects = roleItems;
            this.dataListView1.Sort(this.NameCol, SortOrder.Ascending);

            if (ExistOverwriteRole == true)
            {
                tabControl1.TabPages.Remove(this.secuPage1);
                tabControl1.TabPages.Insert(1, this.secuPage2);
            }

            // The limit rows follow the token and modifier rows in the general list.
            AddListSeperator();
            AddListItem(mLang.LimitHost, (ds55.CheckClientID) ? mLang.BooleanYes : mLang.BooleanNo);
            AddListItem(mLang.LimitMac, (ds55.CheckMacAddress) ? mLang.BooleanYes : mLang.BooleanNo);
            AddListItem(mLang.NeedOpenPasswd, (ds55.CheckOpenPasswd) ? mLang.BooleanYes : mLang.BooleanNo);
            AddListItem(mLang.StartDate, ds55.StartTime.ToString("yyyy/MM/dd"));
            AddListItem(mLang.EndDate, ds55.EndTime.ToString("yyyy/MM/dd"));
            AddListItem(mLang.LimitOpenTimes, (ds55.MaxOpenTimes > 0) ? mLang.BooleanYes : mLang.BooleanNo);
            if (ds55.MaxOpenTimes > 0)
            {
                AddListItem(mLang.MaxOpenTimes, ds55.MaxOpenTimes.ToString());
                AddListItem(mLang.CurrentOpenTimes, ds55.CurrentOpenTimes.ToString());
            }
            AddListItem(mLang.ACL, GetACLString(ds55.ACL));
        }

        /// <summary>
        /// Maps the low 4 bits of the horizontal alignment to a caption: 1 is center, 2 left, 3
        /// right, and anything else ERROR. For 0x23, h becomes 3 and the result is right.
        /// </summary>
        private string get_alignment_H(int h)
        {
            h &= 0xf;
            if (h == 1)
            {
                return mLang.WM_ALIGH_CENTER;
            }
            else if (h == 2)
            {
                return mLang.WM_ALIGH_LEFT;
            }
            else if (h == 3)
            {
                return mLang.WM_ALIGH_RIGHT;
            }
            else
            {
                return "ERROR";
            }
        }

        /// <summary>
        /// Vertical counterpart of get_alignment_H: after masking to the low 4 bits, 1 is center, 2
        /// up, 3 down, and anything else ERROR.
        /// </summary>
        private string get_alignment_V(int v)
        {
            v &= 0xf;
            if (v == 1)
            {
                return mLang.WM_ALIGH_CENTER;
            }
            else if (v == 2)
            {
                return mLang.WM_ALIGH_UP;
            }
            else if (v == 3)
            {
                return mLang.WM_ALIGH_DOWN;
            }
            else
            {
                return "ERROR";
            }
        }

        /// <summary>
        /// Fills the watermark tab. WMInfoUtil turns the raw header fields into a string
        /// dictionary. The keys read by index (FontName, FontSize, Angle, Opacity, Text, and
        /// View_Repaint when View_Grid is absent) must exist, or a KeyNotFoundException reaches
        /// Load's catch.
        /// </summary>
        private void AddWatermarkProperties(WaterMarkHeader wm)
        {
            if (wm == null)
            {
                return;
            }
            Dictionary<string, string> WMInfo = WMInfoUtil.getInstance().getWMInfo(wm.FontName, wm.FontSize, wm.ColorR, wm.ColorG, wm.ColorB, wm.HAlign, wm.VAlign, wm.Angle, wm.Opacity, wm.Text);
            AddWMItem(mLang.WM_Font, WMInfo["FontName"]);
            // The presence of a FontStyle key, not its value, selects the outline caption.
            AddWMItem(mLang.WM_FontStyle, WMInfo.ContainsKey("FontStyle") ? mLang.WM_FontStyle_Outline : mLang.WM_FontStyle_Standand);
            AddWMItem(mLang.WM_Size, WMInfo["FontSize"]);
            AddWMItem(mLang.WM_Rotation, WMInfo["Angle"]);
            // The color is formatted straight from the header fields rather than from WMInfo.
            AddWMItem(mLang.WM_Color,
                String.Format("RGB=({0}, {1}, {2})", wm.ColorR, wm.ColorG, wm.ColorB));
            AddWMItem(mLang.WM_AlignH, get_alignment_H(wm.HAlign));
            AddWMItem(mLang.WM_AlignV, get_alignment_V(wm.VAlign));
            // A View_Grid entry takes precedence over View_Repaint, and its value is shown in
            // parentheses after the grid caption.
            if (WMInfo.ContainsKey("View_Grid"))
            {
                AddWMItem(mLang.WM_ViewStyle, mLang.WM_ViewStyle_Grid + " (" + WMInfo["View_Grid"] + ")");
            }
            else
            {
                String repaint = WMInfo["View_Repaint"];
                // Only these two exact strings are localized; any other repaint value is shown
                // unchanged.
                if (repaint == "Full Page")
                {
                    AddWMItem(mLang.WM_ViewStyle, mLang.WM_ViewStyle_FullPage);
                }
                else if (repaint == "Tile (A4)")
                {
                    AddWMItem(mLang.WM_ViewStyle, mLang.WM_ViewStyle_Tile_A4);
                }
                else
                {
                    AddWMItem(mLang.WM_ViewStyle, repaint);
                }
            }
            AddWMItem(mLang.WM_Opacity, WMInfo["Opacity"]);
            AddWMItem(mLang.WM_Text, WMInfo["Text"]);
        }

        /// <summary>
        /// Formats a token for display. Token 0 returns "0" without asking the server. Otherwise
        /// the number shown is tokenId minus 1024, followed by the server name in parentheses when
        /// one is returned: 1029 named abc gives "5 (abc)", and with no name just "5". A server
        /// exception is logged and yields a fixed error text.
        /// </summary>
        private string GetTokenName(int tokenId)
        {
            if (tokenId == 0) return "0";

            string name;
            try
            {
                name = D_InterfaceBroker.DS_GetTokenName(tokenId);
                if ((name == null) || (name.Length == 0))
                {
                    name = String.Format("{0}", tokenId - 1024);
                }
                else
                {
                    name = String.Format("{0} ({1})", tokenId - 1024, name);
                }
            }
            catch (Exception ex)
            {
                DebugMgr.Error(ex);
                name = "Connect Server Error.";
            }
            return name;
        }

        /// <summary>
        /// Resolves a security level name; a null or empty reply gives Unknown, and an exception
        /// gives the same error text as GetTokenName.
        /// </summary>
        private string GetSecurityLevel(int level)
        {
            string name;
            try
            {
                name = D_InterfaceBroker.DS_GetSecurityLevelName(level);
                if ((name == null) || (name.Length == 0))
                {
                    name = "Unknown";
                }
            }
            catch (Exception ex)
            {
                DebugMgr.Error(ex);
                name = "Connect Server Error.";
            }
            return name;
        }

        /// <summary>
        /// Builds the whole view. The mLang captions replace the designer texts first, then the
        /// header is read. All file access sits in one try, so the first exception ends the filling
        /// and leaves earlier rows shown.
        /// </summary>
        private void PropertyForm_Load(object sender, EventArgs e)
        {
            if (mFilename == null)
                return;

            if (DSRuntime.LocaleId == 4)
            {
                this.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
                this.RightToLeftLayout = true;
            }

            FileInfo fi = new FileInfo(mFilename);
            this.Text = fi.Name + mLang.TitleContent;
            // Uses the file's shell icon as the window icon.
            this.Icon = ShellUtilities.GetFileIcon(mFilename, false, false);
            this.button1.Text = mLang.ButtonOK;
            this.button2.Text = mLang.ButtonCancel;
            this.colName.Text = mLang.PropertyName;
            this.colValue.Text = mLang.PropertyValue;
            this.columnHeader1.Text = mLang.GroupUser;
            this.columnHeader2.Text = mLang.PropertyName;
            this.columnHeader3.Text = mLang.PropertyValue;
            this.tabPage1.Text = mLang.PageGeneral;
            this.secuPage1.Text = mLang.PageSecurity;
            this.secuPage2.Text = mLang.PageSecurity;
            this.tabPage3.Text = mLang.PageWatermark;

            this.NameCol.Text = mLang.GroupUser;
            this.ReadOnlyCol.Text = mLang.SecuCol_ReadOnly;
            this.ReadOnlyCol.ToolTipText = mLang.SecuCol_ReadOnly;
            this.CopyPasteCol.Text = mLang.SecuCol_CopyPaste;
            this.CopyPasteCol.ToolTipText = mLang.SecuCol_CopyPaste;
            this.PrintCol.Text = mLang.SecuCol_Print;
            this.PrintCol.ToolTipText = mLang.SecuCol_Print;
            this.SnapshotCol.Text = mLang.SecuCol_SnapShot;
            this.SnapshotCol.ToolTipText = mLang.SecuCol_SnapShot;
            this.WatermarkCol.Text = mLang.SecuCol_Watermark;
            this.WatermarkCol.ToolTipText = mLang.SecuCol_Watermark;

            imageList1.TransparentColor = System.Drawing.Color.Transparent;
            // The sorter is attached here, and column 0 starts with image 2, the up arrow,
            // matching the sorter's initial ascending order.
            secuListView.ListViewItemSorter = mSecuViewSorter;
            secuListView.Columns[0].ImageIndex = 2;
            try
            {
                // For a file that is not protected, only the title and captions are set and the
                // lists stay empty.
                if (DSCoreAPI.IsSecuFile(mFilename))
                {
                    byte[] rawH = DSCoreAPI.GetRawHeader(mFilename);
                    DTFileHeader header = new DTFileHeader();
                    // DTFileHeader.Read parses the raw header bytes; the PayloadType and Payload
                    // it sets drive the switch below.
                    header.Read(new MemoryStream(rawH));

                    UInt64 real_size = (UInt64)(DSCoreAPI.GetRealSize(mFilename));
                    UInt64 encrypted_size = (UInt64)(DSCoreAPI.GetRawSize(mFilename));
                    // Indexed by the numeric PayloadType, so the entries must stay in the enum's
                    // order. A type outside 0–9 throws, and Load's catch then stops all later
                    // rows.
                    string[] filetype = { mLang.TypeStandard,
                                          mLang.TypeFreeView,
                                          mLang.TypeFreeView,
                                          mLang.TypeDS55R,
                                          mLang.TypeDS55W,
                                          mLang.TypeDMP,
                                          mLang.TypeMOSS,
                                          mLang.TypeFreeView,
                                          mLang.TypeADP,
                                          mLang.TypeADP2 // ADP File, UM-only ADP
                                        };

                    AddListItem(mLang.Filename, fi.Name);
                    DebugMgr.Warning("PropertyForm load. payload_type={0}", header.PayloadType);
                    AddListItem(mLang.Type, filetype[(int)header.PayloadType]);
                    AddListItem(mLang.EncryptMethod, header.AlgorithmReserve.ToString());
                    // A fresh NumberFormatInfo uses invariant grouping, so "N" with zero decimals
                    // turns 1234567 into "1,234,567" whatever the user's culture.
                    NumberFormatInfo nfi = new NumberFormatInfo();
                    nfi.NumberDecimalDigits = 0;
                    AddListItem(mLang.OriginalSize, string.Format("{0} Bytes", real_size.ToString("N", nfi)));
                    AddListItem(mLang.EncryptedSize, string.Format("{0} Bytes", encrypted_size.ToString("N", nfi)));

                    byte[] raw_wm = DSCoreAPI.GetRawWatermark(mFilename);
                    // When the first byte is 0, no watermark rows are added and that tab stays
                    // empty.
                    if (raw_wm[0] != 0)
                    {
                        WaterMarkHeader wm = new WaterMarkHeader();
                        wm.Read(new MemoryStream(raw_wm));
                        // The watermark tab is filled before the payload switch, so a watermark
                        // exception also skips the payload rows.
                        AddWatermarkProperties(wm);
                    }

                    // Payload types with no case here add only the common rows above.
                    switch (header.PayloadType)
                    {
                        case DT_PAYLOAD_TYPE.STD_FILE:
                        case DT_PAYLOAD_TYPE.MOSS_FILE:
                            AddDefaultProperties(header);
                            break;
                        case DT_PAYLOAD_TYPE.FV_FILE:
                            // Payload is cast to the header class for its type; a mismatch throws
                            // into Load's catch.
                            AddFreeViewProperties((FreeViewHeader)(header.Payload));
                            break;
                        case DT_PAYLOAD_TYPE.FV_FILE2:
                            {
                                FreeViewHeaderACL aclfv = (FreeViewHeaderACL)(header.Payload);
                                AddFreeViewProperties(aclfv);
                                AddListItem(mLang.ACL, GetACLString(aclfv.ACL));
                            }
                            break;
                        case DT_PAYLOAD_TYPE.FV_FILE3: // Freeview File, 包含 ACL 欄位 & UM version
                            {
                                FreeViewHeader3 fvh = (FreeViewHeader3)(header.Payload);
                                // FreeViewHeader3 also adds the last client version as four
                                // dot-separated parts.
                                AddFreeViewProperties(fvh);
                                AddListItem(mLang.ACL, GetACLString(fvh.ACL));
                                AddListItem(mLang.LastClientVersion, string.Format("{0}.{1}.{2}.{3}",
                                    fvh.MajorVersion, fvh.MinorVersion, fvh.RevisionVersion, fvh.BuildVersion));
                            }
                            break;
                        case DT_PAYLOAD_TYPE.DS55_READER:
                        case DT_PAYLOAD_TYPE.DS55:
                            // Passes the full TokenId because AddDS55Properties splits the token
                            // and security level itself.
                            AddDS55Properties(header.TokenId, (DS55Header)(header.Payload));
                            break;
                        case DT_PAYLOAD_TYPE.ADP_FILE:
                        case DT_PAYLOAD_TYPE.ADP_FILE2:
                            {
                                ADPHeader adp = (ADPHeader)header.Payload;
                                AddADPProperties(adp);
                            }
                            break;
                    }

                    // The archive row needs both an id in the header and a server report that the
                    // file is archived.
                    if (header.HasArchiveId() && D_InterfaceBroker.DS_IsFileArchived(header.ArchiveId))
                    {
                        AddListItem(mLang.ArchiveStatus, mLang.ArchiveStatus_Down);
                    }
                    if (this.DebugMode)
                    {
                        // Debug-only row showing the raw id, or None.
                        AddListItem("ArchiveId", header.HasArchiveId() ? header.ArchiveId : "None");
                    }
                }
            }
            catch (Exception ex)
            {
                DebugMgr.Error(ex);
            }
        }

        /// <summary>
        /// Orders secuListView rows by ImageIndex first, so groups (0) come before users (1) in
        /// either direction. Ties are then compared case-insensitively on the text of column
        /// ColumnToSort, reversed when Order is Descending. Order None makes every pair compare
        /// equal.
        /// </summary>
        private class MyListViewColumnSorter : IComparer
        {
            private int ColumnToSort;
            private SortOrder OrderOfSort;
            private CaseInsensitiveComparer ObjectCompare;

            public MyListViewColumnSorter()
            {
                ColumnToSort = 0;
                OrderOfSort = SortOrder.Ascending;
                ObjectCompare = new CaseInsensitiveComparer();
            }

            public int Compare(object x, object y)
            {
                int compareResult;
                ListViewItem listviewX, listviewY;
                listviewX = (ListViewItem)x;
                listviewY = (ListViewItem)y;

                compareResult = ObjectCompare.Compare(listviewX.ImageIndex, listviewY.ImageIndex);
                if (compareResult != 0)
                {
                    return compareResult;
                }

                compareResult = ObjectCompare.Compare(listviewX.SubItems[ColumnToSort].Text, listviewY.SubItems[ColumnToSort].Text);

                if (OrderOfSort == SortOrder.Ascending)
                {
                    return compareResult;
                }
                else if (OrderOfSort == SortOrder.Descending)
                {
                    return (-compareResult);
                }
                else
                {
                    return 0;
                }
            }

            public int SortColumn
            {
                set { ColumnToSort = value; }
                get { return ColumnToSort; }
            }

            public SortOrder Order
            {
                set { OrderOfSort = value; }
                get { return OrderOfSort; }
            }
        }
        /// <summary>
        /// A single sorter instance whose Order persists between header clicks; Load attaches it to
        /// secuListView.
        /// </summary>
        private MyListViewColumnSorter mSecuViewSorter = new MyListViewColumnSorter();

        /// <summary>
        /// Each header click toggles the shared sort direction, swaps the header arrow between
        /// imageList1 images 2 and 3, and re-sorts the list.
        /// </summary>
        private void secuListView_ColumnClick(object sender, ColumnClickEventArgs e)
        {
            if (mSecuViewSorter.Order == SortOrder.Ascending)
            {
                mSecuViewSorter.Order = SortOrder.Descending;
                this.secuListView.Columns[e.Column].ImageIndex = 3;
            }
            else
            {
                mSecuViewSorter.Order = SortOrder.Ascending;
                this.secuListView.Columns[e.Column].ImageIndex = 2;
            }

            this.secuListView.Sort();
        }
    }
}
