using DSShared.com.lanmeno.dsclient.util;

namespace DSUI.com.lanmeno.dsclient.ui.log.type{
public class EventCtrl_AlertLockEvent : EventLogCtrl{

    public EventCtrl_AlertLockEvent()
        : base()
    {
        logTmpFilename  = GUtilCtrl.getInstance().getUserLogPath(Global.EventAlertLockEvent_TmpFile);
        logSendFilename = GUtilCtrl.getInstance().getUserLogPath(Global.EventAlertLockEvent_SendFile);
        logCutFilename  = GUtilCtrl.getInstance().getUserLogPath(Global.EventAlertLockEvent_CutFile);
    }

    public override Log factoryLog(){
        return new Event_AlertLockEvent();
    }

}
}
