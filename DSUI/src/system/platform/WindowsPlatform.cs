using System;
using System.IO;
using DSLib.com.lanmeno.dslib;

namespace DSUI.com.lanmeno.dsclient.ui.system.platform
{
    /// <summary>
    /// What differs between Windows versions for the front end; this is the Vista-and-later one.
    /// </summary>
    public class WindowsPlatform
    {
        /// <summary>
        /// Whether a network working folder (\\server\share\...) can be reached: result 0 when it
        /// can, 1 with the reason when it can't.
        /// </summary>
        public virtual DSLibResult check_networkWorkingPathExist(String path)
        {
            try
            {
                if (Directory.Exists(path))
                {
                    return new DSLibResult(0);
                }
                return new DSLibResult(1, "Directory.Exists(" + path + ") return not exist.");
            }
            catch (Exception ex)
            {
                return new DSLibResult(ex);
            }
        }
    }

    /// <summary>
    /// Windows XP (NT 5.x).
    /// </summary>
    public class WP_XP : WindowsPlatform
    {
    }
}
