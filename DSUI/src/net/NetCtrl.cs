/*
 * Holds the client's view of which server it talks to, and wraps each remote call to that server.
 * A connection check walks the configured server list under a lock and probes each entry. The
 * first entry that answers becomes serverIP and serverPort, and it is marked as a slave when it is
 * not the first in the list. Every later request reuses that pair with webPath (or uploadWebPath
 * for uploads) and the session's client info. The constructor sets static ClientStub options, and
 * most wrappers log failures and return null, false, -1 or -1024, while a few let exceptions
 * propagate.
 */
using System;
using System.Collections.Generic;
using DSUI.com.lanmeno.dsclient.ui.form.classify_mode;
using DSShared.com.lanmeno.dsclient.property;
using System.Media;
using DSLib.com.lanmeno.dslib.form;
using DSUI.com.lanmeno.dsclient.ui.session;
using DSShared;
using DSShared.com.lanmeno.dsclient.det.scanner;
using System.ServiceProcess;
using DSLib.com.lanmeno.dslib.form.ctrl;
using MINOZA;
using System.Runtime.Remoting;
using DSShared.com.lanmeno.dsclient.property.search;
using DSLib.com.lanmeno.dslib.json;
using DSShared.com.lanmeno.dsclient.property.download;
using DSShared.com.lanmeno.dsclient.session;
using System.Management;
using DSUI.com.lanmeno.dsclient.ui.classify.form;
using DSUI.com.lanmeno.dsclient.ui.control;
using DSUI.com.lanmeno.dsclient.ui.form;
using ClientStub_CSharp;
using DSUI.com.lanmeno.dsclient.ui.session.sessiondata;
using ClientStub_CSharp.com.lanmeno.clientstub.client;
using ClientStub_CSharp.com.lanmeno.clientstub.client.form;
using DSUI.com.lanmeno.dsclient.ui.form.system_property.detail_syncnet;
using DSUI.com.lanmeno.dsclient.ui.form.system_property;
using ClientStub_CSharp.com.lanmeno.clientstub;
using DSShared.com.lanmeno.dsclient.hardware;
using ClientStub_CSharp.com.lanmeno.clientstub.offline;
using ClientStub_CSharp.com.lanmeno.clientstub.login;
using ClientStub_CSharp.com.lanmeno.clientstub.data;
using ClientStub_CSharp.com.lanmeno.clientstub.probe;
using DSShared.com.lanmeno.dsclient.property.config;
using DSShared.com.lanmeno.dsclient.json;
using DSShared.com.lanmeno.dsclient.util;
using DSShared.com.lanmeno.dsclient.watermark;
using DSLib.com.lanmeno.dslib.form.@class;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json;
using DSShared.com.lanmeno.dsclient.policy;
using DSLib.com.lanmeno.dslib.form.exchange.data;
using DSLib.com.lanmeno.dslib.form.decrypt.data;
using DSLib.com.lanmeno.dslib.form.ctrl.file;
using DSUI.com.lanmeno.dsclient.ui.property;
using DSSettingCtrl = DSUI.com.lanmeno.dsclient.ui.property.DSSettingCtrl;
using UISettingCtrl = DSUI.com.lanmeno.dsclient.ui.property.UISettingCtrl;


namespace DSUI.com.lanmeno.dsclient.ui.net {
    /// <summary>
    /// C# 在連接server需要輸入 webRoot 來設置網站根目錄
    /// </summary>
    public class NetCtrl {

        /// <summary>
        /// 之前 C# 不使用 SessionData, 因為 ServerPort 不是放在控制端, 是放在 ClientStub 靜態物件內.
        /// C# 使用 SessionData 控制 ServerPort 目前只有 EndpointAgent 使用.
        /// </summary>
        public SessionData sessionData;

        /// <summary>
        /// 網路連線狀態
        /// </summary>
        public const int State_Init = 0;
        /// <summary>
        /// 網路連線狀態
        /// </summary>
        public const int State_TryToConnect = 1;
        /// <summary>
        /// 網路連線狀態
        /// </summary>
        public const int State_Connected = 2;
        /// <summary>
        /// 網路連線狀態
        /// </summary>
        public const int State_ConnectionBroken = 3;
        /// <summary>
        /// 網路連線狀態
        /// </summary>
        public const int State_RetryToConnect = 4;
        /// <summary>
        /// 網路連線狀態
        /// </summary>
        public int connectState;

        public int keepAliveTimeOut = 3000;
        /// <summary>
        /// Chosen by checkConnectDS or setConnectDS, or restored by initByNetCtrlSO or
        /// initByPolicyLicenseFile; every server request below is sent to this host and serverPort.
        /// </summary>
        public string serverIP;
        public int serverPort;
        /// <summary>
        /// With these defaults, webPath equals "/" + init_webRoot + init_webPath, that is "/DLP" +
        /// "/servlet/SecurityFSSafeServlet". The constructor replaces all of these literals with
        /// values from the settings.
        /// </summary>
        public string webPath = "/DLP/servlet/SecurityFSSafeServlet";
        /// <summary>
        /// Upload requests (uploadFiles, uploadFilesByUploadID) go to this path instead of webPath;
        /// by default it is "/" + init_webRoot + init_webUpload.
        /// </summary>
        public string uploadWebPath = "/DLP/servlet/UploadFileServlet";
        /// <summary>
        /// Of the three init_ parts, only init_webRoot is read by this class, in getServletUrl.
        /// </summary>
        public string init_webRoot = "DLP";
        public string init_webPath = "/servlet/SecurityFSSafeServlet";
        public string init_webUpload = "/servlet/UploadFileServlet";
        /// <summary>
        /// 是否為 Slave Server?
        /// </summary>
        public bool isSlaveServer = false;
        /// <summary>
        /// 目的端的 Client端程式版本結構 (Client 端回報的, 非設定值)
        /// </summary>
        public int server_ClientStubProtocolVer;
        /// <summary>
        /// 取得目前網路控制項物件.
        /// </summary>
        /// <returns></returns>
        public static NetCtrl getInstance( ) {
            // Returns the netCtrl field held by the GUICtrl singleton; it does not construct a
            // NetCtrl itself.
            return GUICtrl.getInstance( ).netCtrl;
        }
        /// <summary>
        /// 取得目前的 NetCtrl_SO 物件
        /// </summary>
        /// <returns></returns>
        public NetCtrl_SO getCurrentNetCtrlSO( ) {
            // Snapshot of the five fields that identify the current connection. uploadWebPath, the
            // init_ path parts and sessionData are not carried, so a round trip through
            // initByNetCtrlSO restores only these five.
            NetCtrl_SO ret = new NetCtrl_SO( ) {
                serverIP = this.serverIP,
                serverPort = this.serverPort,
                webPath = this.webPath,
                connectStat = this.connectState,
                isSlaveServer = this.isSlaveServer
            };
            return ret;
        }
        /// <summary>
        /// 由 NetCtrl_SO 物件中, 初始化本物件相關設定值
        /// </summary>
        /// <param name="obj"></param>
        public void initByNetCtrlSO( NetCtrl_SO obj ) {
            // A null object leaves every field unchanged, so callers can pass an optional snapshot
            // without checking it first.
            if ( obj != null ) {
                this.serverIP = obj.serverIP;
                this.serverPort = obj.serverPort;
                // connectState is copied too, so restoring a snapshot taken while connected makes
                // checkConnectDS return true at once without probing.
                this.connectState = obj.connectStat;
                this.webPath = obj.webPath;
                this.isSlaveServer = obj.isSlaveServer;
            }
        }

        /// <summary>
        /// NetCtrl 建構子 (by DSUIPlugin)
        /// </summary>
        /// <param name="dsSettingCtrl"></param>
        public NetCtrl( DSSettingCtrl dsSettingCtrl, UISettingCtrl uiSettingCtrl ) {
            // ClientStubOwner, HttpProtocolStr and UseSystemProxy are static on ClientStub, so
            // constructing a NetCtrl changes them for every ClientStub caller in the process.
            ClientStub.clientStubOwner = new ClientStubOwner( dsSettingCtrl );
            // getServerHttpUrl and getServletUrl put this lower-cased string in front of "://".
            ClientStub.HttpProtocolStr = dsSettingCtrl.init_Protocol.ToLower( );

            // The system proxy is switched on only when both the debug setting and the proxy-alive
            // setting are true; otherwise UseSystemProxy keeps whatever value it had.
            if ( dsSettingCtrl.isDebug( ) && dsSettingCtrl.init_DSClientProxy_IsAlive ) {
                ClientStub.UseSystemProxy = true;
            }

            webPath = dsSettingCtrl.getWebPath( );
            uploadWebPath = dsSettingCtrl.getUploadWebPath( );
            init_webRoot = dsSettingCtrl.init_WebRoot;
            init_webPath = dsSettingCtrl.init_WebPath;
            init_webUpload = dsSettingCtrl.init_WebUpload;
            // sessionData must exist before initByPolicyLicenseFile, getSessionId, getClientInfo
            // or any request runs, since all of them dereference it.
            this.sessionData = new SessionData( );
            this.sessionData.initClientInfo( );
            //預設同步時間點 (當做啟動時間)
            DateTime curTime = DateTime.Now;
            // Both timestamps get the same tick count, so UI and agent sync times start equal;
            // IsNetworkAliveWithEvent later sets the separate Server_Sync_Time_Stamp.
            uiSettingCtrl.UI_Sync_Time_Stamp = curTime.Ticks;
            uiSettingCtrl.Agent_Sync_Time_Stamp = curTime.Ticks;
        }

        /// <summary>
        /// NetCtrl 初始化 (by CLI by PLF file)
        /// </summary>
        /// <param name="plf"></param>
        public void initByPolicyLicenseFile( PolicyLicenseFile plf ) {
            // Takes the server address from the license file instead of a connection check, and
            // forces isSlaveServer to false. connectState is left as it is, so a later
            // checkConnectDS still probes unless the state is already Connected.
            this.serverIP = plf.dlpIP;
            this.serverPort = plf.dlpPort;
            this.isSlaveServer = false;

            webPath = plf.getWebPath( );
            uploadWebPath = plf.getUploadWebPath( );
            // Unlike the constructor, this takes the protocol string from the file as is, without
            // lower-casing it.
            ClientStub.HttpProtocolStr = plf.dlpProtocol;
            // Relies on the sessionData object created by the constructor.
            this.sessionData.initClientInfo( plf );
        }

        /// <summary>
        /// 取得 Session ID
        /// </summary>
        /// <returns></returns>
        public int getSessionId( ) {
            // The id is sent as a string by IsNetworkAliveWithEvent.
            return sessionData.sessionId;
        }

        /// <summary>
        /// 取得 Client Info 連線物件
        /// </summary>
        /// <returns></returns>
        public CClientInfo getClientInfo( ) {
            // Every request that identifies the client passes this object, so it reflects whatever
            // sessionData last initialized, from the settings or from a license file.
            return sessionData.getClientInfo( );
        }

        /// <summary>
        /// 初始化 NetCtrl
        /// </summary>
        public void initNet( ) {
            // Resetting to State_Init makes the next checkConnectDS probe the server list again,
            // because only State_Connected skips the probe.
            this.connectState = State_Init;
        }

        /// <summary>
        /// 目前用Noti 機制 (Keep alive) 當做發生斷線的重連機制, 故這些功能不啟用
        /// </summary>
        /// <param name="disconnectionDuration"></param>
        public void loginSuccess( int disconnectionDuration ) {
        }

        /// <summary>
        /// 目前用Noti 機制 (Keep alive) 當做發生斷線的重連機制, 故這些功能不啟用
        /// </summary>
        public void doLogoutProcess( ) {
            // Same reset as initNet; no request is sent to the server here.
            this.connectState = State_Init;
        }

        /// <summary>
        /// Maps connectState to a localized resource string. Any value outside the five states
        /// falls through to the Msg5 text with the number appended, so state 7 gives that text
        /// followed by "(7)".
        /// </summary>
        public string getConnectStat( ) {
            switch ( this.connectState ) {
                case State_Init:
                    return GUICtrl.getInstance( ).getResString( "InfoMsg_NetCtrl_Msg1" );
                case State_TryToConnect:
                    return GUICtrl.getInstance( ).getResString( "InfoMsg_NetCtrl_Msg2" );
                case State_Connected:
                    return GUICtrl.getInstance( ).getResString( "InfoMsg_NetCtrl_Msg3" );
                case State_ConnectionBroken:
                    return GUICtrl.getInstance( ).getResString( "InfoMsg_NetCtrl_Msg4" );
                case State_RetryToConnect:
                    return GUICtrl.getInstance( ).getResString( "InfoMsg_NetCtrl_Msg5" );
            }
            return GUICtrl.getInstance( ).getResString( "InfoMsg_NetCtrl_Msg5" ) + "(" + this.connectState + ")";
        }

        public string getServerHttpUrl( ) {
            // Builds protocol, "://", host, ":" and port, with no path and no trailing slash.
            return ClientStub.HttpProtocolStr + "://" + this.serverIP + ":" + this.serverPort;
        }
        public string getServletUrl( ) {
            // Same base as getServerHttpUrl plus "/" + init_webRoot + "/servlet/". With
            // init_webRoot "DLP" the path part is "/DLP/servlet/", and the trailing slash lets a
            // servlet name be appended directly.
            return ClientStub.HttpProtocolStr + "://" + this.serverIP + ":" + this.serverPort + "/" + init_webRoot + "/servlet/";
        }
        /// <summary>
        /// Sends one IsAliveAPI request to the given host and port with the current webPath, and
        /// any exception counts as unreachable. A short debug line is always written, and the full
        /// exception is logged only in debug mode.
        /// </summary>
        protected bool IsNetworkAlive( string ip, int port ) {
            try {
                IsAliveAPI api = new IsAliveAPI( ip, port, webPath );
                api.doPost( );
                return true;
            } catch ( Exception e ) {
                DSDebug.getInstance( ).logDebug( "NetCtrl.IsNetworkAlive", "can not connect to (" + ip + ":" + port + ")." );
                if ( DSSettingCtrl.getInstance( ).isDebug( ) ) {
                    Logger.getInstance( ).logException( e );
                }
                return false;
            }
        }
        /// <summary>
        /// Keep-alive that also fetches pending server events for this session. On success it
        /// converts the server's Java millisecond timestamp to a DateTime and stores its ticks as
        /// Server_Sync_Time_Stamp before returning the events. On any failure it logs, returns null
        /// and leaves the timestamp unchanged.
        /// </summary>
        protected DSEvent[] IsNetworkAliveWithEvent( string ip, int port ) {
            try {
                // The session id is turned into its decimal string by concatenating it with an
                // empty string.
                KeepAliveWithEvents2API keepApi = new KeepAliveWithEvents2API( ip, port, webPath, getClientInfo( ), "" + sessionData.sessionId );
                keepApi.doPost( );
                DateTime st = GUtilCtrl.getInstance( ).convertJavaMiliSecondToDateTime( keepApi.syncSessionDataTimeStamp_JavaTime );
                GUICtrl.getInstance( ).uiSettingCtrl.Server_Sync_Time_Stamp = st.Ticks;
                return keepApi.dsEvents;
            } catch ( Exception e ) {
                Logger.getInstance( ).logException( e );
                return null;
            }
        }
        /// <summary>
        /// Resolves the server address through the probe service. It copies the probe endpoint from
        /// the settings into the static ProbeEnv, looks up the configured cloud id, and on success
        /// writes the found ip, port and web root back into the settings. A failed lookup is fatal
        /// only when no static servers are configured; otherwise the method continues and returns
        /// true.
        /// </summary>
        public bool checkProbeService( bool isShowMsg ) {
            WaitingCancelForm waitingCancel = null;
            if ( isShowMsg ) {
                // The cancel dialog exists only when isShowMsg is true, and every later use of
                // waitingCancel is guarded by that flag.
                waitingCancel = GUICtrl.getInstance( ).showWaitingCancelForm( "" );
            }
            ProbeEnv.ip = GUICtrl.getInstance( ).dsSettingCtrl.init_ProbeIP;
            ProbeEnv.port = GUICtrl.getInstance( ).dsSettingCtrl.init_ProbePort;
            ProbeEnv.webRoot = GUICtrl.getInstance( ).dsSettingCtrl.init_ProbeWebRoot;
            ProbeEnv.webPath = GUICtrl.getInstance( ).dsSettingCtrl.init_ProbeWebPath;
            try {
                string msg = String.Format( GUICtrl.getInstance( ).getResString( "InfoMsg_NetCtrl_Msg13" ), ProbeEnv.ip, ProbeEnv.port );
                if ( isShowMsg ) {
                    waitingCancel.setMsg( msg );
                }
                LookupByInstanceIDAPI api = new LookupByInstanceIDAPI( ProbeEnv.ip, ProbeEnv.port, ProbeEnv.getWebPath( ), GUICtrl.getInstance( ).dsSettingCtrl.init_DSCloudID );
                api.doPost( );
                // An empty answer is treated like a failed call by throwing into the catch below,
                // so both cases take the same fallback path.
                if ( api.ip == null || api.ip == "" ) {
                    throw new Exception( "Can not find the D-Security IP from DSCloudID by Probe Service." );
                }
                GUICtrl.getInstance( ).dsSettingCtrl.update_Info_By_ProbeInfo( api.ip, api.port, api.webRoot );
            } catch ( Exception e ) {
                Logger.getInstance( ).logException( e );
                //連線失敗, 則走靜態連線設定值,  如有設定值的話.
                if ( GUICtrl.getInstance( ).dsSettingCtrl.servers.Count == 0 ) {
                    if ( isShowMsg ) {
                        GUICtrl.getInstance( ).closeWaitingCancelForm( waitingCancel );
                    }
                    // Formats the Msg14 resource with probe ip, probe port, cloud id and product
                    // name as arguments 0 to 3.
                    string errMsg = String.Format( GUICtrl.getInstance( ).getResString( "InfoMsg_NetCtrl_Msg14" ), ProbeEnv.ip, ProbeEnv.port, GUICtrl.getInstance( ).dsSettingCtrl.init_DSCloudID, GUICtrl.getInstance( ).getProductName( ) );
                    GUICtrl.getInstance( ).dsFormLib.showExceptionMsgBox( errMsg, e );
                    return false;
                }
            }

            // A user cancel wins even after a successful lookup: the settings may already have
            // been updated, but the method still reports false.
            if ( isShowMsg && waitingCancel.isCancel ) {
                if ( isShowMsg ) {
                    GUICtrl.getInstance( ).closeWaitingCancelForm( waitingCancel );
                }
                return false;
            }
            if ( isShowMsg ) {
                GUICtrl.getInstance( ).closeWaitingCancelForm( waitingCancel );
            }

            return true;
        }
        /// <summary>
        /// 檢測連線 (升級 C# NetCtrl 為 Java 等級)
        /// checkConnectDS_New
        /// </summary>
        public bool checkConnectDS_Old( bool isShowMsg ) {
            // Locking on this serializes concurrent checks, so a second caller waits and then sees
            // State_Connected and returns at once.
            lock ( this ) {
                if ( this.connectState == State_Connected ) {
                    return true;
                }

                // Kept so that a failed check restores the earlier state, such as
                // ConnectionBroken, instead of leaving TryToConnect behind.
                int preConnState = this.connectState;

                // While probing, any code that reads connectState sees TryToConnect.
                this.connectState = State_TryToConnect;
                WaitingForm waitingFrm = null;
                // The waiting form is closed on both the success path and the failure path before
                // the method returns.
                if ( isShowMsg ) {
                    waitingFrm = GUICtrl.getInstance( ).showWaitingForm( "" );
                }
                int slaveCount = 0;
                foreach ( ServerIP ip in DSSettingCtrl.getInstance( ).servers ) {
                    String msg = String.Format( GUICtrl.getInstance( ).getResString( "InfoMsg_NetCtrl_Msg7" ), ip.ip, ip.port );
                    if ( isShowMsg ) {
                        waitingFrm.setMsg( msg );
                    }
                    if ( IsNetworkAlive( ip.ip, ip.port ) ) {
                        this.serverIP = ip.ip;
                        this.serverPort = ip.port;
                        if ( slaveCount == 0 ) {
                            this.isSlaveServer = false;
                        } else {
                            this.isSlaveServer = true;
                        }
                        if ( isShowMsg ) {
                            GUICtrl.getInstance( ).closeWaitingForm( waitingFrm );
                        }

                        // The state becomes Connected only after serverIP, serverPort and
                        // isSlaveServer are set, so a reader that sees Connected also sees the new
                        // address.
                        this.connectState = State_Connected;
                        return true;
                    }
                    slaveCount++;
                }
                if ( isShowMsg ) {
                    GUICtrl.getInstance( ).closeWaitingForm( waitingFrm );
                }

                // No server answered: the previous state comes back, and serverIP and serverPort
                // keep their old values.
                this.connectState = preConnState;
                return false;
            }
        }

        /// <summary>
        /// 檢測連線 (升級 C# NetCtrl 為 Java 等級)
        /// checkConnectDS_Old
        /// </summary>
        public bool checkConnectDS_New( bool isShowMsg ) {
            // Same walk and slave rule as checkConnectDS_Old, but each probe runs through a
            // CheckConnectThread, which receives isShowMsg and exposes isCancel and isConnect. A
            // cancel stops the walk at once, restores the earlier state and returns false, even if
            // later servers were never tried.
            lock ( this ) {
                if ( this.connectState == State_Connected ) {
                    return true;
                }
                int preConnState = this.connectState;
                this.connectState = State_TryToConnect;
                int slaveCount = 0;
                foreach ( ServerIP ip in DSSettingCtrl.getInstance( ).servers ) {
                    CheckConnectThread checkThd = new CheckConnectThread( ip.ip, ip.port, webPath, isShowMsg );
                    checkThd.startCheck( );
                    // Cancel is checked before the connect result, so a cancelled check never
                    // selects the server even if that probe reached it.
                    if ( checkThd.isCancel ) {
                        break;
                    }
                    if ( checkThd.isConnect ) {
                        this.serverIP = ip.ip;
                        this.serverPort = ip.port;
                        if ( slaveCount == 0 ) {
                            this.isSlaveServer = false;
                        } else {
                            this.isSlaveServer = true;
                        }
                        this.connectState = State_Connected;
                        return true;
                    }
                    slaveCount++;
                }

                this.connectState = preConnState;
                return false;
            }
        }
        /// <summary>
        /// 檢測連線
        /// </summary>
        public bool checkConnectDS( bool isShowMsg ) {
            // The configuration switch picks between the cancellable check and the blocking one;
            // both set the same fields on success and restore the state on failure.
            if ( ConfigListCtrl.getInstance( ).canCancelLoginNetworkCheck( ) ) {
                return checkConnectDS_New( isShowMsg );
            }
            return checkConnectDS_Old( isShowMsg );
        }
        public void setConnectDS( ) {
            // Marks the first configured server as connected without sending any request. The loop
            // returns on its first pass, so with an empty list nothing changes; isSlaveServer is
            // not updated here.
            foreach ( ServerIP ip in DSSettingCtrl.getInstance( ).servers ) {
                this.serverIP = ip.ip;
                this.serverPort = ip.port;
                this.connectState = State_Connected;
                return;
            }
        }
        /// <summary>
        /// 監督伺服器 keep alive
        /// </summary>
        public bool checkIsAlive( ) {
            // Probes only the current server; the result does not change connectState, so callers
            // must act on the returned flag.
            return IsNetworkAlive( this.serverIP, this.serverPort );
        }

        /// <summary>
        /// 如果是-1024就直接pop msg
        /// </summary>
        /// <param name="retCode"></param>
        /// <returns></returns>
        public bool isGeneralErrorCode( int retCode ) {
            // On a match this also shows the Msg10 message box. -1024 is the value several
            // wrappers in this class return on failure.
            if ( retCode == -1024 ) {
                GUICtrl.getInstance( ).showSystemMsgBox( GUICtrl.getInstance( ).getResString( "InfoMsg_NetCtrl_Msg10" ) );
                return true;
            }
            return false;
        }

        public DSEvent[] getServerEvent( ) {
            // Null means the keep-alive call failed; see IsNetworkAliveWithEvent.
            return IsNetworkAliveWithEvent( this.serverIP, this.serverPort );
        }

        /// <summary>
        /// 查詢群組列表
        /// </summary>
        public DSGroup[] listUserGroup( ) {
            try {
                // Returns null after logging when the call fails.
                return ClientStub.ListUserGroups( this.serverIP, this.serverPort, this.webPath, this.getClientInfo( ) );
            } catch ( Exception e ) {
                Logger.getInstance( ).logException( e );
                return null;
            }
        }

        /// <summary>
        /// 呼叫遠端是否啟用離線授權
        /// </summary>
        /// <returns>
        /// 傳回 true 表示可以申請離線
        /// 傳回 false 表示連線異常, 或是 server 不允許
        /// </returns>
        public bool canRequestOfflineAgent( ) {
            try {
                // A connection error returns false, the same as a server refusal, so false alone
                // does not tell the two apart.
                return ClientStub.CanRequestOfflineAgent(
                    this.serverIP,
                    this.serverPort,
                    this.webPath,
                    this.getClientInfo( )
                );
            } catch ( Exception e ) {
                Logger.getInstance( ).logException( e );
                return false;
            }
        }

        /// <summary>
        /// 呼叫遠端是否不啟用離線授權
        /// </summary>
        /// <returns>
        /// 傳回 true 表示可以不啟用離線 (由DS主動不啟用)
        /// 傳回 false 表示不行不啟用離線 (由User主動不啟用) 或是連線異常
        /// </returns>
        public bool canReturnOfflineAgentLicense( string licenseID ) {
            try {
                // The answer is read from the API object after doPost; any exception gives false.
                CanReturnOfflineAgentLicenseAPI api = new CanReturnOfflineAgentLicenseAPI(
                    this.serverIP, this.serverPort, this.webPath, this.getClientInfo( ), licenseID );
                api.doPost();
                return api.canReturnOfflineAgentLicense;
            } catch ( Exception e ) {
                Logger.getInstance( ).logException( e );
                return false;
            }
        }

        /// <summary>
        /// 取得離線的年月時間限制
        /// </summary>
        /// <returns></returns>
        public DateLmt getOfflineAgentLmt( ) {
            try {
                // Sends only host, port and webPath, with no client info.
                return ClientStub.GetOfflineAgentLmt(
                    this.serverIP,
                    this.serverPort,
                    this.webPath
                );
            } catch ( Exception e ) {
                Logger.getInstance( ).logException( e );
                return null;
            }
        }

        /// <summary>
        /// 用戶申請離線解密權 (線上)
        /// </summary>
        /// <param name="id"></param>
        /// <param name="name"></param>
        /// <param name="startTime"></param>
        /// <param name="endTime"></param>
        /// <param name="reason"></param>
        /// <returns></returns>
        public int requestOfflineAgent( string id, string name, long startTime, long endTime, string reason ) {
            // No try/catch: network or server errors propagate to the caller. The group and form
            // go to the server as their ToString output, and the server's retCode is returned as
            // is.
            OfflineAgentForm form = new OfflineAgentForm( );
            form.StartTime = startTime;
            form.EndTime = endTime;
            form.Reason = reason;
            DSGroup group = new DSGroup( );
            group.ID = id;
            group.Name = name;
            RequestOfflineAgentAPI api = new RequestOfflineAgentAPI(
                serverIP,
                serverPort,
                webPath,
                getClientInfo( ),
                group.ToString( ),
                form.ToString( )
                );
            api.doPost( );
            return api.retCode;
        }

        /// <summary>
        /// (線上) 取得離線代理日授權的實際狀態.
        /// </summary>
        public int getOfflineAgentState( ) {
            try {
                return ClientStub.GetOfflineAgentState(
                    this.serverIP,
                    this.serverPort,
                    this.webPath,
                    this.getClientInfo( )
                );
            } catch ( Exception e ) {
                Logger.getInstance( ).logException( e );
                // Returning -1024 on failure lets callers pass the result to isGeneralErrorCode.
                return -1024;
            }
        }

        /// <summary>
        /// 用戶申請離關閉離線解密權 (線上)
        /// </summary>
        /// <returns></returns>
        public int returnOfflineAgentLicense( string licenseID ) {
            try {
                ReturnOfflineAgentLicenseAPI api = new ReturnOfflineAgentLicenseAPI(
                    this.serverIP,
                    this.serverPort,
                    this.webPath,
                    this.getClientInfo( ),
                    licenseID
                    );
                api.doPost( );

                // The local license file is deleted only after the server call succeeds; if doPost
                // throws, the file stays and -1024 is returned.
                PolicyLicenseFile plf = new PolicyLicenseFile( );
                plf.deletePLF( );

                return 0;
            } catch ( Exception e ) {
                Logger.getInstance( ).logException( e );
                return -1024;
            }
        }

        /// <summary>
        /// 線上用戶產申請離線解密權檔
        /// </summary>
        /// <param name="id"></param>
        /// <param name="name"></param>
        /// <param name="startTime"></param>
        /// <param name="endTime"></param>
        /// <param name="reason"></param>
        /// <param name="mac"></param>
        /// <returns></returns>
        public int requestOfflineAgentLicFile( string id, string name, long startTime, long endTime, string reason, string loginName, string hostName, string mac ) {
            // Like requestOfflineAgent, but it also sends the Windows login name, host name and
            // MAC address as an OfflineUserInfo string; exceptions propagate.
            OfflineAgentForm form = new OfflineAgentForm( );
            form.StartTime = startTime;
            form.EndTime = endTime;
            form.Reason = reason;
            DSGroup group = new DSGroup( );
            group.ID = id;
            group.Name = name;
            OfflineUserInfo offlineUser = new OfflineUserInfo( );
            offlineUser.WindowLoginName = loginName;
            offlineUser.WindowHostName = hostName;
            offlineUser.ClientMac = mac;
            RequestOfflineAgentLicFileAPI api = new RequestOfflineAgentLicFileAPI(
                serverIP,
                serverPort,
                webPath,
                getClientInfo( ),
                group.ToString( ),
                form.ToString( ),
                offlineUser.ToString( )
                );
            api.doPost( );
            return api.retCode;
        }

        /// <summary>
        /// 線上用戶下載申請的離線檔
        /// </summary>
        public int downloadOfflineAgentLicFile( string hostID, string destPath, string filename ) {
            // The API object is created outside the try, so its downloadStateCode can still be
            // returned after a failure. The caller gets whatever state the download reached rather
            // than a fixed error code, while an exception from the constructor itself propagates.
            DownloadOfflineAgentLicFileAPI api = new DownloadOfflineAgentLicFileAPI(
                serverIP,
                serverPort,
                webPath,
                getClientInfo( ),
                hostID ,
                destPath,
                filename
            );
            try {
                api.doPost( );
                return api.downloadStateCode;
            } catch ( Exception e ) {
                Logger.getInstance( ).logException( e );
                return api.downloadStateCode;
            }
        }

        /// <summary>
        /// 線上用戶下通知主機已下載
        /// </summary>
        public int fireOfflineAgentAck( string hostID ) {
            try {
                ClientStub.FireOfflineAgentAck(
                    this.serverIP,
                    this.serverPort,
                    this.webPath,
                    this.getClientInfo( ),
                    hostID
                );

                // 0 when the call completes, -1024 on any exception.
                return 0;
            } catch ( Exception e ) {
                Logger.getInstance( ).logException( e );
                return -1024;
            }
        }

        /// <summary>
        /// 用戶查雖申請離線解密權檔, 用來產生離線檔
        /// </summary>
        /// <returns></returns>
        public OfflineAgentLicFileInfo[] listReqOfflineAgentLicFiles( ) {
            try {
                // Null means the request failed; unlike listReqDecryptFiles, a null fileItems from
                // a successful call is returned unchanged.
                ListReqOfflineAgentLicFiles2API api = new ListReqOfflineAgentLicFiles2API(
                    serverIP,
                    serverPort,
                    webPath,
                    getClientInfo( )
                );
                api.doPost( );
                return api.fileItems;
            } catch ( Exception e ) {
                Logger.getInstance( ).logException( e );
                return null;
            }
        }

        /// <summary>
        /// 與Server連線同步後，回報server 拿到的agent 資訊
        /// </summary>
        public void ackClientAgentInfo( int type, string ver ) {
            // The host id comes from sessionData, so after isThinClientHost_HostID_Check resets
            // the GUID this reports the new one. No client info is sent and exceptions are not
            // caught.
            CClientAgentInfo curAgentInfo = new CClientAgentInfo( );
            curAgentInfo.HostID = this.sessionData.hostID;
            curAgentInfo.Type = type;
            curAgentInfo.Version = ver;
            ClientStub.AckClientAgentInfo( this.serverIP, this.serverPort, this.webPath, curAgentInfo );
        }

        public int getUIMode( ) {
            try {
                // -1 marks a failed call.
                return ClientStub.GetUIMode( this.serverIP, this.serverPort, this.webPath, this.getClientInfo( ) );
            } catch ( Exception e ) {
                Logger.getInstance( ).logException( e );
                return -1;
            }
        }

        /// <summary>
        /// 判斷 Server 是否為雲端管理員
        /// 1016 修正不使用 CLientStub.IsThinClientHost 判斷.
        /// </summary>
        /// <param name="agentInfo">主機代理資訊</param>
        /// <returns></returns>
        protected bool isThinClientHost_HostID_Check( CClientAgentInfo agentInfo ) {
            // When the WMI UUID setting is on, the duplicate-GUID handling is skipped and the
            // older ClientStub.IsThinClientHost call answers directly, outside any try.
            if ( ConfigListCtrl.getInstance( ).isUseWMIUUID( ) ) {
                DSDebug.getInstance( ).logDebug( "NetCtrl.isThinClientHost_HostID_Check", "IsUseWMIUUID=1, 所以不啟用檢查 ClientID 重複機制. (Don't call IsThinClientHostAPI_1016)" );
                //使用 WMIUUID, 則不主動檢查 HostID.
                return ClientStub.IsThinClientHost(
                    this.serverIP,
                    this.serverPort,
                    this.webPath,
                    this.getClientInfo( ),
                    agentInfo
                    );
            }
            bool retVal = false;
            try {
                IsThinClientHostAPI_1016 api = new IsThinClientHostAPI_1016(
                    this.serverIP,
                    this.serverPort,
                    this.webPath,
                    this.getClientInfo( ),
                    agentInfo
                );
                api.doPost( );
                // retType 2 means the server reported the host GUID as a duplicate. Each such
                // answer resets the GUID in sessionData, copies it into agentInfo (so the caller's
                // object changes too) and asks again with a new API object. The loop ends when the
                // server returns anything other than 2.
                while ( api.retType == 2 ) {
                    //若是敬告 Host-GUID Duplicate._
                    Logger.getInstance( ).logMsg( "[警告] (IsThinClientHostAPI_1016) DLP Server 回傳 Host-GUID Duplicate. (" + sessionData.hostID + ")" );
                    sessionData.resetHostGUID( );
                    Logger.getInstance( ).logMsg( "[警告] Host-GUID 更新為 (" + sessionData.hostID + ")" );
                    agentInfo.HostID = this.sessionData.hostID;
                    api = new IsThinClientHostAPI_1016(
                        this.serverIP,
                        this.serverPort,
                        this.webPath,
                        this.getClientInfo( ),
                        agentInfo
                    );
                    api.doPost( );
                }
                // Only retType 1 counts as a thin-client host; any other final value gives false.
                retVal = ( api.retType == 1 );
            } catch ( Exception e ) {
                // Any failure, including one during a retry, falls back to the older call with
                // agentInfo as it stands, so a GUID reset made before the failure is kept.
                Logger.getInstance( ).logException( e );
                Logger.getInstance( ).logMsg( "[警告] IsThinClientHostAPI_1016 呼叫失敗, 改呼叫舊的 IsThinClientHostAPI." );
                retVal = ClientStub.IsThinClientHost(
                    this.serverIP,
                    this.serverPort,
                    this.webPath,
                    this.getClientInfo( ),
                    agentInfo
                );
            }
            return retVal;
        }
            /// <summary>
        /// 判斷 Server 是否為 Probe slave's server (1009 之前判斷方式):
        /// - Java 方面, 到 Slave server 做為 DSD 服務節點, 實際收到 DataStat...做為
        ///   離線時間補差異用...   
        /// </summary>
        /// <returns></returns>
        public int getSessionType( int type, String ver ) {
            // Builds the agent info from the session's host id plus the given type and version. A
            // slave server is asked through IsThinClientHostSlave and the master through
            // isThinClientHost_HostID_Check; the boolean answer becomes 1 or 0.
            CClientAgentInfo curAgentInfo = new CClientAgentInfo( );
            curAgentInfo.HostID = this.sessionData.hostID;
            curAgentInfo.Type = type;
            curAgentInfo.Version = ver;
            bool retVal = false;
            if ( this.isSlaveServer ) {
                retVal = ClientStub.IsThinClientHostSlave(
                    this.serverIP,
                    this.serverPort,
                    this.webPath,
                    this.getClientInfo( ),
                    curAgentInfo
                );
                DSDebug.getInstance( ).logDebug( "NetCtrl.getSessionType", "ClientStub.IsThinClientHostSlave(hostID:" + curAgentInfo.HostID + ")(type:" + type + ")(ver:" + ver + ")-ret:" + retVal );
            } else {
                retVal = isThinClientHost_HostID_Check( curAgentInfo );
                DSDebug.getInstance( ).logDebug( "NetCtrl.getSessionType", "ClientStub.IsThinClientHost(hostID:" + curAgentInfo.HostID + ")(type:" + type + ")(ver:" + ver + ")-ret:" + retVal );
            }

            if ( retVal ) {
                return 1;
            }
            return 0;
        }

        /// <summary>
        /// 上傳待申請解密檔檔案到 Server端, 暫留在 Server 端.
        /// </summary>
        /// <returns>參考ClientStub.StateCode, 如：ClientStub.StateCode_Success</returns>
        public int requestDecryptFiles( List<IData> requestList, String id, String name,
            long demandDate, String reason, String uploadId ) {
            // The group and form are sent as ToString output together with uploadId; exceptions
            // from doPost propagate and retCode is returned as is.
            DSGroup group = new DSGroup( );
            group.ID = id;
            group.Name = name;
            DecryptFilesForm form = new DecryptFilesForm( );
            form.DemandDate = demandDate;
            form.Reason = reason;
            RequestDecryptionAPI api = new RequestDecryptionAPI(
                serverIP,
                serverPort,
                webPath,
                getClientInfo( ),
                uploadId,
                group.ToString( ),
                form.ToString( )
                );
            api.doPost( );
            return api.retCode;
        }

        /// <summary>
        /// 進行解密檔 Server (V1016 開始使用)
        /// </summary>
        /// <param name="requestList"></param>
        /// <param name="id"></param>
        /// <param name="name"></param>
        /// <param name="demandDate"></param>
        /// <param name="reason"></param>
        /// <param name="uploadId"></param>
        /// <returns></returns>
        public int requestDecryptFiles_1016( List<IData> requestList, String id, String name,
            long demandDate, String reason, String uploadId ) {
            // Builds one JSON form instead of separate strings: group, reason, demand date and one
            // CS_RequestFileInfo per item with its full path, MD5, length and upload state.
            CS_DecryptionForm decryptionForm = new CS_DecryptionForm();
            decryptionForm.mDemandDate = demandDate;
            decryptionForm.mReason = reason;
            decryptionForm.mStartGroup = new CS_DSGroup();
            decryptionForm.mStartGroup.mGroupID = id;
            decryptionForm.mStartGroup.mGroupName = name;
            decryptionForm.mRequestFileInfos = new List<CS_RequestFileInfo>();
            foreach ( IData req in requestList ) {
                CS_RequestFileInfo file = new CS_RequestFileInfo();
                file.mFilename = req.fileInfo.FullName;
                file.mFileMD5 = req.fileMD5;
                file.mLength = req.fileInfo.Length;
                // Every item must be a RequestDecryptFile; for any other IData the as-cast gives
                // null and reading state throws.
                file.mUploadState = ( req as RequestDecryptFile ).state;
                decryptionForm.mRequestFileInfos.Add( file );
            }

            // The converter shapes only DateTime values (date, time to milliseconds and UTC
            // offset); the demand date is a long and is written as a plain number.
            var isoDateTimeConverter = new IsoDateTimeConverter();
            isoDateTimeConverter.DateTimeFormat = "yyyy-MM-dd HH:mm:ss.fffzzz";
            string json = JsonConvert.SerializeObject(decryptionForm, Formatting.None, new JsonConverter[] { isoDateTimeConverter });
            RequestDecryptionAPI_1016 api = new RequestDecryptionAPI_1016(
                serverIP,
                serverPort,
                webPath,
                getClientInfo( ),
                uploadId,
                json
                );
            api.doPost( );
            return api.retCode;
        }

        /// <summary>
        /// 上傳檔案到 Server
        /// </summary>
        /// <param name="data"></param>
        /// <returns>回傳 uploadId</returns>
        public string uploadFiles( IData data, String filename, UploadProgressChangedEventHandler progressHandler = null, UploadFileCompletedEventHandler completedHandler = null ) {
            // Wraps the single file name in an array for ClientStub.UploadFiles and sends it to
            // uploadWebPath. On failure the item's own exceptionHandler runs before logging, and
            // null is returned instead of an upload id.
            try {
                string[] filenames = {
                                         filename
                                     };
                return ClientStub.UploadFiles(
                    this.serverIP,
                    this.serverPort,
                   this.uploadWebPath,
                    filenames,
                    progressHandler,
                    completedHandler
                    );
            } catch ( Exception e ) {
                data.exceptionHandler( e );
                Logger.getInstance( ).logException( e );
                return null;
            }
        }

        /// <summary>
        /// 上傳檔案到 Server
        /// </summary>
        /// <param name="data"></param>
        /// <returns>參考ClientStub.StateCode, 如：ClientStub.StateCode_Success</returns>
        public int uploadFilesByUploadID( IData data, String filename, String uploadId, UploadProgressChangedEventHandler progressHandler = null, UploadFileCompletedEventHandler completedHandler = null ) {
            try {
                string[] filenames = {
                                         filename
                                     };
                // Adds the file to an existing upload id. A null id back from ClientStub counts as
                // failure (-1024), and any other id as success (0).
                string _uploadId = ClientStub.UploadFilesByUploadID(
                    this.serverIP,
                    this.serverPort,
                    this.uploadWebPath,
                    filenames,
                    uploadId,
                    progressHandler,
                    completedHandler
                );
                if ( _uploadId == null ) {
                    return -1024;
                }
                return 0;
            } catch ( Exception e ) {
                // The handler on data runs first so the item can record the error; the result is
                // -1024 either way.
                data.exceptionHandler( e );
                Logger.getInstance( ).logException( e );
                return -1024;
            }
        }

        /// <summary>
        /// 通知 Server 端任何解密結果
        /// </summary>
        /// <param name="fileItemId"></param>
        /// <returns>參考ClientStub.StateCode, 如：ClientStub.StateCode_Success</returns>
        public int fireDecryptFileAck( String fileItemId, int ackType ) {
            try {
                ClientStub.FireDecryptFileAck(
                    this.serverIP,
                    this.serverPort,
                    this.webPath,
                    this.getClientInfo( ),
                    fileItemId,
                    ackType
                );
                // 0 when the call completes, -1024 on any exception.
                return 0;
            } catch ( Exception e ) {
                Logger.getInstance( ).logException( e );
                return -1024;
            }
        }

        /// <summary>
        /// 接收所有解密檔項目.
        /// </summary>
        /// <returns>回傳所有的解密項目, 回傳個數0~n, (Null if Exception Occur)</returns>
        public DecryptFileItemInfo[] listReqDecryptFiles( ) {
            try {
                ListReqDecryptFiles2API api = new ListReqDecryptFiles2API(
                    this.serverIP,
                    this.serverPort,
                    this.webPath,
                    this.getClientInfo( )
                );
                api.doPost( );
                DecryptFileItemInfo[] retFile = api.fileItems;
                //請求成功, 但沒有任何檔案需等待解密

                if ( retFile == null ) {
                    return new DecryptFileItemInfo[0];
                }

                return retFile;
            } catch ( Exception e ) {
                Logger.getInstance( ).logException( e );
                return null;
            }
        }

        /// <summary>
        /// 取得本機 ReadOnly Viewer 月日限制
        /// </summary>
        /// <returns></returns>
        public DateLmt getReadOnlyFileLmt( ) {
            try {
                // Like getOfflineAgentLmt, this sends no client info; null on failure.
                return ClientStub.GetReadOnlyFileLmt(
                    this.serverIP,
                    this.serverPort,
                    this.webPath
                );
            } catch ( Exception e ) {
                Logger.getInstance( ).logException( e );
                return null;
            }
        }

        /// <summary>
        /// 11.1.1 Server提供Android 平板 Viewer下載
        /// </summary>
        /// <returns></returns>
        public string getDownloadViewerUrl( ) {
            // The viewer URL getters below differ only in the ClientStub call. Each sends host,
            // port and webPath and returns null after logging a failure.
            try {
                return ClientStub.GetDownloadViewerUrl(
                    this.serverIP,
                    this.serverPort,
                    this.webPath
                );
            } catch ( Exception e ) {
                Logger.getInstance( ).logException( e );
                return null;
            }
        }

        public string getDownloadViewer5Url( ) {
            try {
                return ClientStub.GetDownloadViewer5Url(
                    this.serverIP,
                    this.serverPort,
                    this.webPath
                );
            } catch ( Exception e ) {
                Logger.getInstance( ).logException( e );
                return null;
            }
        }

        public string getDownloadViewerUrlX64( ) {
            try {
                return ClientStub.GetDownloadViewerUrlX64(
                    this.serverIP,
                    this.serverPort,
                    this.webPath
                );
            } catch ( Exception e ) {
                Logger.getInstance( ).logException( e );
                return null;
            }
        }

        /// <summary>
        /// 通知 Server 端任何分發結果
        /// </summary>
        /// <param name="fileItemId"></param>
        /// <returns>參考ClientStub.StateCode, 如：ClientStub.StateCode_Success</returns>
        public int fireDistributeFileAck( String fileItemId, int ackType ) {
            // The acknowledgement goes through FireFreeViewerFileAck; 0 on success, -1024 on
            // failure.
            try {
                ClientStub.FireFreeViewerFileAck(
                    this.serverIP,
                    this.serverPort,
                    this.webPath,
                    this.getClientInfo( ),
                    fileItemId,
                    ackType
                );
                return 0;
            } catch ( Exception e ) {
                Logger.getInstance( ).logException( e );
                return -1024;
            }
        }

        /// <summary>
        /// Builds the older request: group and FreeViewerForm go as strings, while acl, template
        /// name and watermark info are separate arguments. The filenames array is stored as
        /// HostIDsLmt, and exceptions propagate.
        /// </summary>
        public int requestDistributeFiles( List<IData> requestList, String groupID, String groupName,
            String reason, long startTime, long endTime, int openTimes, String password, String macAddress,
            int acl, String wmTemplate, String[] filenames, String uploadId ) {
            DSGroup group = new DSGroup( );
            group.ID = groupID;
            group.Name = groupName;
            FreeViewerForm form = new FreeViewerForm( );
            form.Reason = reason;
            form.StartTime = startTime;
            form.EndTime = endTime;
            form.OpenTimesLmt = openTimes;
            form.HostIDsLmt = filenames;
            form.password = password;
            form.macAddress = macAddress;

            WatermarkInfo wmInfo = null;
            // A watermark is built only for a non-empty template name; a null or empty name sends
            // wmInfo as null. A template that cannot be read aborts the request with an exception
            // before anything is sent.
            if ( wmTemplate != null && wmTemplate.Length != 0 ) {
                WatermarkTemplateIni ini = WMTemplateCtrl.getInstance( ).getWMTemplate( wmTemplate );
                if ( ini == null ) {
                    throw new Exception( "Can not read WMTemplate. (" + wmTemplate + ")" );
                }
                wmInfo = new WatermarkInfo(
                   "新細明體", 42, 128, 128, 128, 0, 0, 0, 128, ""//这是DLP5.x以前版本的写法，和后面constructor匹配，后面几个参数并无用处，只是为了构造函数参数对其而已
                );
                // The template writes its settings into the new WatermarkInfo, which then goes out
                // with the request.
                ini.setWMInfo( wmInfo );
            }
            RequestFreeViewerFilesAPI api = new RequestFreeViewerFilesAPI(
                serverIP,
                serverPort,
                webPath,
                getClientInfo( ),
                uploadId,
                group.ToString( ),
                form.ToString( ),
                acl,
                wmTemplate,
                wmInfo
                );
            // The server's retCode is returned unchanged.
            api.doPost( );
            return api.retCode;
        }

        public int requestDistributeFiles_1016( List<IData> requestList, String groupID, String groupName,
            String reason, long startTime, long endTime, int openTimes, String password, String macAddress,
            int acl, String wmTemplate, String[] filenames, String uploadId ) {
            // Takes the same inputs as requestDistributeFiles, but acl and template name go inside
            // one JSON form with the file list, and only wmInfo is sent beside it.
            CS_FreeViewerForm freeViewerForm = new CS_FreeViewerForm();
            freeViewerForm.mStartGroup = new CS_DSGroup();
            freeViewerForm.mStartGroup.mGroupID = groupID;
            freeViewerForm.mStartGroup.mGroupName = groupName;
            freeViewerForm.mReason = reason;
            freeViewerForm.mStartTime = startTime;
            freeViewerForm.mEndTime = endTime;
            freeViewerForm.mOpenTimesLmt = openTimes;
            freeViewerForm.mHostIdsLmt = filenames;
            freeViewerForm.mPassword = password;
            freeViewerForm.mLockedMacAddress = macAddress;
            freeViewerForm.mAcl = acl;
            freeViewerForm.mWmTemplate = wmTemplate;

            WatermarkInfo wmInfo = null;
            // Same watermark rule as requestDistributeFiles: built only for a non-empty template
            // name, and an exception if the template cannot be read.
            if ( wmTemplate != null && wmTemplate.Length != 0 ) {
                WatermarkTemplateIni ini = WMTemplateCtrl.getInstance( ).getWMTemplate( wmTemplate );
                if ( ini == null ) {
                    throw new Exception( "Can not read WMTemplate. (" + wmTemplate + ")" );
                }
                wmInfo = new WatermarkInfo(
                   "新細明體", 42, 128, 128, 128, 0, 0, 0, 128, ""//这是DLP5.x以前版本的写法，和后面constructor匹配，后面几个参数并无用处，只是为了构造函数参数对其而已
                );
                ini.setWMInfo( wmInfo );
            }

            freeViewerForm.mRequestFileInfos = new List<CS_RequestFileInfo>();
            foreach ( IData req in requestList ) {
                CS_RequestFileInfo file = new CS_RequestFileInfo();
                file.mFilename = req.fileInfo.FullName;
                file.mFileMD5 = req.fileMD5;
                file.mLength = req.fileInfo.Length;
                // Here every item must be a RequestExchangeFile; any other IData type makes the
                // as-cast null, and reading state throws.
                file.mUploadState = ( req as RequestExchangeFile ).state;
                freeViewerForm.mRequestFileInfos.Add( file );
            }

            // Same DateTime format as requestDecryptFiles_1016, so both JSON forms write dates
            // alike.
            var isoDateTimeConverter = new IsoDateTimeConverter();
            isoDateTimeConverter.DateTimeFormat = "yyyy-MM-dd HH:mm:ss.fffzzz";
            string json = JsonConvert.SerializeObject( freeViewerForm, Formatting.None, new JsonConverter[] { isoDateTimeConverter } );
            RequestFreeViewerFilesAPI_1016 api = new RequestFreeViewerFilesAPI_1016(
                serverIP,
                serverPort,
                webPath,
                getClientInfo( ),
                uploadId,
                json,
                wmInfo
                );
            api.doPost( );
            return api.retCode;
        }

        /// <summary>
        /// 接收分發檔項目.
        /// </summary>
        /// <returns>回傳所有的分發項目, 回傳個數0~n</returns>
        public FreeViewerFileItemInfo[] listReqDistributeFiles( ) {
            // No try/catch: request errors propagate, while a null fileItems from a successful
            // call becomes an empty array.
            ListReqFreeViewerFiles2API api = new ListReqFreeViewerFiles2API(
                this.serverIP,
                this.serverPort,
                this.webPath,
                this.getClientInfo( )
            );
            api.doPost( );
            FreeViewerFileItemInfo[] retFile = api.fileItems;
            //請求成功, 但沒有任何分發檔
            if ( retFile == null ) {
                return new FreeViewerFileItemInfo[0];
            }

            return retFile;
        }

        /// <summary>
        /// The signature getters and config URL-path getters send host, port and webPath (plus the
        /// file name for signatures). Each logs and returns null on failure.
        /// </summary>
        public string getClientConfigFileSignature( String filename ) {
            try {
                return ClientStub.GetClientConfigFileSignature(
                    this.serverIP,
                    this.serverPort,
                    this.webPath,
                    filename
                );
            } catch ( Exception e ) {
                Logger.getInstance( ).logException( e );
                return null;
            }
        }

        public string getClientConfig5FileSignature( String filename ) {
            try {
                return ClientStub.GetClientConfig5FileSignature(
                    this.serverIP,
                    this.serverPort,
                    this.webPath,
                    filename
                );
            } catch ( Exception e ) {
                Logger.getInstance( ).logException( e );
                return null;
            }
        }

        public string getDownloadConfigUrlPath( ) {
            try {
                return ClientStub.GetDownloadConfigUrlPath(
                    this.serverIP,
                    this.serverPort,
                    this.webPath
                );
            } catch ( Exception e ) {
                Logger.getInstance( ).logException( e );
                return null;
            }
        }

        public string getDownloadConfig5UrlPath( ) {
            try {
                return ClientStub.GetDownloadConfig5UrlPath(
                    this.serverIP,
                    this.serverPort,
                    this.webPath
                );
            } catch ( Exception e ) {
                Logger.getInstance( ).logException( e );
                return null;
            }
        }

        /// <summary>
        /// Each version getter asks the server for the version string of one client build and
        /// returns null on failure.
        /// </summary>
        public string getClientVersion( ) {
            try {
                return ClientStub.GetClientVersion(
                    this.serverIP,
                    this.serverPort,
                    this.webPath
                );
            } catch ( Exception e ) {
                Logger.getInstance( ).logException( e );
                return null;
            }
        }

        public string getAdvanceClient5Version( ) {
            try {
                return ClientStub.GetAdvanceClient5Version(
                    this.serverIP,
                    this.serverPort,
                    this.webPath
                );
            } catch ( Exception e ) {
                Logger.getInstance( ).logException( e );
                return null;
            }
        }
        public string getFullClient5Version( ) {
            try {
                return ClientStub.GetFullClient5Version(
                    this.serverIP,
                    this.serverPort,
                    this.webPath
                );
            } catch ( Exception e ) {
                Logger.getInstance( ).logException( e );
                return null;
            }
        }
        public string getReadOnlyClient5Version( ) {
            try {
                return ClientStub.GetReadOnlyClient5Version(
                    this.serverIP,
                    this.serverPort,
                    this.webPath
                );
            } catch ( Exception e ) {
                Logger.getInstance( ).logException( e );
                return null;
            }
        }

        public string getClientVersionX64( ) {
            try {
                return ClientStub.GetClientVersionX64(
                    this.serverIP,
                    this.serverPort,
                    this.webPath
                );
            } catch ( Exception e ) {
                Logger.getInstance( ).logException( e );
                return null;
            }
        }

        /// <summary>
        /// The download wrappers pass destPath through and return ClientStub's result string, or
        /// null after logging a failure.
        /// </summary>
        public string downloadDSFile( string destPath ) {
            try {
                return ClientStub.DownloadDSFile(
                    this.serverIP,
                    this.serverPort,
                    this.webPath,
                    destPath
                );
            } catch ( Exception e ) {
                Logger.getInstance( ).logException( e );
                return null;
            }
        }
        public string downloadAdvanceDS5File( string destPath ) {
            try {
                return ClientStub.DownloadAdvanceDS5File(
                    this.serverIP,
                    this.serverPort,
                    this.webPath,
                    destPath
                );
            } catch ( Exception e ) {
                Logger.getInstance( ).logException( e );
                return null;
            }
        }
        public string downloadFullDS5File( string destPath ) {
            try {
                return ClientStub.DownloadFullDS5File(
                    this.serverIP,
                    this.serverPort,
                    this.webPath,
                    destPath
                );
            } catch ( Exception e ) {
                Logger.getInstance( ).logException( e );
                return null;
            }
        }
        public string downloadReadOnlyDS5File( string destPath ) {
            try {
                return ClientStub.DownloadReadOnlyDS5File(
                    this.serverIP,
                    this.serverPort,
                    this.webPath,
                    destPath
                );
            } catch ( Exception e ) {
                Logger.getInstance( ).logException( e );
                return null;
            }
        }

        public string downloadDSFileX64( string destPath ) {
            try {
                return ClientStub.DownloadDSFileX64(
                    this.serverIP,
                    this.serverPort,
                    this.webPath,
                    destPath
                );
            } catch ( Exception e ) {
                Logger.getInstance( ).logException( e );
                return null;
            }
        }

        /// <summary>
        /// The download URL getters follow the same pattern and return null on failure.
        /// </summary>
        public string getDownloadClientURL( ) {
            try {
                return ClientStub.GetDownloadClientUrl(
                    this.serverIP,
                    this.serverPort,
                    this.webPath
                );
            } catch ( Exception e ) {
                Logger.getInstance( ).logException( e );
                return null;
            }
        }
        public string getDownloadAdvanceClient5Url( ) {
            try {
                return ClientStub.GetDownloadAdvanceClient5Url(
                    this.serverIP,
                    this.serverPort,
                    this.webPath
                );
            } catch ( Exception e ) {
                Logger.getInstance( ).logException( e );
                return null;
            }
        }
        public string getDownloadFullClient5Url( ) {
            try {
                return ClientStub.GetDownloadFullClient5Url(
                    this.serverIP,
                    this.serverPort,
                    this.webPath
                );
            } catch ( Exception e ) {
                Logger.getInstance( ).logException( e );
                return null;
            }
        }
        public string getDownloadReadOnlyClient5Url( ) {
            try {
                return ClientStub.GetDownloadReadOnlyClient5Url(
                    this.serverIP,
                    this.serverPort,
                    this.webPath
                );
            } catch ( Exception e ) {
                Logger.getInstance( ).logException( e );
                return null;
            }
        }
        public string getDownloadClientURLX64( ) {
            try {
                return ClientStub.GetDownloadClientUrlX64(
                    this.serverIP,
                    this.serverPort,
                    this.webPath
                );
            } catch ( Exception e ) {
                Logger.getInstance( ).logException( e );
                return null;
            }
        }

        /// <summary>
        /// Sends the ui mode with the client info and returns the server's update version, or null
        /// on failure.
        /// </summary>
        public string getUpdateVersion( int uiMode ) {
            try {
                GetUpdateVersionAPI api = new GetUpdateVersionAPI(
                    this.serverIP,
                    this.serverPort,
                    this.webPath,
                    this.getClientInfo( ),
                    uiMode
                );
                api.doPost( );
                return api.updateVersion;
            } catch ( Exception e ) {
                Logger.getInstance( ).logException( e );
                return null;
            }
        }
        /// <summary>
        /// -1 marks failure here, as in getUIMode.
        /// </summary>
        public int getUpdateMode( int uiMode ) {
            try {
                GetUpdateModeAPI api = new GetUpdateModeAPI(
                    this.serverIP,
                    this.serverPort,
                    this.webPath,
                    this.getClientInfo( ),
                    uiMode
                );
                api.doPost( );
                return api.updateMode;
            } catch ( Exception e ) {
                Logger.getInstance( ).logException( e );
                return -1;
            }
        }

        /// <summary>
        /// Uses the API's download call rather than doPost and returns its download_filename;
        /// exceptions are not caught.
        /// </summary>
        public string downloadUpdateClient( int uiMode, String output_dir ) {
            BaseDownloadFileAPI api = new DownloadUpdateClientAPI(
                this.serverIP,
                this.serverPort,
                this.webPath,
                this.getClientInfo( ),
                uiMode,
                output_dir
            );
            api.download( );
            return api.download_filename;
        }

        /// <summary>
        /// Returns the update client URL for the given ui mode, or null after logging a failure.
        /// </summary>
        public string getUpdateClientURL( int uiMode ) {
            try {
                GetUpdateClientURLAPI api = new GetUpdateClientURLAPI(
                    this.serverIP,
                    this.serverPort,
                    this.webPath,
                    this.getClientInfo( ),
                    uiMode
                );
                api.doPost( );
                return api.updateClientURL;
            } catch ( Exception e ) {
                Logger.getInstance( ).logException( e );
                return null;
            }
        }
    }
}
