/*
 * Lists online users in two steps. ListOnlineUserAPI reports a count and a server file,
 * ClientStub.DownloadMethodFile fetches that file to a local path, and each line of it is parsed
 * into an OnlineUser.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;

using ClientStub_CSharp.com.lanmeno.clientstub.user.data;

namespace ClientStub_CSharp.com.lanmeno.clientstub.user
{
	public class ClientStub_User
	{
		/// <summary>
		/// Makes one OnlineUser per line, and an empty file gives an empty list. The file is
		/// deleted in finally, so it is removed even when reading or parsing throws.
		/// </summary>
		protected static List<OnlineUser> listOnlineUsers(String local_temp_filename)
		{
			List<OnlineUser> retval = new List<OnlineUser>();

			try
			{
				using (FileStream fs = new FileStream(local_temp_filename, FileMode.Open, FileAccess.Read))
				using (StreamReader resultSR = new StreamReader(fs, Encoding.UTF8))
				{
					String read = resultSR.ReadLine();
					while (read != null)
					{
						OnlineUser dd = new OnlineUser();
						dd.deserializeOnlineUser(read);

						retval.Add(dd);

						read = resultSR.ReadLine();
					}
				}
			}
			finally
			{
				if (File.Exists(local_temp_filename))
					File.Delete(local_temp_filename);
			}

			return retval;
		}

		public static List<OnlineUser> listOnlineUsers(String ip_str, int port_int, String webPath_str, String local_temp_filename)
		{
            ListOnlineUserAPI lou = new ListOnlineUserAPI(ip_str, port_int, webPath_str);
			lou.doPost();

			// With no users the download is skipped and no local file is created.
			if (lou.personCount == 0)
				return new List<OnlineUser>();

			ClientStub.DownloadMethodFile(ip_str, port_int, webPath_str, lou.webRoot, lou.filename, local_temp_filename);

			return listOnlineUsers(local_temp_filename);
		}
	}
}
