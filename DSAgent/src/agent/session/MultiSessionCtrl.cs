/*
 * Supplies the session controller for multi-session thin-client sessions. It overrides three
 * SessionCtrl queries with fixed answers: the name "ThinClient", session type 1, and true for
 * multi-session. Callers that branch on these queries always get the same results from this class.
 */
using System;

using DSShared.com.lanmeno.dsclient.property;
using DSShared.com.lanmeno.dsclient.exception;
using DSShared.com.lanmeno.dsclient.sharpCUtil;
using DSShared.com.lanmeno.dsclient.debug;
using DSShared.com.lanmeno.dsclient.stub;
using DSShared.com.lanmeno.dsclient.util;
using DSShared.com.lanmeno.dsclient.property.config;
using DSShared.com.lanmeno.dsclient.watermark;


using DSAgent.com.lanmeno.dsclient.agent.form;
using DSAgent.com.lanmeno.dsclient.agent.platform;
using DSAgent.com.lanmeno.dsclient.agent.mode;
using DSAgent.com.lanmeno.dsclient.agent.dloader;
using DSAgent.com.lanmeno.dsclient.agent.log;
using ClientStub_CSharp;
using DSShared.com.lanmeno.dsclient.remote;
using DSAgent.com.lanmeno.dsclient.agent.netcat;
using DSShared.com.lanmeno.dsclient.sessionfile;


namespace DSAgent.com.lanmeno.dsclient.agent.session
{
    public class MultiSessionCtrl : SessionCtrl
    {
        public override String getSessionName()
        {
            return "ThinClient";
        }


        /// <summary>
        /// The type is a constant, so every instance of this class reports 1 to code that compares
        /// session types.
        /// </summary>
        public override int getSessionType()
        {
            return 1;
        }

        public override bool isMultiSession()
        {
            return true;
        }


    }
}
