using System;
using System.Threading;
using ClientStub_CSharp;
using ClientStub_CSharp.com.lanmeno.clientstub;
using ClientStub_CSharp.com.lanmeno.clientstub.alert;
using DSShared.com.lanmeno.dsclient.util;
using DSUI.com.lanmeno.dsclient.ui.alert;
using DSUI.com.lanmeno.dsclient.ui.log.type;
using DSUI.com.lanmeno.dsclient.ui.net;

namespace DSUI.com.lanmeno.dsclient.ui.log{
public class LogMgr{
    
    private  LogCtrl_ClientSetFileRoleToken csfrt_LogCtrl;
    private  LogCtrl_ClientDecryptFiles     cdf_LogCtrl;
    private  LogCtrl_ClientEncryptFiles     cef_LogCtrl;

    private  LogCtrl_InfoForFreeViewer      iffv_LogCtrl;

    private  LogCtrl_ClientCustomize        cc_LogCtrl;
    private  LogCtrl_ClientOutOfVault       oov_LogCtrl;



    private EventCtrl_AlertLockEvent        ale_EventCtrl;
    

    public long syncLogInterval = 5 * 60 * 1000;
    


    private bool               isWorker;

    private AutoResetEvent wakeupSleep = new AutoResetEvent(false);

    public LogMgr()
    {
        csfrt_LogCtrl = new LogCtrl_ClientSetFileRoleToken();
        cdf_LogCtrl   = new LogCtrl_ClientDecryptFiles();
        cef_LogCtrl   = new LogCtrl_ClientEncryptFiles();

        iffv_LogCtrl  = new LogCtrl_InfoForFreeViewer();

        cc_LogCtrl    = new LogCtrl_ClientCustomize();
        oov_LogCtrl   = new LogCtrl_ClientOutOfVault();
        
        ale_EventCtrl  = new EventCtrl_AlertLockEvent();
    }
    
    public void startSyncLogToServer(){
        ale_EventCtrl.startEventCtrl();

        //log 為 堆疊日誌-送出時批次送出較佳
        this.isWorker  = true;
        wakeupSleep.Reset();
                
        Thread thread = new Thread(new ThreadStart(this.syncLogToServer_run));
        thread.Start();
    }
    
    public void stopSyncLogToServer(){
        ale_EventCtrl.stopEventCtrl();


        this.isWorker  = false;
        wakeupSleep.Set();
    }

    public void triggerSyncLogToServer(){
        if(this.isWorker){
            this.wakeupSleep.Set();
        }
    }
    
    public void  syncLogToServer_run(){

        wakeupSleep.WaitOne(60000);
        
        while( isWorker){
			ale_EventCtrl.syncIOLog();
            
            csfrt_LogCtrl.syncIOLog();
            
            cdf_LogCtrl.syncIOLog();
            cef_LogCtrl.syncIOLog();

            iffv_LogCtrl.syncIOLog();


            cc_LogCtrl.syncIOLog();
            oov_LogCtrl.syncIOLog();
			
            wakeupSleep.WaitOne((int)syncLogInterval);
            
		}
	}
    

	public void log_ClientSetFileRoleToken(bool trySendToServer,
        int logType, string filename, int[] roles, int[] acls,
        int[] old_roles, int[] old_acls,
        String dstFilename = null){
	
        Log_ClientSetFileRoleToken log = new Log_ClientSetFileRoleToken();
        
        log.trySendToServer = trySendToServer;        
        log.logType     = logType;
        log.filename    = filename;
        log.roles       = roles;
        log.acls        = acls;
        log.old_roles   = old_roles;
        log.old_acls    = old_acls;
        log.dstFilename = dstFilename;
        csfrt_LogCtrl.log(log);
	}

    public void log_ClientDecryptFiles(bool trySendToServer,
        int logType, string filename, 
        String dstFilename = null)
    {
        
        Log_ClientDecryptFiles log = new Log_ClientDecryptFiles();
        
        log.trySendToServer = trySendToServer;
        log.logType    = logType;
        log.filename   = filename;
        log.dstFileName = dstFilename;
	
        cdf_LogCtrl.log(log);
    }
    
    public void log_ClientEncryptFiles(bool trySendToServer,
        int logType, string filename, 
        String dstFilename = null)
    {
        Log_ClientEncryptFiles log = new Log_ClientEncryptFiles();
        
        log.trySendToServer = trySendToServer;
        log.logType    = logType;
        log.filename   = filename;
        log.dstFileName = dstFilename;
	
        cef_LogCtrl.log(log);
    }
    
    public void log_ClientOutOfVault(bool trySendToServer,
        int logType, string vfile, string ofile)
    {
        Log_ClientOutOfVault log = new Log_ClientOutOfVault();
        
        log.trySendToServer = trySendToServer;
        log.logType = logType;
        log.vaultFilename = vfile;
        log.outFilename = ofile;
	
        oov_LogCtrl.log(log);
    }
	
    public void log_InfoForFreeViewer(bool trySendToServer,
        int type, long startTime, long endTime, int openTimes,
			String hostID, String fileSignature,
    	String filename,
    	String dstFilename = null){
    	
    	Log_InfoForFreeViewer log = new Log_InfoForFreeViewer();

        log.trySendToServer = trySendToServer;        
        log.type             = type;
        log.startTime        = startTime;
        log.endTime          = endTime;
        log.openTimes        = openTimes;
        log.hostID           = hostID;
        log.fileSignature    = fileSignature;

        log.filename         = filename;
        log.dstFilename      = dstFilename;
    	
    	iffv_LogCtrl.log(log);
    }
    
   
    public void log_ClientCustomize(int category, int type, 
                                       string filename, string description){
        
        Log_ClientCustomize log = new Log_ClientCustomize();
        
        log.category         = category;
        log.type             = type;
        log.filename         = filename;
        log.description      = description;

        cc_LogCtrl.log(log);
    }

    
    public void event_AlertLockEvent(
                int eventType,
                int alertType, 
                AlertLock alertLock,
                int unlockType){
        
        Event_AlertLockEvent log = new Event_AlertLockEvent();
        
        log.eventType     = eventType;
        log.alertType     = alertType;
        log.time          = DateTime.Now;
        log.alertLock     = alertLock;
        log.unlockType    = unlockType;
        
        ale_EventCtrl.log(log);
    }

}
}
