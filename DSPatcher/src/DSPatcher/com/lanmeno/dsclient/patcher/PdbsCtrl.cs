/*
 * Fetches debugging symbols for the installed agent version from the remote file service and
 * places them in the patcher's directory. doPatch_CurrentVer asks the server for a zip named after
 * the version and, failing that, for a folder with that name. A zip is staged in the temp folder
 * and extracted by unZipFile, while a folder goes through the base class's per-file patch. It
 * relies on initPatch having filled the connection fields.
 */
using System;
using System.IO;
using ClientStub_CSharp.com.lanmeno.clientstub.server;
using DSPatcher.com.lanmeno.dsclient.patcher.util;
using ICSharpCode.SharpZipLib.Zip;
using ClientStub_CSharp;

namespace DSPatcher.com.lanmeno.dsclient.patcher {
    /// <summary>
    /// Agent Debugging Symbol 패치으 핵심 기능을 정의하는 baseController
    /// </summary>
	public class PdbsCtrl : BasePatchCtrl {
		public void doPatch_CurrentVer() {
			FSExistPathAPI existPathApi = new FSExistPathAPI (dlpIP, dlpPort, webPath, "${DLPClientConfig5}/pdbs/" + dsSettingCtrl.getAgentVersion () + ".zip");
			existPathApi.doPost ();
			// The zip takes precedence: the folder is checked only when no zip exists, and when
			// neither exists only a console message results.
			if (existPathApi.isExist) {
				doPatch_Zip ("${DLPClientConfig5}/pdbs/" + dsSettingCtrl.getAgentVersion () + ".zip");
				return;
			}

			FSExistPathAPI existPathApi2 = new FSExistPathAPI (dlpIP, dlpPort, webPath, "${DLPClientConfig5}/pdbs/" + dsSettingCtrl.getAgentVersion ());
			existPathApi2.doPost ();
			if (existPathApi2.isExist) {
				doPatch_PdbsDir ("${DLPClientConfig5}/pdbs/" + dsSettingCtrl.getAgentVersion ());
				return;
			}

			Console.WriteLine ("Can not find the pdbs of the version (" + dsSettingCtrl.getAgentVersion () + ")");
		}


		public void doPatch_Zip(string fullPath) {
			string filenameTmpPath = PatchGlobal.getTmpPath (dsSettingCtrl.getAgentVersion () + ".zip");
			if (File.Exists (filenameTmpPath)) {
				File.Delete (filenameTmpPath);
			}

			FSDownloadFileAPI.Download (dlpIP, dlpPort, webPath, fullPath, filenameTmpPath);
			unZipFile (filenameTmpPath, PatchGlobal.CurrentDirectory);
		}

		public void doPatch_PdbsDir(string fullPath) {
			doPatchByFullPath (fullPath);
		}

		public bool unZipFile(string zipFile, string unZipPath) {
			ZipInputStream s = null;
			try {
				s = new ZipInputStream(File.OpenRead(zipFile));
				// The trailing backslash makes the prefix check match whole folder names, so with
				// root C:\p an entry resolving to C:\p2\x is not treated as inside it.
				string baseFullPath = Path.GetFullPath(unZipPath + "\\");
				ZipEntry theEntry;
				while ((theEntry = s.GetNextEntry()) != null) {
					string elemFullPath = unZipPath + "\\" + theEntry.Name;
					if (theEntry.Name != "") {
						// Entries whose resolved path leaves the extraction root, such as
						// ../x.pdb, are skipped.
						if (!Path.GetFullPath(elemFullPath).StartsWith(baseFullPath, StringComparison.OrdinalIgnoreCase)) {
							Console.WriteLine("ZipPatch skipped: " + theEntry.Name);
							continue;
						}
						// Zip entry names separate folders with '/', so the text before the last
						// slash is the folder to create.
						if (elemFullPath.LastIndexOf('/') != -1) {
							string elemPath = elemFullPath.Substring(0, elemFullPath.LastIndexOf('/'));
							if (!Directory.Exists(elemPath)) {
								Directory.CreateDirectory(elemPath);
							}
						}

						//7z의 경우 디렉토리가 필터 없이 내려옴
						if (!elemFullPath.EndsWith("/") && !elemFullPath.EndsWith("\\")) {
							try {
								Console.WriteLine("ZipPatch: " + elemFullPath);

								if (File.Exists(elemFullPath)) {
									string patchPathStr = getPatchFilename(elemFullPath);
									File.Move(elemFullPath, patchPathStr);
								}

								using (FileStream streamWriter = File.Create(elemFullPath)) {
									int size = 2048;
									byte[] data = new byte[2048];
									while (true) {
										// Reads the current entry's bytes until Read returns 0 at
										// the end of the entry.
										size = s.Read(data, 0, data.Length);
										if (size > 0) {
											streamWriter.Write(data, 0, size);
										} else {
											break;
										}
									}
								}

							} catch (Exception ex) {
								Console.WriteLine(ex.Message);
								Console.WriteLine(ex.StackTrace);
							}
						}
					}
				}
				return true;
			} catch (Exception ex) {
				Console.WriteLine(ex.Message);
				Console.WriteLine(ex.StackTrace);
				return false;
			} finally {
				if (s != null) {
					s.Close();
					s.Dispose();
				}
			}
		}
	}
}
