// The management server's methods that DSUI's login and session chain calls: the login
// method and the logins by host ID and by NT domain, the host checks before login, the account of
// a host, the agent information the client reports, and the password change of an account.
//
// Data folder:
//   login.txt  key=value lines: LoginMethod (1 = by account, the client trying an NT domain login
//              first when its computer is in a domain; 2 = by host ID), ADDomainType (1 = several
//              AD domains: NT domain users are named "domain\user"; 0 = one), NTDomain (the domain
//              whose users log in by their Windows name; * = any).
//   hosts.txt  "hostID|account|thin client (Y/N)" lines: the account a host logs in as (login by
//              host ID) and whether it is a thin-client (multi-session) host; "*" stands for any
//              other host.
// An NT domain user logs in as the account of users.txt named as the user (no password: the
// domain has checked it). A password change rewrites the account's line in users.txt.
// The agent information of each host (AckClientAgentInfo) is kept in $TMPDIR/DLPServer-<port>/agents.txt.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Text;

namespace DLPServer
{
    public partial class Program
    {
        /// <summary>1 = by account (or NT domain), 2 = by host ID.</summary>
        private string GetLoginMethod(string version, NameValueCollection form)
        {
            HostID(form);
            return LoginSetting("LoginMethod");
        }

        /// <summary>"Y" when the host is a thin-client (multi-session) host, else "N".</summary>
        private string IsThinClientHost(string version, NameValueCollection form)
        {
            string[] host = FindHost(HostID(form));
            return host != null && host[2].Trim().ToUpper() == "Y" ? "Y" : "N";
        }

        private string IsThinClientHostSlave(string version, NameValueCollection form)
        {
            return IsThinClientHost(version, form);
        }

        /// <summary>Login by host ID: the host's account from hosts.txt, then as UserLogin (1024 = OK).</summary>
        private string HostLogin(string version, NameValueCollection form)
        {
            string hostID = Required(form, "hostID");
            string[] host = FindHost(hostID);
            if (host == null)
                return "" + LOGIN_AUTHENTICATION_FAIL;
            string[] account = FindAccount(host[1]);
            if (account == null)
                return "" + LOGIN_AUTHENTICATION_FAIL;
            return "" + Login(account[0], account[1], hostID);
        }

        private string HostLoginSlave(string version, NameValueCollection form)
        {
            return HostLogin(version, form);
        }

        private string HostLoginThinClient(string version, NameValueCollection form)
        {
            return HostLogin(version, form);
        }

        /// <summary>
        /// Login of a domain user: the domain must be the server's (login.txt NTDomain), the user an
        /// account of users.txt (named "domain\user" with ADDomainType=1).
        /// </summary>
        private string NTDomainLogin(string version, NameValueCollection form)
        {
            string username = Required(form, "username");
            string domain = Required(form, "domain_svr_name");
            string ntDomain = LoginSetting("NTDomain");
            if (ntDomain != "*" && !ntDomain.Equals(domain, StringComparison.OrdinalIgnoreCase))
                return "" + LOGIN_AUTHENTICATION_FAIL;
            if (LoginSetting("ADDomainType") == "1")
            {
                if (!username.StartsWith(domain + "\\", StringComparison.OrdinalIgnoreCase))
                    return "" + LOGIN_AUTHENTICATION_FAIL;
            }
            string[] account = FindAccount(username);
            if (account == null)
                return "" + LOGIN_AUTHENTICATION_FAIL;
            return "" + Login(account[0], account[1], HostID(form));
        }

        private string NTDomainLoginSlave(string version, NameValueCollection form)
        {
            return NTDomainLogin(version, form);
        }

        private string NTDomainLoginThinClient(string version, NameValueCollection form)
        {
            return NTDomainLogin(version, form);
        }

        /// <summary>1 = several AD domains, 0 = one.</summary>
        private string GetADDomainType(string version, NameValueCollection form)
        {
            return LoginSetting("ADDomainType");
        }

        /// <summary>The account the host is signed in as (the host's account of hosts.txt before login).</summary>
        private string GetUserAccountByClientInfo(string version, NameValueCollection form)
        {
            string hostID = HostID(form);
            lock (sessions)
            {
                string account;
                if (sessions.TryGetValue(hostID, out account))
                    return account;
            }
            string[] host = FindHost(hostID);
            if (host == null)
                throw new Exception("Unknown host " + hostID);
            return host[1];
        }

        /// <summary>The agent type and version the client runs (agent_info "hostID;type;version"), kept per host.</summary>
        private string AckClientAgentInfo(string version, NameValueCollection form)
        {
            string[] info = Required(form, "agent_info").Split(';');
            if (info.Length != 3)
                throw new Exception("Bad agent_info: " + form["agent_info"]);
            string file = Path.Combine(stateDir, "agents.txt");
            lock (sessions)
            {
                List<string> lines = new List<string>();
                if (File.Exists(file))
                {
                    foreach (string line in File.ReadAllLines(file, Encoding.UTF8))
                    {
                        if (!line.StartsWith(info[0] + ";"))
                            lines.Add(line);
                    }
                }
                lines.Add(String.Join(";", info));
                File.WriteAllLines(file, lines.ToArray(), Encoding.UTF8);
            }
            return "";
        }

        /// <summary>"Y": the accounts' passwords are kept by this server and can be changed.</summary>
        private string CanModifyPassword(string version, NameValueCollection form)
        {
            HostID(form);
            return "Y";
        }

        /// <summary>0 when the password was changed; 2 when the account or its old password is wrong.</summary>
        private string ModifyPassword(string version, NameValueCollection form)
        {
            string username = Required(form, "username");
            string oldPasswd = Required(form, "old_passwd");
            string newPasswd = Required(form, "new_passwd");
            if (newPasswd.Contains("|") || newPasswd.Contains("\n"))
                throw new Exception("The password may not hold '|' or a line break");
            string file = Path.Combine(dataDir, "users.txt");
            lock (sessions)
            {
                string[] lines = File.ReadAllLines(file, Encoding.UTF8);
                for (int i = 0; i < lines.Length; i++)
                {
                    if (lines[i].StartsWith("#"))
                        continue;
                    string[] fields = lines[i].Split('|');
                    if (fields.Length == 6 && fields[0].Equals(username, StringComparison.OrdinalIgnoreCase))
                    {
                        if (fields[1] != oldPasswd)
                            return "" + LOGIN_AUTHENTICATION_FAIL;
                        fields[1] = newPasswd;
                        lines[i] = String.Join("|", fields);
                        File.WriteAllLines(file, lines, new UTF8Encoding(false));
                        return "0";
                    }
                }
            }
            return "" + LOGIN_AUTHENTICATION_FAIL;
        }

        /// <summary>The host's line of hosts.txt (its own, else "*"), or null.</summary>
        private string[] FindHost(string hostID)
        {
            string[] any = null;
            foreach (string line in File.ReadAllLines(Path.Combine(dataDir, "hosts.txt"), Encoding.UTF8))
            {
                if (line.StartsWith("#") || line.Trim().Length == 0)
                    continue;
                string[] fields = line.Split('|');
                if (fields.Length != 3)
                    continue;
                if (fields[0].Equals(hostID, StringComparison.OrdinalIgnoreCase))
                    return fields;
                if (fields[0] == "*")
                    any = fields;
            }
            return any;
        }

        private string LoginSetting(string key)
        {
            foreach (string line in File.ReadAllLines(Path.Combine(dataDir, "login.txt"), Encoding.UTF8))
            {
                if (line.StartsWith(key + "="))
                    return line.Substring(key.Length + 1).Trim();
            }
            throw new Exception("login.txt has no " + key);
        }
    }
}
