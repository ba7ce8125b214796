using System;
using System.Collections.Generic;
using System.Threading;

using DSShared.com.lanmeno.dsclient.util;

using ClientStub_CSharp;
using ClientStub_CSharp.com.lanmeno.clientstub;

using DSUI.com.lanmeno.dsclient.ui.net;

namespace DSUI.com.lanmeno.dsclient.ui.log{
public class EventLogCtrl : LogCtrl{
    private     Object QueueLock = new Object();
    
    public      List<Log>  logQueue;


    private     bool isWorker;

    private     AutoResetEvent stopEvent = new AutoResetEvent(false);
                
    private     Thread threadInstance;
    
    public EventLogCtrl()
        : base()
    {
        logQueue   = new List<Log>();
    }
    
    

    // pop前面一者(FIFO)
    private Log lookupQueue(){
        lock(QueueLock){
            if( logQueue.Count == 0 ){
                return null;
            }

            Log log = logQueue[0];
            logQueue.Remove(log);
            return log;
        }
    }
    
    private void saveQueue(){
        lock(QueueLock){
            foreach(Log log in logQueue){
                try{
                    saveLog(log);
                }catch (Exception e){
                    Logger.getInstance().logException(e);
                }
            }

            logQueue.Clear();
        }

    }

    public override bool log(Log log){
        if( log.currentTime == 0 ){
            log.currentTime   = GUtilCtrl.getInstance().convertToCLongTime(DateTime.Now);
        }
        log.clientInfo = NetCtrl.getInstance().getClientInfo();


        lock(QueueLock){
            logQueue.Add(log);
            stopEvent.Set();
        }

        return true;
    }


	public void startEventCtrl(){
		isWorker = true;

        threadInstance = new Thread(new ThreadStart(this.handleQueue));
        threadInstance.Start();
	}
	
	public void stopEventCtrl(){	
		isWorker = false;

        stopEvent.Set();

        try {
            threadInstance.Join(5000);

        }catch(Exception e){
            Logger.getInstance().logException(e);
        }
	}


	protected void handleQueue(){
		while( isWorker ){
			try{
				Log  log = lookupQueue();
				
				bool trySending = true;

				while( isWorker  && (log != null ) ){
                    int staus = -1;
                    if( isWorker && trySending ){
                        staus = log.sendLogToPS();
                    }
					
					//  失敗狀況
                    if( staus != Global.DSClientStatus_Normal ){
                        trySending = false;
                        saveLog(log);
                    
                    }
                    
                    //  成功傳送時 
                    //   - 1.可能需要發送多個LOG
                                        
					if( isWorker ){
						log = lookupQueue();
					}
				}
			} catch(Exception e){
				Logger.getInstance().logException(e);
			}

            if( isWorker ){
                stopEvent.WaitOne(5000);
            }
		}
        
        
        saveQueue();
	}
	
}
}
