using DSShared.com.lanmeno.dsclient.util;

namespace DSUI.com.lanmeno.dsclient.ui.mode
{
    /// <summary>
    /// Result codes that ModeCtrl.loginError explains: the agent's exit codes (the DSAGENT_* names
    /// are DSAgent's Global.DSAgent_Exit_Code_* values, which the agent leaves in
    /// UISettingCtrl.DSAgent_Exit_Code) and the login refusals that have no number of their own
    /// among Global's LOGIN_* codes.
    /// </summary>
    public enum RetValue
    {
        DSAGENT_UNEXPECTED_ERROR = Global.DSAgent_Exit_Code_UnhandledException,
        DSAGENT_ERROR_ARGUMENT = Global.DSAgent_Exit_Code_Parameter_Error,
        DSAGENT_OUT_OF_WORK = Global.DSAgent_Exit_Code_Exception,
        DSAGENT_OUT_OVER_ONE_PROGREM = Global.DSAgent_Exit_Code_Already_Started,
        DSAGENT_OUT_START_ONE_PROGREM = Global.DSAgent_Exit_Code_Start_DS_x86_x64_Failed,
        DSAGENT_SESSION_EXPIRE = Global.DSAgent_Exit_Code_Auto_Exit,
        DSAGENT_OUT_UNTRUST_DATETIME = Global.DSAgent_Exit_Code_Illegal_Time,
        DSAGENT_POLICY_OFFLINE_EXPIRE = Global.DSAgent_Exit_Code_Expire_Offline_Time,
        DSAGENT_DSKERNEL_OFFLINE_EXPIRE = Global.DSAgent_Exit_Code_Expire_Network_Brokern_Time,
        DSAGENT_FILECMD_PROCESS_ERROR = Global.DSAgent_Exit_Code_FileCmd_Handle_Error,
        DSAGENT_RUN_START_IPC_FAILED = Global.DSAgent_Exit_Code_Ipc_Channel_Start_Failed,
        DSAGENT_RUN_TCP_IPC_FAILED = Global.DSAgent_Exit_Code_Tcp_Channel_Start_Failed,
        DSAGENT_GOT_FINISH_NOTIFY = Global.DSAgent_Exit_Code_Stop_Agent,
        DSAGENT_RUN_START_TCP_FAILED = Global.DSAgent_Exit_Code_Socket_Server_Start_Failed,
        DSAGENT_SLOGIN_SERVER_FAIL = Global.DSAgent_Exit_Code_SessionData_Receive_Failed,
        DSAGENT_SRSYNC_POLICY_FAIL = Global.DSAgent_Exit_Code_Policy_Receive_Failed,
        DSAGENT_DRIVER_STATE_NOT_LOAD = Global.DSAgent_Exit_Code_Vault_Kernal_Not_Alive,
        DSAGENT_CANNOT_START_VM = Global.DSAgent_Exit_Code_Inside_VMWare_VPC_XEN_HyperV,

        /// <summary>The server's licences for clients are all in use.</summary>
        LOGIN_OUT_OF_LICENSE = 8,
        /// <summary>The login falls outside the working time the server allows; the client exits.</summary>
        LOGIN_OUT_OF_WORK = 9,
        /// <summary>The host works with an offline licence file and may not log in online.</summary>
        LOGIN_USE_OFFLINE_FILE = 10
    }
}
