/*
 * Holds the roles chosen for authorization: at most AuthorizeRoleSize entries, with no two sharing
 * a roleID. Roles come from org tree nodes or existing RoleData. The list is turned into parallel
 * int arrays of role IDs and ACLs, which AuthorizeCtrl passes to each file's authorization. The
 * class also fills a combo box with the saved role templates.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;

using DSLib.com.lanmeno.dslib.form.common.data;

namespace DSLib.com.lanmeno.dslib.form.authorize.data
{
	/***
	 * AuthorizeDataModel is a dataModel for AuthorizeForm
	 * 
	 * Form: AuthorizeForm
	 */
	public class AuthorizeDataModel
	{
		/// <summary>
		/// Upper bound on authorizeList; the add methods return null rather than exceed it.
		/// </summary>
		public const int AuthorizeRoleSize = 32;
		
		public List<RoleData> authorizeList;
		private DSFormLib dsLib;

		public AuthorizeDataModel (DSFormLib lib)
		{
			dsLib = lib;
			authorizeList = new List<RoleData>();
		}
		
		/// <summary>
		/// Leaves the combo box untouched when the template file is missing or empty.
		/// </summary>
		public void loadRoleTemplate(ComboBox comboBox) {
			ArrayList roleTemplates = RoleTemplateItem.loadRoleTemplate(dsLib);
			if (roleTemplates == null || roleTemplates.Count == 0) {
				return;
			}
			
			comboBox.Items.AddRange(roleTemplates.ToArray());
			
		}
		
		public void cleanRow () {
			authorizeList.Clear ();
		}
	
		public void removeRow(RoleData data) {
			authorizeList.Remove (data);
		}

		public void removeRows(IList list)
		{
			foreach (RoleData data in list) {
				removeRow (data);
			}
		}
		
		/// <summary>
		/// When a role with the same roleID is already listed, that existing instance goes into
		/// selectList, so callers get the objects actually held; a node that yields no RoleData is
		/// skipped.
		/// </summary>
		protected void addSelectNode(List<RoleData> selectList, OrgTreeNode otNode) {
			RoleData data = otNode.createAuthorizeRoleData ();
			if (data == null) {
				return;
			}
			
			foreach (RoleData data2 in authorizeList) {
				if (data2.roleID == data.roleID) {
					selectList.Add (data2);
					return;
				}
			}
			
			selectList.Add (data);
			authorizeList.Add (data);
		}
		
		protected void addSelectNode(List<RoleData> selectList, RoleData data) {
			foreach (RoleData data2 in authorizeList) {
				if (data2.roleID == data.roleID) {
					selectList.Add (data2);
					return;
				}
			}
			
			selectList.Add (data);
			authorizeList.Add (data);
		}
		
		/// <summary>
		/// Capacity is checked up front against the whole selection, duplicates included: 30 listed
		/// plus 3 selected returns null even if 2 are already present. Objects that are neither
		/// OrgTreeNode nor RoleData are ignored.
		/// </summary>
		public List<RoleData> addSelectNode(IList selectNodes) {
			if (authorizeList.Count + selectNodes.Count > AuthorizeRoleSize) {
				return null;
			}
			
			List<RoleData> selectList = new List<RoleData> ();
			foreach (Object o in selectNodes) {
				if (o is OrgTreeNode) {
					this.addSelectNode (selectList, o as OrgTreeNode);
				} 
				if (o is RoleData) {
					this.addSelectNode (selectList, o as RoleData);
				}
			}
			
			return selectList;
		}
		
		/// <summary>
		/// Returns the existing entry on a duplicate roleID. It returns null when the list is full,
		/// even for a duplicate, or when the node yields no role.
		/// </summary>
		public RoleData addSelectNode(OrgTreeNode otNode) {
			if (authorizeList.Count + 1 > AuthorizeRoleSize) {
				return null;
			}
			
			RoleData data = otNode.createAuthorizeRoleData ();
			if (data == null) {
				return null;
			}
			
			foreach (RoleData data2 in authorizeList) {
				if (data2.roleID == data.roleID) {
					return data2;
				}
			}
			authorizeList.Add (data);
			return data;
		}
		
		public RoleData addSelectNode(RoleData data) {
			if (authorizeList.Count + 1 > AuthorizeRoleSize) {
				return null;
			}

			foreach (RoleData data2 in authorizeList) {
				if (data2.roleID == data.roleID) {
					return data2;
				}
			}
			authorizeList.Add (data);
			return data;
		}
		
		public List<String> getAuthorizeRoleIDList() {
			List<String> rt = new List<String>();
			foreach (RoleData rd in this.authorizeList) {
				rt.Add (rd.roleID);
			}
			return rt;
		}
		
		/// <summary>
		/// Returns null, not an empty array, when no roles are listed; Convert.ToInt32 throws on a
		/// roleID that is not numeric text.
		/// </summary>
		public int[] getAuthorizeRoleIDAry() {
			if(authorizeList.Count == 0) {
				return null;
			}
			int[] result = new int[authorizeList.Count];
			int idx = 0;
			foreach (RoleData rd in this.authorizeList) {
				result[idx++] = Convert.ToInt32(rd.roleID);
			}
			return result;
		}
		
		/// <summary>
		/// Same order as getAuthorizeRoleIDAry, so index i of both arrays describes one role.
		/// </summary>
		public int[] getAuthorizeRoleAclAry() {
			if(authorizeList.Count == 0) {
				return null;
			}
			int[] result = new int[authorizeList.Count];
			int idx = 0;
			foreach (RoleData rd in this.authorizeList) {
				result[idx++] = rd.acl;
			}
			return result;
		}
	}
}
