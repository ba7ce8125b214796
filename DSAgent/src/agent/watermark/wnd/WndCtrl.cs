using System;
using System.Collections.Generic;
using System.Drawing;
using DSShared.com.lanmeno.dsclient.property.config;

namespace DSAgent.com.lanmeno.dsclient.agent.watermark.wnd
{
    /// <summary>
    /// Finds where the screen watermark goes: the windows that show it (showList, their handles
    /// in showWndList), the windows that cover them (hidenList) and whether it covers the whole
    /// screen (screenWMType 1) or chosen windows (2).
    /// </summary>
    public class WndCtrl
    {
        public WatermarkWindow wmWindow;
        public List<ShowRectangle> showList = new List<ShowRectangle>();
        public List<IntPtr> showWndList = new List<IntPtr>();
        public List<Rectangle> hidenList = new List<Rectangle>();
        public String hidenList_DebugString = "";
        public int screenWMType = 0;

        /// <summary>Windows that never count as covering (ScreenListEx's hidden filter).</summary>
        public List<ScreenCheckProcess> filterHiddenWndList;

        public WndCtrl(WatermarkWindow wm)
        {
            this.wmWindow = wm;
            filterHiddenWndList = ScreenListCtrl.getInstance().hiddenFilterList;
            if (filterHiddenWndList == null)
            {
                filterHiddenWndList = new List<ScreenCheckProcess>();
            }
        }

        /// <summary>Starts a new scan with empty lists (a paint in progress keeps the old ones).</summary>
        public void cleanList()
        {
            showList = new List<ShowRectangle>();
            showWndList = new List<IntPtr>();
            hidenList = new List<Rectangle>();
            screenWMType = 0;
        }

        public virtual bool alwaysOnTopScreenWatermark()
        {
            return ConfigListCtrl.getInstance().alwaysOnTopScreenWatermark();
        }

        public virtual void getShowList()
        {
            cleanList();
        }
    }
}
