/*
 * Keeps a JSON copy of a backed-up file's metadata in a ".obtario" folder under clientFileDir,
 * which lets backup return early without any FTP call. loadMetaFile prefers this local copy and
 * falls back to the base load, caching any result locally. backup compares the client file's last
 * write time with the cached version time. Only when they differ by a second or more does it sync
 * with the server's meta file and then upload a new file or call backup_Ver. uploadMetaFile writes
 * identical bytes to the server and the local copy.
 */
using FluentFTP;
using DSDeployShared.com.lanmeno.dsdeploy;
using System;
using System.IO;
using System.Text;
using DSDeployShared.com.lanmeno.dsdeploy.exception;
using DSDeployShared.com.lanmeno.dsdeploy.util;

namespace DSDeployShared.com.lanmeno.dsdeploy.backup.ftp {
	public class FtpFile_LocalMeta : FtpFile_Meta {
		public override string getActionName() { return "LocalMeta"; }
		/// <summary>
		/// The meta file name appends ".meta" to the client file name, so "a.txt" maps to
		/// ".obtario\a.txt.meta" under clientFileDir.
		/// </summary>
		public string LocalMetaFilePath { get { string n = Path.GetFileName(clientFilePath); return Path.Combine(clientFileDir, ".obtario\\" + n + ".meta"); } }

		public FtpFile_LocalMeta(BackupFtpCtrl ctrl, string clientFilePath) : base(ctrl, clientFilePath) { }

		public virtual void saveLocalMetaFile() {
			byte[] byteArray = Encoding.UTF8.GetBytes(MetaFile.toJsonStr(metaFile));
			saveLocalMetaFile(byteArray);
		}

		public virtual void saveLocalMetaFile(byte[] byteArray) {
			/** 檢查是否存在 ObtaRio 目錄 */
			Global.getObtarioDir(new DirectoryInfo(clientFileDir));

			// Deleting first matters because FileMode.OpenOrCreate does not truncate, so shorter
			// JSON written over a longer old file would leave stale trailing bytes.
			if (File.Exists(LocalMetaFilePath)) {
				File.Delete(LocalMetaFilePath);
			}

			using (FileStream fs = new FileStream(LocalMetaFilePath, FileMode.OpenOrCreate)) {
				fs.Write(byteArray, 0, byteArray.Length);
			}
		}

		public override void loadMetaFile(FtpClient ftpClient) {
			// Any failure reading or parsing the local copy is logged and handled as if no local
			// copy existed, falling through to the base load.
			try { 
				if (File.Exists(LocalMetaFilePath)) {
					using (MemoryStream ms = new MemoryStream()) {
						using (FileStream fs = new FileStream(LocalMetaFilePath, FileMode.Open)) {
							byte[] buf = new byte[fs.Length];
							fs.Read(buf, 0, (int)fs.Length);
							ms.Write(buf, 0, (int)fs.Length);
						}
						// GetBuffer returns the whole backing array, which can be longer than the
						// data, so only ms.Length bytes are decoded.
						string sb = Encoding.UTF8.GetString(ms.GetBuffer(), 0, (int)ms.Length);

						metaFile = MetaFile.toMetaFile(sb);
					}
					if (bfCtrl.Trace) {
						BackupFtpCtrl.log("[Meta] [{0}] ({1}) 取得 Local-MetaFile. ({2})", getActionName(), clientFilePath, LocalMetaFilePath);
					}
					return;
				}
			} catch (Exception e) {
				Logger.getInstance().logException(e);
			}

			/** 本地端沒有 Meta File */
			base.loadMetaFile(ftpClient);
			// Only a non-null metadata result is cached locally.
			if (metaFile != null) {
				saveLocalMetaFile();
			}
		}

		/** 當判斷 LocalMetaFile 的修改時間有異動時, 才需做本動作 */
		public virtual void syncMetaFile(FtpClient ftpClient) {
			if (bfCtrl.Trace) { BackupFtpCtrl.log("[Meta] [{0}] ({1}) (Ver: {2}) Local-MetaFile 判斷時間異動, 在同步 BackupServer's MetaFile.", getActionName(), clientFilePath, metaFile.currentVer.ver); }
			// When metaFileExist is already true, the in-memory metadata is taken as the server's
			// and nothing is downloaded.
			if (metaFileExist == true) {
				if (bfCtrl.Trace) { BackupFtpCtrl.log("[Meta] [{0}] ({1}) (Ver: {2}) 判斷為 BackupServer's MetaFile, 所以不用同步.", getActionName(), clientFilePath, metaFile.currentVer.ver); }
				return;
			}
			metaFileExist = ftpClient.FileExists(MetaFilePath);
			if (metaFileExist == true) {
				/** 仍存在 BackupServer's Meta File, 同步後就以 BackupServer's MetaFile 為準 */
				MemoryStream ms = new MemoryStream();
				ftpClient.Download(ms, MetaFilePath, null);

				string json = Encoding.UTF8.GetString(ms.GetBuffer(), 0, (int)ms.Length);
				metaFile = MetaFile.toMetaFile(json);
				if (bfCtrl.Trace) { BackupFtpCtrl.log("[Meta] [{0}] ({1}) (Ver: {2}) 同步 MetaFile. ({3})", getActionName(), clientFilePath, metaFile.currentVer.ver, MetaFilePath); }
			} else {
				/** 以 LocalMetaFile 為 null */
				if (bfCtrl.Trace) { BackupFtpCtrl.log("[Meta] [{0}] ({1}) (Ver: {2}) 同步 MetaFile 時, 發現 BackupServer 無 MetaFile, 放棄 Local-MetaFile.", getActionName(), clientFilePath, metaFile.currentVer.ver); }
				// A null metaFile tells backup to upload the client file as a new file.
				metaFile = null;
			}
		}

		public override void uploadMetaFile(FtpClient ftpClient) {
			byte[] byteArray = Encoding.UTF8.GetBytes(MetaFile.toJsonStr(metaFile));
			MemoryStream msMeta = new MemoryStream(byteArray);
			ftpClient.Upload2(msMeta, MetaFilePath, metaFileExist, true, FtpRemoteExists.Overwrite, false, null);

			// The local copy is written after the upload with the same bytes, so both copies
			// match.
			saveLocalMetaFile(byteArray);
		}

		/// <summary>
		///  * 上傳 Ftp, resultStatus
		///  * 0: 無異動時不傳檔, 1: 新上傳
		/// </summary>
		public override int backup(FtpClient ftpClient) {
			
			/** 防止 Client File 不存在 */
			FileInfo clientFile = new FileInfo(clientFilePath);
			// A missing client file ends the backup with an exception instead of a result code.
			if (clientFile.Exists == false) {
				throw new DontRetryException("Can not find the client file to upload. (" + clientFilePath + ")");
			}

			// Duration makes the gap absolute: a meta time of 12.4 s and a write time of 13.2 s
			// differ by 800 ms, so the file counts as unchanged and 0 is returned.
			if ((metaFile.currentVer.modifyTime - clientFile.LastWriteTime).Duration().TotalMilliseconds < 1000) {   // 1 秒
				if (bfCtrl.Trace) { BackupFtpCtrl.log("[Backup] [{0}] ({1}) (Ver: {2}) 由 Local-MetaFile 判斷時間無異動, 不做備份動作. (Local-Meta: {3}, Client: {4})", getActionName(), clientFilePath, metaFile.currentVer.ver, metaFile.currentVer.modifyTime, clientFile.LastWriteTime); }
				return 0;
			}

			// The time test is repeated after syncing because the server's metadata can hold a
			// different version time than the local copy.
			syncMetaFile(ftpClient);
			if (metaFile == null) { /** BackupServer's Meta File 不存在, 代表上一層已經取得 LocalMeta File. */ 
				uploadNewFile(ftpClient);
				return 1;
			}

			if ((metaFile.currentVer.modifyTime - clientFile.LastWriteTime).Duration().TotalMilliseconds < 1000) {   // 1 秒
				if (bfCtrl.Trace) { BackupFtpCtrl.log("[Backup] [{0}] ({1}) (Ver: {2}) 由 MetaFile 判斷時間無異動, 不做備份動作. (Meta: {3}, Client: {4})", getActionName(), clientFilePath, metaFile.currentVer.ver, metaFile.currentVer.modifyTime, clientFile.LastWriteTime); }
				return 0;
			}

			return backup_Ver(ftpClient, clientFile); 
		}
	}
}
