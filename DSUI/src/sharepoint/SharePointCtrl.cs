using System;
using System.Collections.Generic;
using DSShared.com.lanmeno.dsclient.property.config;

namespace DSUI.com.lanmeno.dsclient.ui.sharepoint
{
    /// <summary>
    /// The front end's side of SharePoint mode (ConfigList EnableSharePointMode, as DSAgent's
    /// SharePointCtrl): with the mode on, the network (UNC) paths of the working list stay in it,
    /// since the SharePoint libraries are reached through them; with it off they are taken out.
    /// </summary>
    public class SharePointCtrl
    {
        public static SharePointCtrl thisInstance;

        public static SharePointCtrl getInstance()
        {
            if (thisInstance == null)
            {
                if (ConfigListCtrl.getInstance().isEnableSharePointMode())
                    thisInstance = new SharePointCtrl();
                else
                    thisInstance = new DisableSharePointCtrl();
            }
            return thisInstance;
        }

        public virtual void addSystemWorkingPath(List<String> list)
        {
        }
    }

    public class DisableSharePointCtrl : SharePointCtrl
    {
        /// <summary>
        /// Removes the paths that start with "\\" (\\server\share\...).
        /// </summary>
        public override void addSystemWorkingPath(List<String> list)
        {
            list.RemoveAll(p => p != null && p.StartsWith("\\\\"));
        }
    }
}
