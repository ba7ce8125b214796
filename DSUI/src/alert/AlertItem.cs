/*
 * Plain record that pairs an alert type code with the time it applies.
 */
using System;

namespace DSUI.com.lanmeno.dsclient.ui.alert
{
    public class AlertItem
    {
        public int type;
        public DateTime doTime;
    }
}
