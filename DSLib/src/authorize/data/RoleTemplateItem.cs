/*
 * One saved role template: a name plus parallel role and ACL arrays. Templates are stored one per
 * line in RoleTemplate.ini under the user config path, in the form name=role;acl,role;acl, where
 * the ACL part is optional. loadRoleTemplate parses each line into an item, and saveRoleTemplate
 * rewrites the file from the combo box items, leaving out index 0.
 */
using System;
using System.Collections;
using System.IO;
using System.Windows.Forms;

using Newtonsoft.Json;

namespace DSLib.com.lanmeno.dslib.form.authorize.data
{
	/***
	 * This RoleTemplateItem is Data for RoleTemplateForm
	 */
	[Serializable]
	public class RoleTemplateItem
	{
		private DSFormLib dsLib;
		
		/// <summary>
		/// Resolved through getUserConfigPath on every load and save.
		/// </summary>
		public static String RoleTemplateFilename = "RoleTemplate.ini";
		
		public String name;
		public int[] roles;
		public int[] acls;

		public RoleTemplateItem (DSFormLib lib)
		{
			dsLib = lib;
			this.name = dsLib.getResString ("RoleTemplateItem_Msg1");
		}

		/// <summary>
		/// Parsing example: "Team=5;3,8" gives name Team, roles {5,8} and ACLs {3,0}. A line with
		/// no '=' or nothing after it keeps roles null. Any parse exception sets the Msg2 name and
		/// nulls roles.
		/// </summary>
		public RoleTemplateItem (DSFormLib lib, String readLine)
		{
			dsLib = lib;
			this.name = dsLib.getResString ("RoleTemplateItem_Msg1");
			try {
				String[] line_nameAndTemplate = readLine.Split ("=".ToCharArray ());
				this.name = line_nameAndTemplate [0];
				if (line_nameAndTemplate.Length > 1) {
					if (line_nameAndTemplate[1].Length != 0) {
						String[] rs_acl = line_nameAndTemplate[1].Split (",".ToCharArray());
						if (rs_acl != null && rs_acl.Length != 0) {
							roles = new int[rs_acl.Length];
							acls = new int[rs_acl.Length];
							int idx = 0;
							foreach (String rs_acl_s in rs_acl) {
								if (rs_acl_s.IndexOf(";") == -1) {
									roles[idx] = Convert.ToInt32(rs_acl_s);
									acls[idx] = 0;
								} else {
									String[] rs_acl_s0_acl_s1 = rs_acl_s.Split (";".ToCharArray ());
									roles[idx] = Convert.ToInt32(rs_acl_s0_acl_s1[0]);
									acls[idx] = Convert.ToInt32(rs_acl_s0_acl_s1[1]);
								}
								idx++;
							}
						}
					}
				}
			} catch (Exception) {
				// Maybe is old version, override in init form
				this.name = dsLib.getResString ("RoleTemplateItem_Msg2");
				this.roles = null;
			}
		}

		/// <summary>
		/// Inverse of the parsing constructor, except the ACL is always written: roles {5,8} with
		/// ACLs {3,0} give "Team=5;3,8;0". Null or empty roles give "name=".
		/// </summary>
		public String toSaveString ()
		{
			if (roles == null) {
				return this.name + "=";
			}
			if (roles.Length == 0) {
				return this.name + "=";
			}
			String rs_acl = "";
			for (int i = 0; i < roles.Length; i++) {
				if (rs_acl.Length != 0) {
					rs_acl += ",";
				}
				rs_acl += roles [i] + ";" + acls[i];
			}
			return this.name + "=" + rs_acl;
		}

		public String DisplayText {
			get {
				return this.name;
			}
		}

		public int[] Value {
			get {
				return this.roles;
			}
		}
		
		/// <summary>
		/// Returns null when the file is missing; every line, including a blank one, becomes an
		/// item.
		/// </summary>
		public static ArrayList loadRoleTemplate(DSFormLib dsLib) {
			String tmpFn = dsLib.getOwner().getUserConfigPath (RoleTemplateFilename);
			if (!File.Exists(tmpFn)) {
				return null;
			}
			
			FileStream fs = File.OpenRead(tmpFn);
			StreamReader rs = new StreamReader(fs);
			ArrayList result = new ArrayList ();
			String templateItemSTR = rs.ReadLine ();
			while(templateItemSTR != null) {
				result.Add(new RoleTemplateItem(dsLib, templateItemSTR));
				templateItemSTR = rs.ReadLine ();
			}
			rs.Close();
			fs.Close();
			return result;
		}
		
		/// <summary>
		/// An existing file is truncated and otherwise created. The combo item at index 0 is not
		/// written, so only items from index 1 on are saved.
		/// </summary>
		public static void saveRoleTemplate(DSFormLib dsLib, ComboBox comboBox) {
			String tmpFn = dsLib.getOwner().getUserConfigPath (RoleTemplateFilename);
			FileStream fs = null;
			if (File.Exists(tmpFn)) {
				fs = File.Open(tmpFn, FileMode.Truncate);
			} else {
				fs = File.Open(tmpFn, FileMode.CreateNew);
			}
			StreamWriter rs = new StreamWriter (fs);
			for(int i=1;i<comboBox.Items.Count;i++) {
				String templateItemSTR = (comboBox.Items[i] as RoleTemplateItem).toSaveString();
				if(templateItemSTR == null || templateItemSTR.Length == 0) {continue;}
				rs.WriteLine (templateItemSTR);
			}
			rs.Flush ();
			rs.Close();
			fs.Close();
			
		}
	}
}
