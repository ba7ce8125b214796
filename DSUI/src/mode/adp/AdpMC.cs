using System;
using System.Diagnostics;

using DSLib.com.lanmeno.dslib.form;

using ClientStub_CSharp.com.lanmeno.clientstub.alert.grid.wwindow;

using DSShared.com.lanmeno.dsclient.property.config;
using DSShared.com.lanmeno.dsclient.property.kvar.publickey.util;
using DSShared.com.lanmeno.dsclient.util;

using DSDeployShared.business.dsapiByJson.multipart;

using DSUI.com.lanmeno.dsclient.ui.mode.online.server;

using DSUI.com.lanmeno.dsclient.ui.net;

using DSLib.com.lanmeno.dslib.form.retry;
using DSLib.com.lanmeno.dslib.form.retry.data;

namespace DSUI.com.lanmeno.dsclient.ui.mode.adp{
public class AdpMC : ModeCtrl, IEnforceLogoutFormOwner, IDSEventReceiver{
	public   ServerEventCtrl serverEventCtrl;

    public EnforceLogoutCtrl enforceLogoutCtrl;
    public EnforceLogoutCtrl_LicenseOverflow enforceLogoutCtrl_LicenseOverflow;


	public  void userLogout(){
		Logger.getInstance().logMsg("[注意] DS-Client 收到強制登出事件, User 立刻執行強制登出.");
        GUICtrl.getInstance().menuExit(true);
	}
	
	
	public  void enforceLogout(String reason){
        Process.Start(new ProcessStartInfo(Global.DSMessageExe){
                WorkingDirectory = Global.CurrentDirectory,
                Arguments = "\"" + (reason ?? "").Replace("\"", "'") + "\""
        });
        
        Logger.getInstance().logMsg("[注意] DS-Client 收到強制登出事件, 於時間到時, 被 DS-Client 強制登出.(" + reason + ")");
        
        GUICtrl.getInstance().menuExit(false, true);
	}


	public    ServerEventCtrl getServerEventCtrl(){
		return serverEventCtrl;
	}
	
	public static void gui_initUI(){

	}
	

	public AdpMC(){
		serverEventCtrl = new ServerEventCtrl_OldMode();

		enforceLogoutCtrl              = new EnforceLogoutCtrl(GUICtrl.getInstance().dsFormLib, this);
		enforceLogoutCtrl_LicenseOverflow = new EnforceLogoutCtrl_LicenseOverflow(GUICtrl.getInstance().dsFormLib, this);
	}
	

	public static ModeCtrl selectModeByAgent(){	    
	    return new AdpMC();	    
	}

	public static ModeCtrl selectMode(){	    
	    return new AdpMC();	    
	}

	
	public override String getNotifyIconName(){
	    if( this.loginState == 1 ){
	        return "ExchangeIcon";
	    }
	    return "InitIcon";
	}

    public override void initModeUI(){
        Form1 form1 = GUICtrl.getInstance().mainForm;
        
        form1.aboutMI.Visible = true;
        form1.aboutMI.Enabled = true;
        
        form1.settingMI.Visible      = false;
        form1.systemConfigMI.Visible = false;
		form1.importOfflineMI.Visible  = false;
        form1.emailOfflineMI.Visible = false;
        form1.loginMI.Visible        = false;
        form1.logoutMI.Visible       = false;
        form1.exitMI.Visible         = true;
        form1.exitMI.Enabled         = true;
    }
    
    public override void  setLoginProcessUI(){
    	Form1 form1 = GUICtrl.getInstance().mainForm;

        NetCtrl.getInstance().setConnectDS();
    }
    

    public override void  setLoginSuccessUI(){
        base.setLoginSuccessUI();

        GUICtrl.getInstance().mainForm.aboutMI.Enabled = true;
        GUICtrl.getInstance().setNotifyIconIcon();
        GUICtrl.getInstance().setNotifyIconMsg(GUICtrl.getInstance().getResString("InfoMsg_AdpMC_Msg1"));
        GUICtrl.getInstance().setNotifyIconBalloonTip(GUICtrl.getInstance().getResString("InfoMsg_AdpMC_Msg2"));
    }
    
    
    public override void  setLoginCancelUI(){
        base.setLoginCancelUI();

    	GUICtrl.getInstance().initUI();
    	
    	GUICtrl.getInstance().guiExit("");
    }
    
    public override int doLoginProcess(){
        this.setLoginProcessUI();
        

        WaitingForm waitForm = GUICtrl.getInstance().showWaitingForm(
                                                                GUICtrl.getInstance().getResString("InfoMsg_AdpMC_Msg3") 
                                                                /*'推播檔案(Push files) 請稍後'*/
                                            );
        

        
        if( configCtrl.checkAllConfigExist() == false ){
            GUICtrl.getInstance().closeWaitingForm(waitForm);
            
            loginError(5);
            this.setLoginCancelUI();
            return 5;
        }
        

    	int result = 6;
    	
        if( 0 == GUICtrl.getInstance().agentBroker.startAgent_AdpMode() ){
            result = 1024;

            this.loginSuccess_InitAgentInfo();
        }

    	if( ( result  == 1024) ){
    		
            GUICtrl.getInstance().closeWaitingForm(waitForm);
                        
    		this.loginSuccess();

    		return 0;
    	} else {
            GUICtrl.getInstance().closeWaitingForm(waitForm);
            
            loginError(result);
            this.setLoginCancelUI();
            return 1;
    	}
    }
    
    public override void loginSuccess_InitAgentInfo(){
        base.loginSuccess_InitAgentInfo();
    }

    public override int loginSuccess(){
        GUICtrl.getInstance().eventCtrl.ui_loginSuccess();
        
        
        this.setLoginSuccessUI();

        NetCtrl.getInstance().loginSuccess(
                DSShared.com.lanmeno.dsclient.util.Global.DSClientStatus_Normal
        );
        
        if( ConfigListCtrl.getInstance().isAdpConnectLessMode() == false ){
            serverEventCtrl.initServerEventThread();
        }
        
        return 0;
    }
    

    public override int doLogoutProcess(bool isEnforcement){
        return doLogoutProcess(isEnforcement, 
                    "Title_WaitingForm_Msg2",  //text: '登出中, 請稍後'
                    "InfoMsg_AdpMC_Msg5",   // text: '系統將在[2]分鐘後關閉.'
                    "InfoMsg_AdpMC_Msg4"    // text : '2'
                    );
    }
    
    public override void setLogoutSuccessUI(){
        base.setLogoutSuccessUI();

        enforceLogoutCtrl.cancelCtrl();
        ((EnforceLogoutCtrl)enforceLogoutCtrl_LicenseOverflow).cancelCtrl();
    }

    public override int doLogoutProcess(bool isEnforcement, 
                            String msgTitle, String msgCode, String errorCode){
        if( isEnforcement == false ){
            if( checkHasProtectAppRunning(errorCode, false) ){
                return 1;
            }
        } else{
            checkHasProtectAppRunning(errorCode, true);
        }
        

        this.setLogoutProcessUI();
                                        
        WaitingForm waitForm = GUICtrl.getInstance().showWaitingForm(
                                    msgTitle
                                    /*'登出中, 請稍後'*/, 
                                    GUICtrl.getInstance().getResString(msgCode)
                                    /*'系統將在[2]分鐘後關閉.'*/
                              );

        GUICtrl.getInstance().agentBroker.stopAgent();

        NetCtrl.getInstance().doLogoutProcess();


        if( ConfigListCtrl.getInstance().isAdpConnectLessMode() == false ){
            serverEventCtrl.closeServerEventCtrl();
        }


        GUICtrl.getInstance().eventCtrl.ui_Logout_atWorkingDialog();
                
        GUICtrl.getInstance().closeWaitingForm(waitForm);

        this.setLogoutSuccessUI();

        return 0;
    }
    
	
}
}
