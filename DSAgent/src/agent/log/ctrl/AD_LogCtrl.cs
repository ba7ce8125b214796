using DSAgent.com.lanmeno.dsclient.agent.log.log;

namespace DSAgent.com.lanmeno.dsclient.agent.log.ctrl
{
    /// <summary>
    /// The access-denied logs, one file set each in the user log folder.
    /// </summary>
    public class AD_Print_LogCtrl : LogCtrl
    {
        public AD_Print_LogCtrl() : base("ds-ad-print") { }
        public override string getLogCtrlName() { return "AD_Print_LogCtrl"; }
        public override Log factoryLog() { return new Log_AD_Print(); }
    }

    public class AD_PrintScreen_LogCtrl : LogCtrl
    {
        public AD_PrintScreen_LogCtrl() : base("ds-ad-printscreen") { }
        public override string getLogCtrlName() { return "AD_PrintScreen_LogCtrl"; }
        public override Log factoryLog() { return new Log_AD_PrintScreen(); }
    }

    public class AD_AltPrintScreen_LogCtrl : LogCtrl
    {
        public AD_AltPrintScreen_LogCtrl() : base("ds-ad-altprintscreen") { }
        public override string getLogCtrlName() { return "AD_AltPrintScreen_LogCtrl"; }
        public override Log factoryLog() { return new Log_AD_AltPrintScreen(); }
    }

    public class AD_CaptureSoftware_LogCtrl : LogCtrl
    {
        public AD_CaptureSoftware_LogCtrl() : base("ds-ad-capturesoftware") { }
        public override string getLogCtrlName() { return "AD_CaptureSoftware_LogCtrl"; }
        public override Log factoryLog() { return new Log_AD_CaptureSoftware(); }
    }

    public class AD_CopyPaste_LogCtrl : LogCtrl
    {
        public AD_CopyPaste_LogCtrl() : base("ds-ad-copypaste") { }
        public override string getLogCtrlName() { return "AD_CopyPaste_LogCtrl"; }
        public override Log factoryLog() { return new Log_AD_CopyPaste(); }
    }
}
