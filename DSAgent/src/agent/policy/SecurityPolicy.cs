/*
 * Builds the policy entries used for three cases: from an application XML description, a free-view
 * entry with no access flags, and a screen-watermark entry with given flags.
 */
using System;
using ClientStub_CSharp;
using DSShared.com.lanmeno.dsclient.property.appxml;

namespace DSAgent.com.lanmeno.dsclient.agent.policy
{
    public class SecurityPolicy_AppXml : SecurityPolicy
    {
        private SimpleAppXml appXml;

        public SecurityPolicy_AppXml(SimpleAppXml xml)
        {
            this.appXml = xml;
            this.ApplicationName = this.appXml.path;
            this.ExtensionName = this.appXml.ext;
            // Starts from simulateAcl and ORs in 32 for childproc and 8 for decryption:
            // simulateAcl 1 with both set gives 41.
            this.AccessFlags = this.appXml.simulateAcl;
            if (xml.childproc)
            {
                this.AccessFlags |= 32;
            }
            if (xml.decryption)
            {
                this.AccessFlags |= 8;
            }
        }
    }
    
    public class SecurityPolicy_FreeView : SecurityPolicy
    {
        public SecurityPolicy_FreeView(string processName)
        {
            // A bare name gets the "*\\" prefix, so "notepad.exe" becomes "*\\notepad.exe"; an
            // already prefixed name is kept as is.
            if (processName.StartsWith("*\\"))
            {
                this.ApplicationName = processName;
            }
            else
            {
                this.ApplicationName = "*\\" + processName;
            }
            this.ExtensionName = "*.XXX";
            this.AccessFlags = 0;
        }
    }

    public class SecurityPolicy_ScreenWatermark : SecurityPolicy
    {
        public SecurityPolicy_ScreenWatermark(string processName, long acl)
        {
            if (processName.StartsWith("*\\"))
            {
                this.ApplicationName = processName;
            }
            else
            {
                this.ApplicationName = "*\\" + processName;
            }
            this.ExtensionName = "*.XXX";
            this.AccessFlags = acl;
        }
    }

}
