using System;
using System.IO;
using DSShared.com.lanmeno.dsclient.util;

namespace DSUI.com.lanmeno.dsclient.ui.mode.config
{
public class ConfigItem{
	public static  String  ConfigItemType_CheckAndDownload = "+";
	public static  String  ConfigItemType_Delete           = "-";
	
	public  String type;
    public  String filename;

	public  ConfigDownloadListFile listFile;
	
	public ConfigItem(ConfigDownloadListFile file){
		this.listFile = file;
	}
	

	public int parseFileString(String str){
	    if( (str == null) || (str.Length == 0) ){
	        return -1;
	    }

	    type = str.Substring(0, 1);
	    filename = str.Substring(1);
	    
	    return 0;
	}
	

	
	public void doConfigItem(){
	    if( ConfigItem.ConfigItemType_Delete.Equals(this.type) ){
	        this.do_Delete();
	        return ;
	    }
	    
	    if( ConfigItem.ConfigItemType_CheckAndDownload.Equals(this.type) ){
	        this.do_CheckAndDownload();
	        return ;
	    }
	    
	Logger.getInstance().logMsg("[ConfigDownloadList.ini] [錯誤]  未支援的 ConfigItemType ... (type:" + type + ")(filename:" + filename + ")");
	}
	
	
	public void do_CheckAndDownload(){
	    try{
        String workingDsConfigFile = Global.getWorkingConfigDirFile(filename);

        String parent = workingDsConfigFile.Substring(0, workingDsConfigFile.LastIndexOf('\\'));
        Directory.CreateDirectory(parent);

        listFile.configCtrl.checkConfigFile5(filename);

	    }catch(Exception e ){
	        Logger.getInstance().logException(e);
	    }

	}
	

	public void do_Delete(){
        String clientFile = Global.getWorkingConfigDirFile(filename);
        
	    if( File.Exists(clientFile) ){
	        try{
	            File.Delete(clientFile);
	        
	        }catch(Exception e){
    	        Logger.getInstance().logException(e);
	        }
	    }
	}
	
}
}
