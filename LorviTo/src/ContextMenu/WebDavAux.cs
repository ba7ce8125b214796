/*
 * Decides whether a path falls under UNC prefixes listed as "UNC=" lines in WebDavPrefixList.ini.
 * Such files are copied into a read-only local copy under %USERPROFILE%\web_dav_rdr. The first
 * config load also subscribes to logon changes; each change reloads the prefixes and deletes the
 * whole local copy folder.
 */
using System;
using System.IO;
using System.Collections.Generic;
using LorviTo.Tools;

namespace LorviTo.ContextMenu
{
    class WebDavAux
    {
        /// <summary>
        /// Ends with a backslash so that RedirectLocal can append a trimmed path directly.
        /// </summary>
        private static String mWebDavRDR = Environment.ExpandEnvironmentVariables("%USERPROFILE%\\web_dav_rdr\\");
        /// <summary>
        /// Null means not loaded yet, and MatchWebDavPrefix loads the config on first use; an empty
        /// array means no prefixes.
        /// </summary>
        private static String[] mWebDavPrefixPatterns = null;
        private static bool mSetLogonCallback = false;

        /* *.*, Dir must be nothing. */
        private static void DeleteTree(DirectoryInfo dir_info)
        {
            // Each file is reset to Normal attributes before deletion, so the read-only copies
            // made by RedirectLocal can be removed. Subfolders are cleared recursively before the
            // directory itself is deleted.
            foreach (FileInfo f in dir_info.GetFiles())
            {
                f.Attributes = FileAttributes.Normal;
                f.Delete();
            }

            foreach (DirectoryInfo subdir_info in dir_info.GetDirectories())
            {
                DeleteTree(subdir_info);
            }

            dir_info.Delete(true);
        }

        private static void SetLogonCallback(bool login)
        {
            // Reloads the prefixes and wipes every redirected copy whenever the logon state
            // changes.
            LoadConfig();
            if (Directory.Exists(mWebDavRDR))
                DeleteTree(new DirectoryInfo(mWebDavRDR));
        }

        public static void LoadConfig()
        {
            // The flag keeps the handler attached once, however many times the config is reloaded.
            if (mSetLogonCallback == false)
            {
                LogonChangedNotifier.LogonChanged += new LogonChangedDelegate(SetLogonCallback);
                mSetLogonCallback = true;
            }

            String iniFile = String.Format("{0}\\.config\\WebDavPrefixList.ini", DSRuntime.DSHome);

            DebugMgr.Info("Load {0}",iniFile);

            if(false==DSCoreAPI.FileExists(iniFile))
            {
                // A missing file gives an empty pattern list, so every match fails.
                mWebDavPrefixPatterns = new String[]{};
                return;
            }
 
            List<String> uncPrefix = new List<String>();
            String szLine = null;
            StreamReader si = new StreamReader(iniFile);
            while ((szLine = si.ReadLine()) != null)
            {
                // Prefixes are lowercased so they can be compared against a lowercased path;
                // "UNC=\\Server\Dav" stores "\\server\dav". Other lines are ignored.
                if (szLine.StartsWith("UNC="))
                    uncPrefix.Add(szLine.Substring("UNC=".Length).ToLower());
            }
            si.Close();
            mWebDavPrefixPatterns = uncPrefix.ToArray();

            foreach (String unc in mWebDavPrefixPatterns)
            {
                DebugMgr.Info("UNC={0}",unc);
            }
        }


        public static bool MatchWebDavPrefix(String fullname)
        {
            // A path that does not exist never matches, and it is rejected before any config is
            // loaded.
            if (false == DSCoreAPI.FileExists(fullname))
                return false;

            if (mWebDavPrefixPatterns == null)
                LoadConfig();

            String fullname2 = fullname.ToLower();

            for (int i = 0; i < mWebDavPrefixPatterns.Length; i++)
            {
                // This is a plain prefix check: the prefix "\\server\dav" also matches
                // "\\server\dav2\x.doc".
                if (fullname2.StartsWith(mWebDavPrefixPatterns[i]))
                    return true;
            }

            return false;
        }

        public static String RedirectLocal(String fullname)
        {
            try
            {
                String filename = Path.GetFileName(fullname);
                // Leading and trailing backslashes are stripped so the UNC path nests under the
                // local root; "\\srv\share\a.doc" becomes "...\web_dav_rdr\srv\share\a.doc".
                String outfilename = mWebDavRDR + fullname.Trim(new char[] {'\\'});

                Directory.CreateDirectory(Path.GetDirectoryName(outfilename));
                
                // A copy left by an earlier call is read-only, so it is made Normal before it is
                // deleted.
                if (File.Exists(outfilename))
                {
                    File.SetAttributes(outfilename, FileAttributes.Normal);
                    File.Delete(outfilename);
                }

                File.Copy(fullname, outfilename, true);
                File.SetAttributes(outfilename, FileAttributes.ReadOnly);

                return outfilename;
            }
            catch (Exception ex)
            {
                DebugMgr.Error(ex);
                // Returns null on any failure.
                return null;
            }
        }
    }
}
