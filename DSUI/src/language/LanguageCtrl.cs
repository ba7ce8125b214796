/*
 * Keeps one wrapper per supported language, keyed by each language's static code, and tracks which
 * one is selected. initMenuItem must run before the menu-based lookups, because clickMenuItem
 * reads every entry's menuItem. A click checks only the matching item, stores its wrapper as
 * selected and applies that language through GUICtrl.
 */
using DSUI.com.lanmeno.dsclient.ui.form;
using System.Collections.Generic;

namespace DSUI.com.lanmeno.dsclient.ui.language
{
    public class LanguageCtrl
    {
        public Lang_Base selectLang;
        public Dictionary<string, Lang_Base> langTable;

        public LanguageCtrl()
        {
            langTable = new Dictionary<string, Lang_Base>();
            // The indexer assigns rather than adds, so two classes returning the same code would
            // leave only the later wrapper in the table.
            langTable[Lang_en_US.GetLanguage()] = new Lang_en_US();
            langTable[Lang_ja_JP.GetLanguage()] = new Lang_ja_JP();
            langTable[Lang_zh_CN.GetLanguage()] = new Lang_zh_CN();
            langTable[Lang_zh_TW.GetLanguage()] = new Lang_zh_TW();
            langTable[Lang_fa_IR.GetLanguage()] = new Lang_fa_IR();
        }

        public void initMenuItem(Form1 mainForm)
        {
            langTable[Lang_en_US.GetLanguage()].menuItem = mainForm.langENMI;
            langTable[Lang_ja_JP.GetLanguage()].menuItem = mainForm.langJAMI;
            langTable[Lang_zh_CN.GetLanguage()].menuItem = mainForm.langCNMI;
            langTable[Lang_zh_TW.GetLanguage()].menuItem = mainForm.langTWMI;
            langTable[Lang_fa_IR.GetLanguage()].menuItem = mainForm.langFAMI;
        }

        public Lang_Base initSelectLang(string language)
        {
            // An unknown code throws KeyNotFoundException and leaves the previous selection in
            // place.
            selectLang = langTable[language];
            return selectLang;
        }

        public Lang_Base getSelectLang()
        {
            return selectLang;
        }

        public Lang_Base getLanguageByMenuItem(DSToolStripMenuItem menuItem)
        {
            foreach (var item in langTable)
            {
                if (item.Value.menuItem == menuItem)
                {
                    return item.Value;
                }
            }
            // Null when no wrapper holds this menu item, as happens before initMenuItem has run.
            return null;
        }

        public void clickMenuItem(DSToolStripMenuItem menuItem)
        {
            foreach (var item in langTable)
            {
                if (item.Value.menuItem == menuItem)
                {
                    this.selectLang = item.Value;
                    selectLang.menuItem.Checked = true;
                }
                else
                {
                    item.Value.menuItem.Checked = false;
                }
            }
            // When nothing matched, a prior selection stays in selectLang and is applied again,
            // even though its item was just unchecked; with no prior selection, nothing is
            // applied.
            if (selectLang != null)
            {
                selectLang.changeToLanguage();
            }
        }
    }
}
