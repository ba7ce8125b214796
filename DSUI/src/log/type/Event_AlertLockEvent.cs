using System;
using System.Collections;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

using DSUI.com.lanmeno.dsclient.ui.alert;

using ClientStub_CSharp;
using ClientStub_CSharp.com.lanmeno.clientstub;
using ClientStub_CSharp.com.lanmeno.clientstub.alert;
using DSShared.com.lanmeno.dsclient.util;

namespace DSUI.com.lanmeno.dsclient.ui.log.type{
public class Event_AlertLockEvent : Log{
	public const int AlertEvent_AlertLock     = 0;
	public const int AlertEvent_AlertUnlock   = 1;
	public const int AlertEvent_ComputerUnlock = 2;
	
    public int eventType;
    public int alertType;
    public DateTime time;
    public AlertLock alertLock;
    public int unlockType;
    
    
    public override String buildLogStr(){
        IsoDateTimeConverter converter = new IsoDateTimeConverter();
        converter.DateTimeFormat = "yyyy-MM-dd HH:mm:ss.fffzzz";
        
        return JsonConvert.SerializeObject(this, Formatting.None, converter);
    }

    public override int parseLogStr(String logStr){
        if( (logStr == null) || (logStr.Length == 0) ){
            return -1;
        } 
        
        try{
        	Event_AlertLockEvent log = JsonConvert.DeserializeObject<Event_AlertLockEvent>(logStr);
        
        	this.eventType = log.eventType;
            this.alertType = log.alertType;
            this.time      = log.time;

            this.alertLock  = log.alertLock;
            this.unlockType = log.unlockType;

            return Global.DSClientStatus_Normal;
            
        }catch(Exception e){
            Logger.getInstance().logMsg("LogMgr.parseLogStr error.(logStr:[" + logStr + "])");
            Logger.getInstance().logException(e);
            
            return -1;
        }
    }

    protected int setLogToPS_AlertLock(){
        AlertLockAPI api = new AlertLockAPI(
        		GUICtrl.getInstance().netCtrl.serverIP,
        		GUICtrl.getInstance().netCtrl.serverPort,
       			GUICtrl.getInstance().netCtrl.webPath,
        		GUICtrl.getInstance().netCtrl.getClientInfo(),
        		this.alertType,
        		AlertLock.toJsonStr(alertLock)
        );
        api.doPost();

	 	return api.retCode;
    }

    protected int setLogToPS_AlertUnlock(){
        AlertUnlockAPI api = new AlertUnlockAPI(
        		GUICtrl.getInstance().netCtrl.serverIP,
        		GUICtrl.getInstance().netCtrl.serverPort,
            GUICtrl.getInstance().netCtrl.webPath,
        		GUICtrl.getInstance().netCtrl.getClientInfo(),
        		this.alertType,
                AlertLock.toJsonStr(this.alertLock),
        		this.unlockType
        );
        
        api.doPost();

        return api.retCode;
    }
    
    
    protected int setLogToPS_ComputerUnlock(){
    	//  m-秒.
		long convertTime = GUtilCtrl.getInstance().converDateTimeToJavaMilliSecond(this.time) ;
		
		ComputerUnlockAPI api = new ComputerUnlockAPI(
				GUICtrl.getInstance().netCtrl.serverIP,
				GUICtrl.getInstance().netCtrl.serverPort,
                GUICtrl.getInstance().netCtrl.webPath,
				GUICtrl.getInstance().netCtrl.getClientInfo(),				
				convertTime
		);
		api.doPost();
		return api.retCode;
    }

    public override int sendLogToPS(){
        try{
            switch(eventType){
                case AlertEvent_AlertLock:
                    return this.setLogToPS_AlertLock();

                case AlertEvent_AlertUnlock:
                    return this.setLogToPS_AlertUnlock();

				case AlertEvent_ComputerUnlock:
					return this.setLogToPS_ComputerUnlock(); 
            }
        } catch(Exception e){
            Logger.getInstance().logException(e);
        }

        return -1;
    }



    public override int sendLogToPS(IList list){
        int staus = -1;
        try{
            foreach( Event_AlertLockEvent log in list ){
                staus = log.sendLogToPS();
                if( staus != Global.DSClientStatus_Normal ){
                    return staus;
                }
            }

            return Global.DSClientStatus_Normal;            
        }catch(Exception e){
            Logger.getInstance().logException(e);
        }

        return -1;
    }

}
}
