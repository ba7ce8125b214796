using System;
using System.Collections.Generic;
using System.IO;
using DSShared.com.lanmeno.dsclient.util;
using DSUI.com.lanmeno.dsclient.ui.net;


namespace DSUI.com.lanmeno.dsclient.ui.log{
public class LogCtrl{
    
    public string logTmpFilename; 
    public string logSendFilename;
    public string logCutFilename;
    
    public FileStream fpTmpLog;
    public StreamWriter fpTmpWriter;
    public FileStream     fpSendLog;
    public StreamReader   fpSendReader;
    
    protected  Object    tmpLogLock = new Object();

    public LogCtrl()
    {
    }
    
    
    // 子類別可以override底下兩method
    public virtual Log factoryLog()
    {
        return new Log();
    }
    
    public virtual bool log(Log log)
    {
        if( log.currentTime == 0 ){
            log.currentTime   = GUtilCtrl.getInstance().convertToCLongTime(DateTime.Now);
        }
        log.clientInfo = NetCtrl.getInstance().getClientInfo();
		
        saveLog(log);
        
        return false;
    }
    
	public void saveLog(Log log){
	    lock(tmpLogLock){
	        openTmpLogger();
			try{
				String logStr = log.buildLogStr();
				
				fpTmpWriter.WriteLine(logStr);
			}finally{
			    closeTmpLogger();
			}
	    }
	}    
    
	public void openTmpLogger(){
	    try{
    		fpTmpLog = new FileStream(logTmpFilename, FileMode.Append);
    		fpTmpWriter = new StreamWriter(fpTmpLog);
    		
	    } catch (DirectoryNotFoundException e){
    		Logger.getInstance().logException(e);
    	}
	}
	

	public void closeTmpLogger(){
		try{
		  	fpTmpWriter.Close();
		  	fpTmpLog.Close();

		} catch(Exception e ){
		    Logger.getInstance().logException(e);
		}
	}


	public int openSendLogger(){
	    
    	try {
    		fpSendLog = new FileStream(logSendFilename, FileMode.Open);
    		fpSendReader = new StreamReader(fpSendLog);

      		return Global.DSClientStatus_Normal;
    	} catch(Exception) {
    	    return -1;
    	}
	    
	}
	
	
	public void closeSendLogger(){
		try{
			fpSendReader.Close();
		  	fpSendLog.Close();

		} catch(Exception e ){
		    Logger.getInstance().logException(e);
		}
	}
	
	public void syncIOLog(){

        try{
    		if( File.Exists(logSendFilename) ){
			    if( this.sendIOLog(1000) != Global.DSClientStatus_Normal ){
        		    return ;
			    }
    		}
    		
    		lock(tmpLogLock){
        		if( File.Exists(logTmpFilename)  ){
                    File.Move(logTmpFilename,  logSendFilename);
                }
            }

    		if( File.Exists(logSendFilename) ){
        		this.sendIOLog(1000);
    		}
    		
        }catch(Exception e){
            Logger.getInstance().logException(e);
        }
	}	


	//  controlException移至syncIOLog()內, 使清理 tmpLog (交誼至sendLog)作業必須執行
	public int sendIOLog(){
	    
	    List<Log> logList = new List<Log>();
	    
		openSendLogger();
		
		String logStr = fpSendReader.ReadLine();
		
		while( logStr != null ){
		    Log log = factoryLog();
		    
		    if( log.parseLogStr(logStr) == Global.DSClientStatus_Normal ){
	            logList.Add(log);
	        }
		    
		    logStr = fpSendReader.ReadLine();
		}
		
		closeSendLogger();
		
		if( logList.Count != 0 ){
		    int status = factoryLog().sendLogToPS(logList);
		    if( status != Global.DSClientStatus_Normal ){
		        return status;
		    }
		}
		
        File.Delete(logSendFilename);             
	    return Global.DSClientStatus_Normal;
	}	
	

	// -> 一次讀取一定筆(sendSize)數寫至log device
	public int sendIOLog(int sendSize) {
        while( true ){
            string[] readAry = readFromFile(sendSize);
            if ( readAry.Length == 0 ){
                break;
            }

           

            int status = sendIOLog(readAry);
            if( status != Global.DSClientStatus_Normal ){
                return status;
            }
            cutFromFile(readAry);
        }
	    
	    return Global.DSClientStatus_Normal;
	}
	

	
	public int sendIOLog(string[] readAry) {
	    
        if (readAry.Length == 0){
            return Global.DSClientStatus_Normal;
        }

        List<Log> logList = new List<Log>();
	    
        foreach (string logStr in readAry){
		    Log log = factoryLog();
		    
		    if( log.parseLogStr(logStr) == Global.DSClientStatus_Normal ){
	            logList.Add(log);
	        }
	    }
		
		if( logList.Count != 0 ){
		    int status = factoryLog().sendLogToPS(logList);
		    if( status != Global.DSClientStatus_Normal ){
		        return status;
		    }
		}
	    
	    return Global.DSClientStatus_Normal;
	}	
	

	
	protected  string[] readFromFile(int sendSize){
	    List<string> buffer = new List<string>();
	    
	    if( openSendLogger() != Global.DSClientStatus_Normal ){
	        return new string[0];
	    }
	    
	    string logStr = fpSendReader.ReadLine();
	    int readCount = 0;
	    while( logStr != null ){
	        buffer.Add(logStr);
	        logStr = fpSendReader.ReadLine();
	        readCount ++;
	        
	        if( readCount >= sendSize ){
	            break;
	        }
	    }
	    
	    closeSendLogger();
		
	    return buffer.ToArray();
	}
	

	protected void cutFromFile(String[] ary){
	    File.Delete(logCutFilename);
	    
	    string line = string.Empty;
        int readCount = 0;
        int writerCount =0;
        using (var reader = new StreamReader(logSendFilename))
        using (var writer = new StreamWriter(logCutFilename))
        {
            while((line = reader.ReadLine()) != null){
                readCount ++;
                
                if( readCount > ary.Length ){
                    writer.WriteLine(line);
                    writerCount ++;
                }
            }
        }

        if(File.Exists(logSendFilename)){
            File.Delete(logSendFilename);
        }
        if( writerCount > 0 ){
            try{
                File.Move(logCutFilename,  logSendFilename);
            }catch(Exception){
            }
        } else {
            File.Delete(logCutFilename);
        }
	}
	

}
}
