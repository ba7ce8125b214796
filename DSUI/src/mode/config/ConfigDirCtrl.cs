/*
 * Mirrors a server folder tree into a local directory. syncDir lists the remote folder, recurses
 * into subfolders, hands each file to sycnFile, then deletes local entries that have no remote
 * counterpart. sycnFile downloads a file only when its MD5 differs from the server signature, and
 * deletes it when the server gives none. Each call logs and swallows its own failures, so a
 * failing child call does not stop its siblings.
 */
using ClientStub_CSharp.com.lanmeno.clientstub.client;
using ClientStub_CSharp.com.lanmeno.clientstub.server;
using ClientStub_CSharp.com.lanmeno.clientstub.server.data;
using DSShared.com.lanmeno.dsclient.util;
using DSUI.com.lanmeno.dsclient.ui.net;
using System;
using System.Collections;
using System.IO;

namespace DSUI.com.lanmeno.dsclient.ui.mode.config
{
    public class ConfigDirCtrl
    {
        public void syncDir(string dlp_fullPath, string local_dir)
        {
            try
            {
                FSListPathAPI api = new FSListPathAPI(
                    NetCtrl.getInstance().serverIP,
                    NetCtrl.getInstance().serverPort,
                    NetCtrl.getInstance().webPath,
                    dlp_fullPath
                );
                api.doPost();
                // A retCode of -1 from the listing removes the whole local directory, subfolders
                // included, and nothing is created.
                if (api.retCode == -1)
                {
                    if (Directory.Exists(local_dir))
                    {
                        Directory.Delete(local_dir, true);
                    }
                    return;
                }

                DirectoryInfo localDir = new DirectoryInfo(local_dir);
                if (localDir.Exists == false)
                {
                    localDir.Create();
                }
                
                // Local entries are indexed by upper-cased name, so matching with server names
                // ignores case; Hashtable.Add throws on a repeated key, which ends this level in
                // the catch below.
                FileSystemInfo[] localChildren = localDir.GetFileSystemInfos();

                Hashtable localChildIndex = new Hashtable();
                foreach (FileSystemInfo childInfo in localChildren)
                {
                    localChildIndex.Add(childInfo.Name.ToUpper(), childInfo);
                }

                if (api.children != null && api.children.Length != 0)
                {
                    foreach (DSItem child in api.children)
                    {
                        if (localChildIndex.ContainsKey(child.Name.ToUpper()))
                        {
                            // Every name the server lists is struck from the index before the path
                            // check, so a skipped entry's local copy is not deleted either.
                            localChildIndex.Remove(child.Name.ToUpper());
                        }

                        // A name such as '..\x' or an empty one resolves outside or onto local_dir
                        // and is skipped with a log line.
                        if (!isInsideDir(local_dir, local_dir + "\\" + child.Name))
                        {
                            Logger.getInstance().logMsg("[ConfigDirCtrl] 略過 ({0}), 不在 ({1}) 內.", new Object[] { child.Name, local_dir });
                            continue;
                        }

                        if (child is DSFolder)
                        {
                            this.syncDir(
                                child.FullPath,
                                local_dir + "\\" + child.Name
                            );
                        }
                        else
                        {
                            this.sycnFile(
                                child.FullPath,
                                local_dir + "\\" + child.Name
                            );
                        }
                    }
                }

                // What remains exists only locally and is deleted, recursively for directories.
                foreach (FileSystemInfo fileInfo in localChildIndex.Values)
                {
                    if ((fileInfo.Attributes & FileAttributes.Directory) == FileAttributes.Directory)
                    {
                        Directory.Delete(fileInfo.FullName, true);
                    }
                    else
                    {
                        fileInfo.Delete();
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.getInstance().logMsg("[ConfigDirCtrl] syncDir 失敗. ({0}) 至 ({1})", new Object[] { dlp_fullPath, local_dir });
                Logger.getInstance().logException(ex);
            }
        }

        /// <summary>
        /// True only when path resolves strictly below dir: with dir 'C:\w', 'C:\w\a' passes, while
        /// 'C:\w\' (equal length) and 'C:\wx\a' fail.
        /// </summary>
        private static bool isInsideDir(string dir, string path)
        {
            string baseFullPath = Path.GetFullPath(dir + "\\");
            string fullPath = Path.GetFullPath(path);
            return fullPath.Length > baseFullPath.Length
                && fullPath.StartsWith(baseFullPath, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Syncs one file. A null or empty server signature deletes the local copy, ignoring any
        /// delete error. A case-insensitive MD5 match leaves the file alone, and anything else,
        /// including an unreadable local file, downloads it.
        /// </summary>
        public void sycnFile(string dlp_fullPath, string local_file)
        {
            try
            {
                FSGetFileSignatureAPI api = new FSGetFileSignatureAPI(
                    NetCtrl.getInstance().serverIP,
                    NetCtrl.getInstance().serverPort,
                    NetCtrl.getInstance().webPath,
                    dlp_fullPath
                );
                api.doPost();

                if (api.signature == null || api.signature.Length == 0)
                {
                    try
                    {
                        File.Delete(local_file);
                    }
                    catch (Exception)
                    {
                    }
                    return;
                }

                string workMD5 = null;
                try
                {
                    workMD5 = GUtilCtrl.getInstance().getMD5FromFile(local_file);
                }
                catch (Exception)
                {
                }
                if (workMD5 != null && workMD5.Length == 0)
                {
                    workMD5 = null;
                }

                if (workMD5 != null && workMD5.ToLower().Equals(api.signature.ToLower()))
                {
                    return;
                }

                FSDownloadFileAPI.Download(
                    NetCtrl.getInstance().serverIP,
                    NetCtrl.getInstance().serverPort,
                    NetCtrl.getInstance().webPath,
                    dlp_fullPath,
                    local_file
                );
            }
            catch (Exception ex)
            {
                Logger.getInstance().logMsg("[ConfigDirCtrl] syncFile 失敗. ({0}) 至 ({1})", new Object[] { dlp_fullPath, local_file });
                Logger.getInstance().logException(ex);
            }

        }
    }
}
