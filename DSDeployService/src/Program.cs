using System;
using System.ServiceProcess;
using FluentFTP;

namespace DSDeployService
{
    static class Program
    {
        /// <summary>
        /// Removes colons and turns backslashes into slashes, then lowercases. Example:
        /// "C:\Data\A.txt" gives "/c/data/a.txt".
        /// </summary>
        public static string ToFtpPath(string fullPath)
        {
            return ("/" + fullPath.Replace(":", String.Empty).Replace("\\", "/")).ToLower();
        }

        /// <summary>
        /// Null or empty input, and "/", give "/". A path with no slash gives ".". Example: "/a/b"
        /// gives "/a" and "/a" gives "/".
        /// </summary>
        public static string GetFtpDirectoryName(this string path)
        {
            string ftpPath = path == null ? "" : path.GetFtpPath();

            if ((ftpPath.Length == 0) || (ftpPath == "/"))
            {
                return "/";
            }
            int length = ftpPath.LastIndexOf('/');

            if (length < 0)
            {
                return ".";
            }

            if (length == 0)
            {
                return "/";
            }

            return ftpPath.Substring(0, length);
        }
        /// <summary>
        /// 해당 응용 프로그램의 주 진입점입니다.
        /// </summary>
        static void Main()
        {
            ServiceBase[] ServicesToRun;
            ServicesToRun = new ServiceBase[]
            {
                new Service1()
            };
            ServiceBase.Run(ServicesToRun);
        }
    }
}
