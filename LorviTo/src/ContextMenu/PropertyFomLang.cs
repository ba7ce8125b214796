/*
 * Supplies the localized captions for a file property dialog that has General, Security and
 * Watermark pages. Each caption is kept as a five-entry string array with one entry per language.
 * A read-only property returns the entry at the locale index captured when the object is built.
 * The constructor reads DSRuntime.LocaleId only once, so the language stays fixed for the life of
 * an instance, and a new instance is needed to pick up a changed locale. No property checks the
 * range, so an index outside 0 to 4 fails with an exception on the first property read, not during
 * construction.
 */
using System;

using LorviTo;       // for DSRuntime.LocaleId

namespace LorviTo.ContextMenu
{
    /// <summary>
    /// Holds parallel arrays whose positions must stay aligned. Judging by the text in each slot,
    /// position 0 is English, 1 Traditional Chinese, 2 Simplified Chinese, 3 Japanese and 4
    /// Persian. Adding a language means appending an entry to every array at the same position. An
    /// array left short would throw only when its own caption is read.
    /// </summary>
    class PropertyFomLang
    {
        /// <summary>
        /// Index shared by every caption array. It is copied from DSRuntime.LocaleId in the
        /// constructor and never reassigned, so all properties of one instance answer in the same
        /// language.
        /// </summary>
        private int mLocaleId;

        /// <summary>
        /// Grid column headers and dialog buttons. For example, with a locale index of 2, ButtonOK
        /// reads mButtonOK[2] and returns the Simplified Chinese entry.
        /// </summary>
        private string[] mPropertyName = { "Property Name", "屬性名稱", "属性名称", "プロパティ名", "نام دارایی" };
        private string[] mPropertyValue = { "Value", "值", "值", "值", "ارزش" };
        private string[] mButtonOK = { "OK", "確認", "确认", "OK", "تایید" };
        private string[] mButtonCancel = { "Cancel", "取消", "取消", "キャンセル", "لغو" };
        private string[] mGroupUser = { "Group/User", "群組/使用者", "群组/使用者", "グループ/ユーザ", "گروه/کاربر" };

        /// <summary>
        /// TitleContent begins with a space and a dash in every language, so its text is shaped to
        /// be appended after another string instead of shown alone. The three page captions follow
        /// it.
        /// </summary>
        private string[] mTitleContent = { " - Property", " - 內容", " - 内容", " - プロパティ", " - دارایی" };
        private string[] mPageGeneral = { "General", "一般", "一般", "一般的な", "عمومی" };
        private string[] mPageSecurity = { "Security", "安全性", "安全性", "セキュリティ", "امنیت" };
        private string[] mPageWatermark = { "Watermark", "浮水印", "浮水印", "透かし", "واترمارک" };

        /// <summary>
        /// Labels for the access restriction settings shown on the Security page. This class holds
        /// only the caption text, not the restriction values themselves.
        /// </summary>
        private string[] mGroupOrUser = { "Group or user name", "群組或使用者名稱", "群组或使用者名称", "グループまたユーザ名", "نام گروه یا کاربر" };
        private string[] mLimitHost = { "Limit Host", "限制電腦開啟", "限制计算机开启", "リミットホスト", "محدودیت میزبان" };
        private string[] mLimitMac = { "Limit Mac Address", "鎖定網卡", "锁定网卡", "リミットMACアドレス", "محدودیت آدرس فیزیکی" };
        private string[] mNeedOpenPasswd = { "Need Open Password", "需要開檔密碼", "需要开档密码", "開くパスワードが必要", "نیازمند پسوورد بازگشایی" };
        private string[] mStartDate = { "Start Date", "起始日期", "起始日期", "開始日", "تاریخ شروع" }; 
        private string[] mEndDate = { "End Date", "結束日期", "結束日期", "終了日", "تاریخ پایان" };
        private string[] mLimitOpenTimes = { "Limit Open Times", "限制開啟次數", "限制开启次数", "リミットオープンタイムズ", "محدود کردن دفعات باز کردن فایل" };
        private string[] mMaxOpenTimes = { "Max. Open Times", "最大開啟次數", "最大开启次数", "マックスオープンタイムズ", "حداکثر دفعات بازکردن" };
        private string[] mCurrentOpenTimes = { "Current Open Times", "目前開啟次數", "目前开启次数", "現在オープンタイムズ", "دفعات فعلی باز شدن" };
        /// <summary>
        /// Generic yes and no words. They are kept apart from the archive-status arrays further
        /// down, whose Chinese and Japanese entries use different wording for the same idea.
        /// </summary>
        private string[] mBooleanYes = { "Yes", "是", "是", "はい", "بله" };
        private string[] mBooleanNo = { "No", "否", "否", "いいえ", "خیر" };

        /// <summary>
        /// Captions for the General page, starting with the file name and the type heading and then
        /// the name of each file type.
        /// </summary>
        private string[] mFilename = { "Filename", "檔案名稱", "文件名", "ファイル名", "نام فایل" };
        private string[] mType = { "Type", "類型", "类型", "タイプ", "نوع" };
        private string[] mTypeStandard = { "Standard", "標準", "标准", "標準", "استاندارد" };
        private string[] mTypeFreeView = { "FreeView", "流通", "流通", "フリービュー", "FreeView" };
        /// <summary>
        /// These type names are identical in every language but still need five entries. Each
        /// property indexes with the shared locale, so a one-entry array would throw for any locale
        /// above 0.
        /// </summary>
        private string[] mTypeDS55R = { "DS55R", "DS55R", "DS55R", "DS55R", "DS55R" };
        private string[] mTypeDS55W = { "DS55W", "DS55W", "DS55W", "DS55W", "DS55W" };
        private string[] mTypeMOSS = { "SharePoint", "SharePoint", "SharePoint", "共有ポイント", "SharePoint" };
        private string[] mTypeDMP = { "DMP", "DMP", "DMP", "DMP", "DMP" };
        private string[] mTypeADP = { "ADP", "ADP", "ADP", "ADP", "ADP" };
        private string[] mTypeADP2 = { "ADP2", "ADP2", "ADP2", "ADP2", "ADP2" };

        /// <summary>
        /// Size, token, level, ACL, version and encryption captions, also used on the General page.
        /// </summary>
        private string[] mOriginalSize = { "Original Size", "原始大小", "原始大小", "オリジナルサイズ", "اندازه واقعی" };
        private string[] mEncryptedSize = { "Encrypted Size", "密文大小", "密文大小", "暗号化されたサイズ", "اندازه رمز شده" };
        private string[] mTokenId = { "TokenId", "寫檔金鑰", "写档金钥", "トークンID", "شناسه توکن" };
        private string[] mSecurityLevel = { "Security Level", "機密等級", "机密等级", "セキュリティレベル", "سطح امنیت" };
        private string[] mACLModifier = { "ACL Modified by", "權限修改者", "权限修改者", "ACLをによって変更されました", "ACL تغییر یافته است توسط" };
        private string[] mACL = { "ACL", "檔案權限", "档案权限", "ACL", "ACL" };
        private string[] mLastClientVersion = { "File Version", "檔案版本", "文件版本", "ファイルバージョン", "نسخه فایل" };
        private string[] mEncryptMethod = { "Encrypted Method", "加密方式", "加密方式", "暗号化方式", "روش رمزنگاری" };
        private string[] mArchiveStatus = { "Archive Status", "回收狀態", "回收状态", "アーカイブ状況", "وضعیت آرشیو" };
        /// <summary>
        /// Archive status values shown next to the ArchiveStatus caption. English uses plain Yes
        /// and No, while the other languages use phrasing specific to archiving.
        /// </summary>
        private string[] mArchiveStatus_Yes = { "Yes", "可回收", "可回收", "回収可能", "بله" };
        private string[] mArchiveStatus_No = { "No", "不可回收", "不可回收", "回収不可能", "خیر" };
        private string[] mArchiveStatus_Done = { "Done", "已回收", "已回收", "できました", "انجام شد" };

        /// <summary>
        /// Watermark page field captions: font, style, size, text, color, both alignments, rotation
        /// and opacity.
        /// </summary>
        private string[] mWM_Font = { "Font Name", "字型名稱", "字型名称", "フォント名", "نام فایل" };
        private string[] mWM_FontStyle = { "Font Style", "字型樣式", "字型样式", "フォントスタイル", "شکل فونت" };
        private string[] mWM_FontStyle_Standand = { "Standard", "標準", "标准", "標準", "استاندارد" };
        private string[] mWM_FontStyle_Outline = { "Outline", "鏤空", "镂空", "アウトライン", "خط بیرونی" };
        private string[] mWM_Size = { "Font Size", "字型大小", "字型大小", "フォントサイズ", "اندازه فونت" };
        private string[] mWM_Text = { "Text", "文字內容", "文字内容", "テキスト", "توشته" };
        private string[] mWM_Color = { "Color", "顏色", "颜色", "色", "رنگ" };
        private string[] mWM_AlignH = { "Horizontal Alignment", "水平對齊", "水平对齐", "平面線形", "تراز افقی" };
        private string[] mWM_AlignV = { "Vertical Alignment", "垂直對齊", "垂直对齐", "垂直整列", "تراز عمودی" };
        private string[] mWM_Rotation = { "Rotation", "旋轉角度", "旋转角度", "回転", "چرخش" };
        private string[] mWM_Opacity = { "Opacity", "不透明度", "不透明度", "不透明度", "تاری" };

        /// <summary>
        /// Choices for the alignment fields. Up and Down pair with vertical alignment, and Left and
        /// Right with horizontal; Center is shared by both.
        /// </summary>
        private string[] mWM_ALIGH_UP = { "Up", "向上", "向上", "アップ", "بالا" };
        private string[] mWM_ALIGH_DOWN = { "Down", "向下", "向下", "下", "پایین" };
        private string[] mWM_ALIGH_CENTER = { "Center", "置中", "置中", "中央", "مرکز" };
        private string[] mWM_ALIGH_LEFT = { "Left", "靠左", "靠左", "左", "چپ" };
        private string[] mWM_ALIGH_RIGHT = { "Right", "靠右", "靠右", "右", "راست" };

        /// <summary>
        /// Caption for the watermark layout field and its three choices: grid, full page, and tiled
        /// at A4 size.
        /// </summary>
        private string[] mWM_ViewStyle = { "View", "呈現方式", "呈现方式", "視圖", "نمایش" };
        private string[] mWM_ViewStyle_Grid = { "Grid", "九宮格", "九宫格", "格", "شبکه" };
        private string[] mWM_ViewStyle_FullPage = { "Full Page", "整頁", "整页", "全頁", "تمام صفحه" };
        private string[] mWM_ViewStyle_Tile_A4 = { "Tile (A4)", "並排顯示(A4)", "并排显示(A4)", "タイル(A4)", "اندازه(A4)" };

        /// <summary>
        /// Permission names for ACL entries. mACL_Print and mSecuCol_Print hold the same text but
        /// are separate arrays, so editing one leaves the other unchanged.
        /// </summary>
        private string[] mACL_Read = { "Read", "讀取", "读取", "読み取る", "خواندن" };
        private string[] mACL_Write = { "Write", "寫入", "写入", "書く", "نوشتن" };
        private string[] mACL_Print = { "Print", "列印", "列印", "プリント", "پرینت" };
        private string[] mACL_SaveAs = { "Saveas", "另存", "另存", "名前を付けて保存", "Saveas" };

        /// <summary>
        /// Security column captions for read-only, clipboard, print, screen capture and on-screen
        /// watermark controls.
        /// </summary>
        private string[] mSecuCol_ReadOnly = { "Read Only", "唯讀", "唯读", "読み取り専用", "فقط خواندنی" };
        private string[] mSecuCol_CopyPaste = { "Copy Paste", "複製貼上", "复制贴上", "コピーペースト", "Copy Paste" };
        private string[] mSecuCol_Print = { "Print", "列印", "列印", "プリント", "پرینت" };      
        private string[] mSecuCol_SnapShot = { "Screen Snap Shot", "螢幕截圖", "萤幕截图", "画面のスナップショット", "عکسبرداری صفحه نمایش" };
        private string[] mSecuCol_Watermark = { "Screen Watermark", "螢幕浮水印", "萤幕浮水印", "画面の透かし", "واترمارک صفحه نمایش" };

        /// <summary>
        /// Captures the current locale index. Later changes to DSRuntime.LocaleId do not affect an
        /// instance that already exists.
        /// </summary>
        public PropertyFomLang()
        { mLocaleId = DSRuntime.LocaleId; }

        /// <summary>
        /// Each property below is a plain indexed read with no caching and no fallback. For an
        /// unsupported index it throws IndexOutOfRangeException instead of falling back to English.
        /// </summary>
        public string PropertyName { get { return mPropertyName[mLocaleId]; } }
        public string PropertyValue { get { return mPropertyValue[mLocaleId]; } }
        public string ButtonOK { get { return mButtonOK[mLocaleId]; } }
        public string ButtonCancel { get {return mButtonCancel[mLocaleId];} }
        public string GroupUser { get { return mGroupUser[mLocaleId]; } }

        /// <summary>
        /// Page-level captions, read through the same shared locale index as the grid captions.
        /// </summary>
        public string TitleContent { get {return mTitleContent[mLocaleId];} }
        public string PageGeneral { get { return mPageGeneral[mLocaleId]; } }
        public string PageSecurity { get { return mPageSecurity[mLocaleId]; } }
        public string PageWatermark { get { return mPageWatermark[mLocaleId]; } }

        public string GroupOrUser { get {return mGroupOrUser[mLocaleId];} }
        public string LimitHost { get {return mLimitHost[mLocaleId];} }
        public string LimitMac { get { return mLimitMac[mLocaleId]; } }
        public string NeedOpenPasswd { get { return mNeedOpenPasswd[mLocaleId]; } }
        public string StartDate { get { return mStartDate[mLocaleId]; } }
        public string EndDate { get { return mEndDate[mLocaleId]; } }
        public string LimitOpenTimes { get { return mLimitOpenTimes[mLocaleId]; } }
        public string MaxOpenTimes { get {return mMaxOpenTimes[mLocaleId];} }
        public string CurrentOpenTimes { get {return mCurrentOpenTimes[mLocaleId];} }
        public string BooleanYes { get {return mBooleanYes[mLocaleId];} }
        public string BooleanNo { get { return mBooleanNo[mLocaleId]; } }

        /// <summary>
        /// General page properties. Each one returns the entry from its matching array for the
        /// captured locale.
        /// </summary>
        public string Filename { get { return mFilename[mLocaleId]; } }
        public string Type { get { return mType[mLocaleId]; } }
        public string TypeStandard { get { return mTypeStandard[mLocaleId]; } }
        public string TypeFreeView { get { return mTypeFreeView[mLocaleId]; } }
        public string TypeDS55R { get { return mTypeDS55R[mLocaleId]; } }
        public string TypeDS55W { get { return mTypeDS55W[mLocaleId]; } }
        public string TypeMOSS { get { return mTypeMOSS[mLocaleId]; } }
        public string TypeDMP { get { return mTypeDMP[mLocaleId]; } }
        public string TypeADP { get { return mTypeADP[mLocaleId]; } }
        public string TypeADP2 { get { return mTypeADP2[mLocaleId]; } }

        public string OriginalSize { get { return mOriginalSize[mLocaleId]; } }
        public string EncryptedSize { get { return mEncryptedSize[mLocaleId]; } }
        public string TokenId { get { return mTokenId[mLocaleId]; } }
        public string SecurityLevel { get { return mSecurityLevel[mLocaleId]; } }
        public string ACLModifier { get { return mACLModifier[mLocaleId]; } }
        public string ACL { get { return mACL[mLocaleId]; } }
        public string LastClientVersion { get { return mLastClientVersion[mLocaleId]; } }
        public string EncryptMethod { get { return mEncryptMethod[mLocaleId]; } }
        public string ArchiveStatus { get { return mArchiveStatus[mLocaleId]; } }
        public string ArchiveStatus_Yes { get { return mArchiveStatus_Yes[mLocaleId]; } }
        public string ArchiveStatus_No { get { return mArchiveStatus_No[mLocaleId]; } }
        /// <summary>
        /// ArchiveStatus_Down returns the entry from mArchiveStatus_Done, so callers use this name
        /// to get the caption for a completed archive.
        /// </summary>
        public string ArchiveStatus_Down { get { return mArchiveStatus_Done[mLocaleId]; } }

        /// <summary>
        /// Watermark field properties. WM_FontStyle_Standand and WM_FontStyle_Outline supply the
        /// two choices for the font style field.
        /// </summary>
        public string WM_Font { get { return mWM_Font[mLocaleId]; } }
        public string WM_FontStyle { get { return mWM_FontStyle[mLocaleId]; } }
        public string WM_FontStyle_Standand { get { return mWM_FontStyle_Standand[mLocaleId]; } }
        public string WM_FontStyle_Outline { get { return mWM_FontStyle_Outline[mLocaleId]; } }
        public string WM_Size { get { return mWM_Size[mLocaleId]; } }
        public string WM_Text { get { return mWM_Text[mLocaleId]; } }
        public string WM_Color { get { return mWM_Color[mLocaleId]; } }
        public string WM_AlignH { get { return mWM_AlignH[mLocaleId]; } }
        public string WM_AlignV { get { return mWM_AlignV[mLocaleId]; } }
        public string WM_Rotation { get { return mWM_Rotation[mLocaleId]; } }
        public string WM_Opacity { get { return mWM_Opacity[mLocaleId]; } }

        /// <summary>
        /// Alignment choice properties, which read the alignment choice arrays declared above.
        /// </summary>
        public string WM_ALIGH_UP { get { return mWM_ALIGH_UP[mLocaleId]; } }
        public string WM_ALIGH_DOWN { get { return mWM_ALIGH_DOWN[mLocaleId]; } }
        public string WM_ALIGH_CENTER { get { return mWM_ALIGH_CENTER[mLocaleId]; } }
        public string WM_ALIGH_LEFT { get { return mWM_ALIGH_LEFT[mLocaleId]; } }
        public string WM_ALIGH_RIGHT { get { return mWM_ALIGH_RIGHT[mLocaleId]; } }

        public string WM_ViewStyle { get { return mWM_ViewStyle[mLocaleId]; } }
        public string WM_ViewStyle_Grid { get { return mWM_ViewStyle_Grid[mLocaleId]; } }
        public string WM_ViewStyle_FullPage { get { return mWM_ViewStyle_FullPage[mLocaleId]; } }
        public string WM_ViewStyle_Tile_A4 { get { return mWM_ViewStyle_Tile_A4[mLocaleId]; } }

        /// <summary>
        /// ACL permission properties. Each returns the entry from its own array, even where the
        /// text matches a security column caption.
        /// </summary>
        public string ACL_Read { get { return mACL_Read[mLocaleId]; } }
        public string ACL_Write { get { return mACL_Write[mLocaleId]; } }
        public string ACL_Print { get { return mACL_Print[mLocaleId]; } }
        public string ACL_SaveAs { get { return mACL_SaveAs[mLocaleId]; } }

        /// <summary>
        /// Security column properties, the last group. Adding a caption means adding a five-entry
        /// array and a matching property, as in every other group.
        /// </summary>
        public string SecuCol_ReadOnly { get { return mSecuCol_ReadOnly[mLocaleId]; } }
        public string SecuCol_CopyPaste { get { return mSecuCol_CopyPaste[mLocaleId]; } }
        public string SecuCol_Print { get { return mSecuCol_Print[mLocaleId]; } }        
        public string SecuCol_SnapShot { get { return mSecuCol_SnapShot[mLocaleId]; } }
        public string SecuCol_Watermark { get { return mSecuCol_Watermark[mLocaleId]; } }
    }
}
