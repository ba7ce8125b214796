/*
 * Builds an in-memory XML organisation tree from the orgtree.json file in the program config
 * folder and answers lookups over it. loadJson rebuilds the document and clears the cached user
 * list, and every query method reads that document, so loadJson (or loadXML, which only forwards
 * to it) must run before any of them. Role lookups scan group and user elements by role id.
 * Account lookups walk a sorted user list that listUserList builds lazily. getXmlNodePath turns a
 * group's ancestor chain into a display path.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using DSLib.com.lanmeno.dslib.form.common.data;

namespace DSLib.com.lanmeno.dslib.config
{
    /// <summary>
    /// Holds one XmlDocument at a time; the DSLib passed in supplies the config file path and the
    /// exception log.
    /// </summary>
    public class OrgTreeXML
    {
        public static String OrgTreeXML_Name = "orgtree.xml";
        public static String OrgTreeJson_Name = "orgtree.json";
        /// <summary>
        /// Null until loadJson first runs, and replaced with a new document, not cleared, on each
        /// later load.
        /// </summary>
        private XmlDocument xmlDoc;
        private DSLib dsLib;
        /// <summary>
        /// Cache for listUserList; null means not built yet, and loadJson sets it back to null so a
        /// reload is picked up.
        /// </summary>
        private List<UserNode> xmlUserList;

        public OrgTreeXML(DSLib lib)
        {
            dsLib = lib;
        }

        public void loadXML() { loadJson(); }

        /// <summary>
        /// Copies roleID, name and id onto a Group element and appends it before walking its
        /// children, so nested groups become nested elements in JSON order. Each child is routed by
        /// its type field, and entries of any other type are skipped. A missing attribute key, or a
        /// children value that is missing or not an array, throws, and loadJson's catch ends the
        /// whole load there.
        /// </summary>
        protected void handle_Group(XmlElement parentXml, Newtonsoft.Json.Linq.JToken groupJson) {
            XmlElement groupNode = xmlDoc.CreateElement("Group");
            groupNode.SetAttribute("roleID", groupJson["roleID"].ToString());
            groupNode.SetAttribute("name", groupJson["name"].ToString());
            groupNode.SetAttribute("id", groupJson["id"].ToString());

            parentXml.AppendChild(groupNode);


            foreach(Newtonsoft.Json.Linq.JToken user in ((Newtonsoft.Json.Linq.JArray)groupJson["children"]).Children()) {
                if (user["type"].ToString() == "Group") {
                    handle_Group(groupNode, user);
                }
                else if (user["type"].ToString() == "User") {
                    handle_User(groupNode, user);
                }
                
            }
        }

        /// <summary>
        /// All four keys must be present, otherwise ToString on the missing token throws and the
        /// load stops.
        /// </summary>
        protected void handle_User(XmlElement parentXml, Newtonsoft.Json.Linq.JToken userJson) {
            XmlElement userNode = xmlDoc.CreateElement("User");
            userNode.SetAttribute("roleID", userJson["roleID"].ToString());
            userNode.SetAttribute("name", userJson["name"].ToString());
            userNode.SetAttribute("id", userJson["id"].ToString());
            userNode.SetAttribute("email", userJson["email"].ToString());

            parentXml.AppendChild(userNode);
        }

        public void loadJson()
        {

            try
            {
                // The document is replaced before the file is read, so a failed read or parse
                // leaves a document holding only the OrgTree root rather than the previous tree.
                xmlDoc = new XmlDocument();
                xmlUserList = null;
                XmlElement orgTreeNode = xmlDoc.CreateElement("OrgTree");
                xmlDoc.AppendChild(orgTreeNode);
                // A missing file or malformed JSON throws here and is logged by the catch below.
                Newtonsoft.Json.Linq.JObject json = Newtonsoft.Json.Linq.JObject.Parse(System.IO.File.ReadAllText(dsLib.getOwner().getProgramConfigPath(OrgTreeJson_Name)));

                XmlElement groupsNode = xmlDoc.CreateElement("Groups");
                orgTreeNode.AppendChild(groupsNode);

                // The as cast gives null when Groups is absent or not an array, which leaves an
                // empty Groups element.
                var jArray = json.GetValue("Groups") as Newtonsoft.Json.Linq.JArray;
                if (jArray != null)
                {
                    foreach (Newtonsoft.Json.Linq.JToken orginfo in jArray.Children())
                    {
                        if (orginfo["type"].ToString() == "Group")
                        {
                            handle_Group(groupsNode, orginfo);
                        }
                        else if (orginfo["type"].ToString() == "User")
                        {
                            handle_User(groupsNode, orginfo);
                        }
                    }           
                }

                
                XmlElement usersNode = xmlDoc.CreateElement("UserList");
                orgTreeNode.AppendChild(usersNode);

                // UserList entries become User elements without checking their type field, so the
                // flat list keeps every entry.
                var jArray_users = json.GetValue("UserList") as Newtonsoft.Json.Linq.JArray;
                if (jArray_users != null)
                {
                    foreach (Newtonsoft.Json.Linq.JToken orginfo in jArray_users.Children())
                    {
                        handle_User(usersNode, orginfo);
                    }
                }
            }
            catch (Exception ex)
            {
                // Every failure is logged and swallowed; elements appended before the failure stay
                // in the document.
                dsLib.logException(ex);
            }
        }

        /// <summary>
        /// Built on the first call after each load and cached, so later calls return the same list
        /// until the next load. Only the first
        /// matching element's children are read. This needs loadJson to have run first.
        /// </summary>
        public List<UserNode> listUserList()
        {

            if (xmlUserList == null)
            {
                xmlUserList = new List<UserNode>();
                XmlNodeList userListNodes = xmlDoc.GetElementsByTagName(UserListNode.UserListNode_Name);
                if (userListNodes != null && userListNodes.Count != 0)
                {
                    foreach (XmlNode node in userListNodes[0].ChildNodes)
                    {
                        UserNode userNode = UserNode.createUserNode(node);
                        xmlUserList.Add(userNode);
                    }
                }
                // Sort with no comparer uses UserNode's own ordering; the Pre and Next lookups
                // below walk this sorted order.
                xmlUserList.Sort();
            }
            return xmlUserList;
        }

        public XmlNodeList getTag_OrgTree()
        {
            // Returns a live list over the current document, so it does not follow a later reload,
            // which swaps in a new document.
            return xmlDoc.GetElementsByTagName("OrgTree");
        }

        public XmlNodeList getTag_GroupNode()
        {
            return xmlDoc.GetElementsByTagName(GroupNode.TagName);
        }

        public XmlNodeList getTag_UserList()
        {
            // Matches every element named UserNode.TagName wherever it sits in the tree.
            return xmlDoc.GetElementsByTagName(UserNode.TagName);
        }

        /// <summary>
        /// Recurses up the parents until it reaches a node named OrgNode.OrgNode_Name, which
        /// contributes an empty path, then appends each name attribute on the way back down. For a
        /// chain OrgNode, East, Sales it returns East \ Sales. Every node below the stopping node
        /// must carry a name attribute.
        /// </summary>
        protected String getXmlNodePath(XmlNode groupNode)
        {
            
            String path = "";
            if (groupNode.Name == OrgNode.OrgNode_Name)
            {
                
                return path;
            }
            if (groupNode.ParentNode != null)
            {
                
                path = getXmlNodePath(groupNode.ParentNode);
            }
            
            String self = groupNode.Attributes["name"].Value;
            // The separator goes only between names, so the topmost name has none before it.
            if (path.Length != 0)
            {
                path +=  " \\ ";
            }
            path += self;
            return path;
        }

        /// <summary>
        /// Scans group elements in document order and returns the path of the first one whose
        /// roleID text equals the number written in decimal, so 7 matches "7" but not "07". Returns
        /// an empty string when nothing matches.
        /// </summary>
        public String getGroupRoleFullName(int roleid)
        {
            XmlNodeList groupList = getTag_GroupNode();
            foreach (XmlNode node in groupList)
            {
                RoleData groupNode = GroupNode.createAuthorizeRoleData(node);
                RoleData role = groupNode;

                if (role.roleID == "" + roleid)
                {
                    return getXmlNodePath(node);
                }
            }
            return "";
        }

        /// <summary>
        /// Same scan as getGroupRoleFullName, but returns the bare name of the first match.
        /// </summary>
        public String getGroupRoleName(int roleid)
        {
            XmlNodeList groupList = getTag_GroupNode();
            foreach (XmlNode node in groupList)
            {
                RoleData groupNode = GroupNode.createAuthorizeRoleData(node);
                RoleData role = groupNode;

                if (role.roleID == "" + roleid)
                {
                    return role.name;
                }
            }
            return "";
        }

        public String getUserRoleName(int roleid)
        {
            // Scans user elements wherever they sit in the tree, so the first match in document
            // order wins.
            XmlNodeList userList = xmlDoc.GetElementsByTagName(UserNode.TagName);
            foreach (XmlNode node in userList)
            {
                RoleData groupNode = UserNode.createAuthorizeRoleData(node);
                RoleData role = groupNode;

                if (role.roleID == "" + roleid)
                {
                    return role.name;
                }
            }
            return "";
        }

        /// <summary>
        /// Group roles come first. The user lookup runs only when the group lookup gives null or an
        /// empty string, and a miss in both gives an empty string.
        /// </summary>
        public String getRoleName(int roleid)
        {


            String name = getGroupRoleName(roleid);
            if (!String.IsNullOrEmpty(name))
            {
                return name;
            }
            name = getUserRoleName(roleid);
            return name;
        }

        /// <summary>
        /// Matches ids case-insensitively in the sorted cached list and returns the entry before
        /// the match. The first entry returns itself, and no match returns null. With ids a, b, c:
        /// b gives a, and a gives a.
        /// </summary>
        public UserNode getPreUserByAccount(String account)
        {
            
            List<UserNode> list = listUserList();
            for (int i = 0; i < list.Count; i++)
            {
                if(list[i].id.ToLower() == account.ToLower())
                {
                    if (i - 1 >= 0)
                    {
                        return list[i - 1];
                    }
                    else
                    {
                        return list[i];
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Prefix variant: the first id that starts with account counts as the match, so an empty
        /// account matches the first entry and returns it.
        /// </summary>
        public UserNode getPreUserByStartWithAccount(String account)
        {
            
            List<UserNode> list = listUserList();
            for (int i = 0; i < list.Count; i++)
            {
                if (list[i].id.ToLower().StartsWith(account.ToLower()))
                {
                    if (i - 1 >= 0)
                    {
                        return list[i - 1];
                    }
                    else
                    {
                        return list[i];
                    }
                }
            }
            return null;
        }

        

        /// <summary>
        /// Returns the entry after the match, the match itself when it is last, or null when
        /// nothing matches. With ids a, b, c: b gives c, and c gives c.
        /// </summary>
        public UserNode getNextUserByAccount(String account)
        {
            
            List<UserNode> list = listUserList();
            for (int i = 0; i < list.Count; i++)
            {
                if (list[i].id.ToLower() == account.ToLower())
                {
                    if (i + 1 < list.Count)
                    {
                        return list[i + 1];
                    }
                    else
                    {
                        return list[i];
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Prefix variant of getNextUserByAccount; the first id in sorted order that starts with
        /// account is the match.
        /// </summary>
        public UserNode getNextUserByStartWithAccount(String account)
        {
            
            List<UserNode> list = listUserList();
            for (int i = 0; i < list.Count; i++)
            {
                if (list[i].id.ToLower().StartsWith(account.ToLower()))
                {
                    if (i + 1 < list.Count)
                    {
                        return list[i + 1];
                    }
                    else
                    {
                        return list[i];
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the first case-insensitive id match in sorted order, or null.
        /// </summary>
        public UserNode getUserByAccount(String account)
        {
            
            List<UserNode> list = listUserList();
            foreach (UserNode userNode in list)
            {
                if (userNode.id.ToLower() == account.ToLower())
                {
                    return userNode;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the first prefix match in sorted order, so an empty account returns the first
        /// user; null when the list is empty or nothing matches.
        /// </summary>
        public UserNode getUserByStartWithAccount(String account)
        {
            
            List<UserNode> list = listUserList();
            foreach (UserNode userNode in list)
            {
                if (userNode.id.ToLower().StartsWith(account.ToLower()))
                {
                    return userNode;
                }
            }
            return null;
        }

        /// <summary>
        /// Walks the raw XML rather than the cached list. A user listed under several groups gives
        /// one GroupNode for each occurrence, and occurrences whose parent is not named
        /// GroupNode.TagName are ignored. An account with no match gives an empty list, never null.
        /// </summary>
        public List<GroupNode> listGroupByUserAccount(String account)
        {
            List<GroupNode> result = new List<GroupNode>();
            XmlNodeList userList = getTag_UserList();
            foreach (XmlNode userNode in userList)
            {
                // createUserNode runs for every user element before the id comparison.
                if (UserNode.createUserNode(userNode).id.ToLower() == account.ToLower())
                {
                    if (userNode.ParentNode != null && userNode.ParentNode.Name == GroupNode.TagName)
                    {
                        GroupNode groupNode = GroupNode.createGroupNode(userNode.ParentNode);
                        result.Add(groupNode);
                    }
                }
            }
            return result;
        }

    }
}
