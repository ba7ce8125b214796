/*
 * Expands placeholders in strings such as paths and arguments. Ordinary %VAR% environment
 * variables are expanded first, then six DS-specific markers are replaced with values from the
 * working directory, the current network session, the Windows user and the process session.
 * expandSpecialVariables does the repeated substitution, and expandEnvironmentVariables chains it
 * once per marker.
 */
namespace DSUI.com.lanmeno.dsclient.ui
{
    using System;
    using System.Security.Principal;
    using DSShared.com.lanmeno.dsclient.util;
    using DSUI.com.lanmeno.dsclient.ui.net;
    using System.Diagnostics;

    public class DSEnv
    {
        //  Variable
        public const string SpecialEnv_WinSession = "%WinSession%";
        public const string SpecialEnv_DSHome = "%DSHome%";
        public const string SpecialEnv_DSConfig = "%DSConfig%";
        public const string SpecialEnv_DSPrivateKey = "%DSPrivateKey%";
        public const string SpeicalEnv_DSWriteToken = "%DSWriteToken%";
        public const string SpecialEnv_DSUserSid = "%DSUserSid%";
        /// <summary>
        /// Cache filled on the first getDSUserSid call; later calls return it without querying the
        /// identity again.
        /// </summary>
        public static string Value_DSUserSid;

        public static string GetWinSession()
        {
            return "" + Process.GetCurrentProcess().SessionId;
        }
        public static string GetDSHome()
        {
            return Global.getWorkingDirFile("");
        }
        public static string GetDSConfig()
        {
            return Global.getWorkingConfigDirFile("");
        }
        public static string GetDSPrivateKey()
        {
            // With no session data this returns null instead of failing.
            if (NetCtrl.getInstance().sessionData == null) return null;
            return NetCtrl.getInstance().sessionData.privateKey;
        }
        public static string GetDSWriteToken()
        {
            // Without a session or without user tokens, the write token falls back to the text "0"
            // rather than null.
            if (NetCtrl.getInstance().sessionData == null || NetCtrl.getInstance().sessionData.userTokens == null) return "0";
            return "" + NetCtrl.getInstance().sessionData.userTokens.WriteToken;
        }

        public static string getDSUserSid()
        {
            if (Value_DSUserSid != null) return Value_DSUserSid;

            try { Value_DSUserSid = WindowsIdentity.GetCurrent().User.Value; }
            // Mono on Unix has no SIDs (User is not implemented; the token is the uid): the Unix
            // user's SID in its S-1-22-1-<uid> form.
            catch (NotImplementedException) { Value_DSUserSid = "S-1-22-1-" + WindowsIdentity.GetCurrent().Token; }

            return Value_DSUserSid;
        }

        public static string expandSpecialVariables(string name, string key, string value)
        {
            string ExpandName = name;

            // Each pass searches from the start of the already rewritten string and replaces the
            // first match, so every occurrence is replaced. For example, name "%DSHome%/log" with
            // value "C:/DS" gives Index 0 and AfterIndex 8, which is below the length of 12, so
            // the result is "C:/DS" + "/log". A null value concatenates as empty, so the marker is
            // simply removed.
            int Index = ExpandName.IndexOf(key);
            while (Index != -1)
            {
                int AfterIndex = Index + key.Length;
                ExpandName = ExpandName.Substring(0, Index) + value + (AfterIndex >= ExpandName.Length ? "" : ExpandName.Substring(Index + key.Length));

                Index = ExpandName.IndexOf(key);
            }

            return ExpandName;
        }

        public static string expandEnvironmentVariables(string name)
        {
            if (name == null || name.Length == 0)
            {
                return name;
            }

            // Windows expansion runs first and leaves unknown %NAME% tokens untouched, so the DS
            // markers survive it unless an environment variable of the same name exists. Every
            // getter is evaluated on each call, even when the text holds no marker, so NetCtrl and
            // the Windows identity are always read.
            return expandSpecialVariables(expandSpecialVariables(expandSpecialVariables(expandSpecialVariables(expandSpecialVariables(expandSpecialVariables(
                            Environment.ExpandEnvironmentVariables(name)
                            , SpecialEnv_DSHome, GetDSHome())
                            , SpecialEnv_DSConfig, GetDSConfig())
                            , SpecialEnv_DSPrivateKey, GetDSPrivateKey())
                            , SpecialEnv_DSUserSid, getDSUserSid())
                            , SpeicalEnv_DSWriteToken, GetDSWriteToken())
                            , SpecialEnv_WinSession, GetWinSession())
                            ;
        }
    }

}
