/*
 * Turns off client version checking: the override of checkClientVersion does nothing, so no update
 * mode lookup, version comparison or download ever runs in this mode.
 */
using System.Windows.Forms;
using DSUI.com.lanmeno.dsclient.ui.net;
using DSUI.com.lanmeno.dsclient.ui.property;
using DSLib.com.lanmeno.dslib.form;
using DSShared.com.lanmeno.dsclient.util;
using DSUI.com.lanmeno.dsclient.ui.mode;

namespace DSUI.com.lanmeno.dsclient.ui.mode {
    public class MultiSession_UpdateClientCtrl : UpdateClientCtrl {
        public override void checkClientVersion() {
            //DO NOTHING
        }
    }
}
