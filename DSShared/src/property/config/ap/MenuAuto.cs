/*
 * Describes one menu control by numeric ID, automation ID and optional name, and tests whether
 * given criteria match it.
 */
using System;
using DSShared.com.lanmeno.dsclient.util;

namespace DSShared.com.lanmeno.dsclient.property.config.ap{
	public class MenuAuto {
		public int controlID;
		public string automationID = "";
		public string name = "";

		public MenuAuto (int cid, string aid) {
			this.controlID = cid;
			this.automationID = aid;
		}
		/// <summary>
		/// Splits on '=' and ignores the first field. For example, "menuauto=12=btnOk=File" gives
		/// ID 12, automation ID "btnOk" and name "File".
		/// </summary>
		public MenuAuto(string data) {
			string[] datas = data.Split ("=".ToCharArray());
			this.controlID = Convert.ToInt32 (datas [1]);
			this.automationID = datas [2];
			if (datas.Length > 3) {
				this.name = datas [3];
			}
		}

		public bool isEmptyStr( string str) {
			if (str == null || str.Length == 0) {
				return true;
			}
			return false;
		}

		/// <summary>
		/// The IDs must be equal and at least one of aid and n must be non-empty. Each non-empty
		/// one must then pass wildicmp against the stored value.
		/// </summary>
		public bool isMatch(int cid, string aid, string n) {
			if (cid != this.controlID) {
				return false;
			}
			if (this.isEmptyStr(aid) && this.isEmptyStr(n)) {
				return false;
			}
			if (aid != null && aid.Length != 0) {
				if (!(lanmeno.dsclient.util.GUtilCtrl.getInstance ().wildicmp (this.automationID, aid))) {
					return false;
				}
			}
			if (n != null && n.Length != 0) {
				if (!(lanmeno.dsclient.util.GUtilCtrl.getInstance ().wildicmp (this.name, n))) {
					return false;
				}
			}

			return true;
		}

		public override string ToString() {
			return "menuauto=" + controlID + "=" + automationID;
		}
	}
}
