/*
 * Manages a list of include directories, each tagged as a user entry or a server entry, and keeps
 * it in step with a list form and with line-based config files. IncludeListDataModel reads the
 * server and user path files and merges them into IncludeDir objects with prepareIncludeList.
 * IncludeListCtrl edits that in-memory list for the form and can check a path's existence on a
 * background thread. setIncludeList then writes only the user entries back to disk. online_Do must
 * run before the add and remove methods, because it is what creates includeList.
 */
using DSLib.com.lanmeno.dslib.util;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;

namespace DSLib.com.lanmeno.dslib.form.include.data
{
	[Serializable]
	public class IncludeDir
	{
		public const int Type_User = 0;
		public const int Type_Server = 1;

		/// <summary>
		/// addToIncludeList sets this to true; entries built by prepareIncludeList leave it at the
		/// default false.
		/// </summary>
		public bool isNew;
		public int type;
		public string path;

		/// <summary>
		/// Expands on every call and leaves the stored path unexpanded; for example "%TEMP%\inc"
		/// becomes the TEMP value followed by "\inc".
		/// </summary>
		public string getPath()
		{
			return global::System.Environment.ExpandEnvironmentVariables(path);
		}
	}

	public class IncludeListCtrl
	{
		private IIncludeListFormOwner owner;
		private DSFormLib dsLib;

		public IncludeListForm includeListForm;
		public List<IncludeDir> includeList;

		public delegate void UpdateEventHandler();
		public event UpdateEventHandler updateEvent;

		public IncludeListCtrl(DSFormLib lib, IIncludeListFormOwner o)
		{
			dsLib = lib;
			owner = o;
		}

		/// <summary>
		/// Afterwards both online_hasWorkingForm and online_hasJob return false, until online_Do
		/// rebuilds the form and list.
		/// </summary>
		public void setLogoutSuccessUI()
		{
			if (this.includeListForm != null)
			{
				this.includeListForm.Close();
				this.includeListForm = null;
			}
			if (this.includeList != null)
			{
				this.includeList = null;
			}
		}

		/// <summary>
		/// The duplicate check ignores case and looks only at user entries, so "C:\Data" matches an
		/// existing "c:\data" and that entry is returned, but a server entry with the same path
		/// does not block a new one.
		/// </summary>
		public IncludeDir addToIncludeList(string path)
		{
			foreach (IncludeDir dir in this.includeList)
			{
				if (dir.type == IncludeDir.Type_User && dir.path.ToLower() == path.ToLower())
				{
					return dir;
				}
			}
			IncludeDir obj = new IncludeDir();
			obj.type = IncludeDir.Type_User;
			obj.path = path;
			obj.isNew = true;
			this.includeList.Add(obj);
			return obj;
		}

		/// <summary>
		/// Returns one entry per input, in order, so a path repeated in the array yields the same
		/// object twice.
		/// </summary>
		public List<IncludeDir> addToIncludeList(string[] paths)
		{
			List<IncludeDir> list = new List<IncludeDir>();
			foreach (string path in paths)
			{
				list.Add(this.addToIncludeList(path));
			}
			return list;
		}

		/// <summary>
		/// Server entries in the selection are skipped; removal matches by object reference because
		/// IncludeDir does not override Equals.
		/// </summary>
		public void removeFromIncludeList(System.Collections.IList selectList)
		{
			foreach (IncludeDir dir in selectList)
			{
				if (dir.type == IncludeDir.Type_User)
				{
					this.includeList.Remove(dir);
				}
			}
		}

		/// <summary>
		/// The thread is never joined, so the owner's check and any message boxes run off the
		/// caller's thread.
		/// </summary>
		public void checkPathExist_Thread(IncludeDir dir)
		{
			Thread thd = new Thread(new ParameterizedThreadStart(this.checkPathExist));
			thd.Start(dir);
		}

		/// <summary>
		/// param must be an IncludeDir; the check uses the expanded path, while the messages show
		/// the raw stored path.
		/// </summary>
		public void checkPathExist(object param)
		{
			IncludeDir dir = param as IncludeDir;
			string path = dir.getPath();

			DSLibResult result = this.owner.checkPathExist(path);

			// Result 0 shows one message, 3 returns silently, and any other value shows a message
			// and then the exception box.
			switch (result.result)
			{
				case 0:
					{
						dsLib.showSystemMsgBox("檢查完畢, 路徑(" + dir.path + ") 存在.");
						return;
					}
				case 3:
					{
						return;
					}
				default:
					{
						dsLib.showSystemMsgBox("檢查完畢, 路徑(" + dir.path + ") 不存在.");
						dsLib.showExceptionMsgBox(result.errorMsg, result.ex);
						return;
					}
			}
		}

		// Interface to Online include List
		//-----------------------------------------
		public bool online_hasWorkingForm()
		{
			if (this.includeListForm != null)
				return true;
			return false;
		}

		public bool online_hasJob()
		{
			if (this.includeList == null || this.includeList.Count == 0)
				return false;
			return true;
		}

		/// <summary>
		/// If a form is already open it is only brought forward; otherwise a fresh empty list
		/// replaces any earlier one before the form is initialised and shown.
		/// </summary>
		public void online_Do(bool isReadOnly)
		{
			if (includeListForm != null)
			{
				includeListForm.Activate();
				return;
			}

			WaitingForm wForm = null;

			wForm = dsLib.showWaitingForm("正在取得工作路徑中...");

			includeList = new List<IncludeDir>();

			includeListForm = new IncludeListForm();
			includeListForm.initIncludeListForm(dsLib, isReadOnly);
			includeListForm.setIncludeListCtrl(this);
			includeListForm.initIncludeList(includeList);
			includeListForm.dirListView.SetObjects(includeList);
			includeListForm.dirListView.BuildList(true);
			includeListForm.Show();

			dsLib.closeWaitingForm(wForm);
		}

		/// <summary>
		/// Requires includeListForm to be set; the form receives the list first, then subscribers
		/// are notified.
		/// </summary>
		public void online_Set()
		{
			this.includeListForm.setIncludeList(includeList);

			if (updateEvent != null)
				updateEvent();
		}
		//-----------------------------------------
	}

	public class IncludeListDataModel
	{
		/// <summary>
		/// The server list is found through the program config path; the other two files are found
		/// through the user config path.
		/// </summary>
		public static string ServerIncludeList_Name = "ServerIncludeList.ini";
		public static string IncludeList_Name = "IncludeList.ini";
		public static string AvailableList_Name = "AvailableList.ini";

		public List<string> serverIncludeList;
		public List<string> includeList;
		public List<string> availableList;

		private DSFormLib dsLib;

		/// <summary>
		/// The lookup is exact and case-sensitive, and only the argument is expanded, not the
		/// stored entries.
		/// </summary>
		public bool isInAvailableList(string str)
		{
			string path = global::System.Environment.ExpandEnvironmentVariables(str);
			return this.availableList.Contains(path);
		}

		public IncludeListDataModel(DSFormLib lib)
		{
			dsLib = lib;
			this.serverIncludeList = new List<string>();
			this.includeList = new List<string>();
			this.availableList = new List<string>();
		}

		public bool isWildCharPath(string path)
		{
			if (path.IndexOfAny(Global.WildCharAry) != -1)
				return true;

			return false;
		}

		/// <summary>
		/// Clearing first means a missing file leaves the list empty; read errors are logged, not
		/// thrown, and any lines read before the error are kept.
		/// </summary>
		public void readServerIncludeList()
		{
			this.serverIncludeList.Clear();

			string filepath = dsLib.getFormOwner().getProgramConfigPath(ServerIncludeList_Name);

			if (!File.Exists(filepath))
				return;

			try
			{
				using (FileStream fs = File.OpenRead(filepath))
				{
					using (StreamReader objStreamReader = new StreamReader(fs))
					{
						string str;
						try
						{
							str = objStreamReader.ReadLine();
							while (str != null)
							{
								this.serverIncludeList.Add(str);
								str = objStreamReader.ReadLine();
							}
						}
						catch (Exception ex)
						{
							this.dsLib.logException(ex);
						}
					}
				}
			}
			catch (Exception ex)
			{
				this.dsLib.logException(ex);
			}
		}

		public void readIncludeList()
		{
			this.includeList.Clear();

			string filepath = dsLib.getFormOwner().getUserConfigPath(IncludeList_Name);

			if (!File.Exists(filepath))
				return;

			try
			{
				using (FileStream fs = File.OpenRead(filepath))
				{
					using (StreamReader objStreamReader = new StreamReader(fs))
					{
						string str;
						try
						{
							str = objStreamReader.ReadLine();
							while (str != null)
							{
								this.includeList.Add(str);
								str = objStreamReader.ReadLine();
							}
						}
						catch (Exception ex)
						{
							this.dsLib.logException(ex);
						}
					}
				}
			}
			catch (Exception ex)
			{
				this.dsLib.logException(ex);
			}
		}

		public void readAvailableList()
		{
			this.availableList.Clear();

			string filepath = dsLib.getFormOwner().getUserConfigPath(AvailableList_Name);

			if (!File.Exists(filepath))
				return;

			try
			{
				using (FileStream fs = new FileStream(filepath, FileMode.Open, FileAccess.Read, FileShare.Read))
				{
					using (StreamReader objStreamReader = new StreamReader(fs))
					{
						string str;
						try
						{
							str = objStreamReader.ReadLine();
							while (str != null)
							{
								this.availableList.Add(str);
								str = objStreamReader.ReadLine();
							}
						}
						catch (Exception ex)
						{
							this.dsLib.logException(ex);
						}
					}
				}
			}
			catch (Exception ex)
			{
				this.dsLib.logException(ex);
			}
		}

		/// <summary>
		/// FileMode.Create overwrites any existing file, and each path is written on its own line.
		/// </summary>
		public void writeIncludeList()
		{
			string filepath = dsLib.getFormOwner().getUserConfigPath(IncludeList_Name);

			try
			{
				using (FileStream fs = new FileStream(filepath, FileMode.Create))
				{
					using (StreamWriter sw = new StreamWriter(fs))
					{
						try
						{
							foreach (string str in this.includeList)
							{
								sw.WriteLine(str);
							}
						}
						catch (Exception ex)
						{
							this.dsLib.logException(ex);
						}
					}
				}
			}
			catch (Exception ex)
			{
				this.dsLib.logException(ex);
			}
		}

		/// <summary>
		/// Appends server entries before user entries and does not clear the list first.
		/// </summary>
		public void prepareIncludeList(List<IncludeDir> list)
		{
			foreach (string path in this.serverIncludeList)
			{
				IncludeDir dir = new IncludeDir();
				dir.type = IncludeDir.Type_Server;
				dir.path = path;
				list.Add(dir);
			}

			foreach (string path in this.includeList)
			{
				IncludeDir dir = new IncludeDir();
				dir.type = IncludeDir.Type_User;
				dir.path = path;
				list.Add(dir);
			}
		}

		/// <summary>
		/// Keeps only user paths, in their list order, and saves them to disk at once.
		/// </summary>
		public void setIncludeList(List<IncludeDir> list)
		{
			this.includeList.Clear();

			foreach (IncludeDir dir in list)
			{
				if (dir.type == IncludeDir.Type_User)
				{
					this.includeList.Add(dir.path);
				}
			}

			this.writeIncludeList();
		}

		/// <summary>
		/// Treats both sides as multisets, so order is ignored and matching is case-sensitive. With
		/// stored [a, b], a user list [b, a] gives false, [a] leaves b over and gives true, and [a,
		/// a] fails on the second removal and gives true.
		/// </summary>
		public bool isChangeIncludeList(List<IncludeDir> list)
		{
			List<string> temp_list = new List<string>(this.includeList);

			foreach (IncludeDir dir in list)
			{
				if (dir.type == IncludeDir.Type_User)
				{
					if (temp_list.Remove(dir.path) == false)
					{
						return true;
					}
				}
			}

			if (temp_list.Count > 0)
				return true;

			return false;
		}
	}
}
