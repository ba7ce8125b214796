using System;
using System.Windows.Forms;
using System.IO;
using ClientStub_CSharp.com.lanmeno.clientstub.client;
using ClientStub_CSharp.com.lanmeno.clientstub.client.form;
using ClientStub_CSharp.com.lanmeno.clientstub.component.basic;

namespace ClientStub_CSharp.com.lanmeno.clientstub.server
{
	public class FSUploadFileAPI
	{

	public static int UploadFile(String ip, int port, String webPath, String uploadWebPath, String localFilename, String fullPath) 
	{
		return UploadFile(new CDlpServer(ip, port, webPath, uploadWebPath), localFilename, fullPath);
	}

	public static int UploadFile(CDlpServer server, String localFilename, String fullPath) 
	{			
		//primary upload a file to server, then the server will set a unique uploadID for this file
		String[] files = new String[] { localFilename };
		// The empty string is the third argument to the upload process.
		UploadFilesByUploadIDAPI uploadProcess = new UploadFilesByUploadIDAPI(server, files, "");
		// The file must be uploaded first so the server can assign an uploadID, and the later
		// calls refer to that id.
		String uploadID = uploadProcess.upload();

		//secondary update a uploaded file to the right place
		try
		{
			// The file is moved from the upload area into fullPath.
			UpdateFileByUploadIDAPI API = new UpdateFileByUploadIDAPI(server, localFilename, null, uploadID, fullPath);
			API.doPost();
			return API.retCode;
		}
		finally
		{
			//clean the files with this uploadID
			new CleanUpdateFileByUploadIDAPI(server, uploadID).doPost();
		}
	}

	public static int UploadFiles(String ip, int port, String webPath, String uploadWebPath, String[] uploadFilename, String[] fullPath) 
	{
		return UploadFiles(new CDlpServer(ip, port, webPath, uploadWebPath), uploadFilename, fullPath);
	}

	/// <summary>
	/// uploadFilename and fullPath are matched by index, so fullPath must be at least as long or
	/// the loop throws.
	/// </summary>
	public static int UploadFiles(CDlpServer server, String[] uploadFilename, String[] fullPath) 
	{
		//primary upload files to server, then the server will set a unique uploadID for this file
		UploadFilesByUploadIDAPI uploadProcess = new UploadFilesByUploadIDAPI(server, uploadFilename, "");
		String uploadID = uploadProcess.upload();

		try
		{
			for(int i=0; i<uploadFilename.Length; i++) 
			{
				UpdateFileByUploadIDAPI API = new UpdateFileByUploadIDAPI(server, uploadFilename[i], null, uploadID, fullPath[i]);
				API.doPost();
				if(API.retCode != 0)
				{
					// Stops at the first failing file; files already placed stay placed, and
					// cleanup still runs.
					return API.retCode;
				}
			}
			return 0;
		}
		finally
		{
			//clean the files with this uploadID
			new CleanUpdateFileByUploadIDAPI(server, uploadID).doPost();
		}
	}

	public static int UploadFileToDir(String ip, int port, String webPath, String uploadWebPath, String localFilename, String fullPath_Dir) 
	{
		return UploadFileToDir(new CDlpServer(ip, port, webPath, uploadWebPath), localFilename, fullPath_Dir);
	}
		
	public static int UploadFileToDir(CDlpServer server, String localFilename, String fullPath_Dir) 
	{			
		//primary upload a file to server, then the server will set a unique uploadID for this file
		String[] files = new String[] { localFilename };
		UploadFilesByUploadIDAPI uploadProcess = new UploadFilesByUploadIDAPI(server, files, "");
		String uploadID = uploadProcess.upload();

		//secondary update a uploaded file to the right place
		try
		{
			FileInfo file = new FileInfo(localFilename);
			// The target is the directory plus '/' plus the local file name, so fullPath_Dir
			// should not end in '/' (otherwise you get "a//b").
			String fullPath = fullPath_Dir + "/" + file.Name;
			UpdateFileByUploadIDAPI API = new UpdateFileByUploadIDAPI(server, localFilename, null, uploadID, fullPath);
			API.doPost();
			return API.retCode;
		}
		finally
		{
			//clean the files with this uploadID
			new CleanUpdateFileByUploadIDAPI(server, uploadID).doPost();
		}
	}

	public static int UploadFilesToDir(String ip, int port, String webPath, String uploadWebPath, String[] uploadFilename, String fullPath_Dir) 
	{
		return UploadFilesToDir(new CDlpServer(ip, port, webPath, uploadWebPath), uploadFilename, fullPath_Dir);
	}
		
	public static int UploadFilesToDir(CDlpServer server, String[] uploadFilename, String fullPath_Dir) 
	{
		//primary upload files to server, then the server will set a unique uploadID for this file
		UploadFilesByUploadIDAPI uploadProcess = new UploadFilesByUploadIDAPI(server, uploadFilename, "");
		String uploadID = uploadProcess.upload();

		try
		{
			for(int i=0; i<uploadFilename.Length; i++) 
			{
				FileInfo file = new FileInfo(uploadFilename[i]);
				String fullPath = fullPath_Dir + "/" + file.Name;
				UpdateFileByUploadIDAPI API = new UpdateFileByUploadIDAPI(server, uploadFilename[i], null, uploadID, fullPath);
				API.doPost();
				if(API.retCode != 0)
				{
					return API.retCode;
				}
			}
			return 0;
		}
		finally
		{
			//clean the files with this uploadID
			new CleanUpdateFileByUploadIDAPI(server, uploadID).doPost();
		}
	}

	public static int UploadFilesToDirWithUI(String ip, int port, String webPath, String uploadWebPath, String[] uploadFilename, String fullPath_Dir, IWin32Window owner) 
	{
		return UploadFilesToDirWithUI(new CDlpServer(ip, port, webPath, uploadWebPath), uploadFilename, fullPath_Dir, owner);
	}
		
	public static int UploadFilesToDirWithUI(CDlpServer server, String[] uploadFilename, String fullPath_Dir, IWin32Window owner) 
	{
		//primary upload files to server, then the server will set a unique uploadID for this file
		UploadFilesByUploadIDAPI uploadProcess = new UploadFilesByUploadIDAPI(server, uploadFilename, "");
		// Unlike upload(), this can return null or empty.
		String uploadID = uploadProcess.uploadWithUI(owner);
		
		// Only the UI path checks for an empty id, which it treats as a cancelled or failed
		// upload. It returns -1 and skips cleanup, since there is no id to clean.
		if(uploadID == null || uploadID.Length == 0)
		{
		    return -1;
		}
		try
		{
			for(int i=0; i<uploadFilename.Length; i++) 
			{
				FileInfo file = new FileInfo(uploadFilename[i]);
				String fullPath = fullPath_Dir + "/" + file.Name;
				UpdateFileByUploadIDAPI API = new UpdateFileByUploadIDAPI(server, uploadFilename[i], null, uploadID, fullPath);
				API.doPost();
				if(API.retCode != 0)
				{
					return API.retCode;
				}
			}
			return 0;
		}
		finally
		{
			//clean the files with this uploadID
			new CleanUpdateFileByUploadIDAPI(server, uploadID).doPost();
		}
	}
}
}
