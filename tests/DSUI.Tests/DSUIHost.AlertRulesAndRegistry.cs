using System.Collections.Generic;
using System.Linq;
using ClientStub_CSharp.com.lanmeno.clientstub.user.data;
using DSUI.com.lanmeno.dsclient.ui;
using DSUI.com.lanmeno.dsclient.ui.alert;
using DSUI.com.lanmeno.dsclient.ui.net;

namespace DSUI.Tests
{
    /// <summary>The session's alert rules, and the values of the user's registry.</summary>
    public partial class DSUIHost
    {
        /// <summary>
        /// The session's alert rules of one type (AlertMgr.AlertType_*), each as the server's
        /// session data lists it ("type,unit,duration,overTime"), taken up as a setting change
        /// takes them (AlertMgr.init_SettingChange), in place of those of the stand-in's session data
        /// (data/alertrules.txt: no decrypt rule, delete and copy "2,M,1,10" and "3,M,1,10").
        /// </summary>
        public void SetAlertRules(int type, params string[] rules)
        {
            OnUI(() =>
            {
                List<ClientAlertRule> list = rules.Select(r => new ClientAlertRule(r)).ToList();
                SessionData session = NetCtrl.getInstance().sessionData;
                if (type == AlertMgr.AlertType_Decrypt)
                    session.alert_DecryptRules = list;
                else if (type == AlertMgr.AlertType_Delete)
                    session.alert_DeleteRules = list;
                else
                    session.alert_CopyRules = list;
                GUICtrl.getInstance().modeCtrl.alertMgr.init_SettingChange();
                return 0;
            });
        }

        /// <summary>A value of the current user's registry as DSUI sees it (Mono's registry); null when missing.</summary>
        public string UserRegistry(string key, string name)
        {
            using (Microsoft.Win32.RegistryKey k = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(key))
                return k == null || k.GetValue(name) == null ? null : k.GetValue(name).ToString();
        }
    }
}
