namespace DSAgent.com.lanmeno.dsclient.agent.i18n {
    /// <summary>
    ///   ローカライズされた文字列などを検索するための、厳密に型指定されたリソース クラスです。
    /// </summary>
    // このクラスは StronglyTypedResourceBuilder というクラスが ResGen
    // または Visual Studio のようなツールを使用して自動生成されました。
    // メンバーを追加または削除するには、.ResX ファイルを編集して、/str オプションと共に
    // ResGen を実行し直すか、または VS プロジェクトをビルドし直します。
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Agent_Lang {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Agent_Lang() {
        }
        
        /// <summary>
        ///   このクラスで使用されているキャッシュされた ResourceManager インスタンスを返します。
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("DSAgent.com.lanmeno.dsclient.agent.i18n.Agent_Lang", typeof(Agent_Lang).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   厳密に型指定されたこのリソース クラスを使用して、すべての検索リソースに対
        ///   して、現在のスレッドの CurrentUICulture プロパティをオーバーライドします。
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static string Agent_DenyAltPrintScreen {
            get {
                return ResourceManager.GetString("Agent_DenyAltPrintScreen", resourceCulture);
            }
        }
        
        internal static string Agent_DenyPrintScreen {
            get {
                return ResourceManager.GetString("Agent_DenyPrintScreen", resourceCulture);
            }
        }
        
        internal static string Agent_Sys_Title {
            get {
                return ResourceManager.GetString("Agent_Sys_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ログイン中のユーザがいません に類似したローカル化された文字列を検索します。
        /// </summary>
        internal static string BrokenLoginForm_Msg1 {
            get {
                return ResourceManager.GetString("BrokenLoginForm_Msg1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ログイン操作を行ってくだい に類似したローカル化された文字列を検索します。
        /// </summary>
        internal static string BrokenLoginForm_Msg2 {
            get {
                return ResourceManager.GetString("BrokenLoginForm_Msg2", resourceCulture);
            }
        }
        
        internal static string BrokenLoginForm_Msg3 {
            get {
                return ResourceManager.GetString("BrokenLoginForm_Msg3", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Unable to restore the connection!
        ///You must log in again. に類似したローカル化された文字列を検索します。
        /// </summary>
        internal static string BrokenLoginForm_Msg4 {
            get {
                return ResourceManager.GetString("BrokenLoginForm_Msg4", resourceCulture);
            }
        }
        
        /// <summary>
        ///   操作中のファイルがあるため現在ポリシーはロックされています に類似したローカル化された文字列を検索します。
        /// </summary>
        internal static string GetProcessPolicyCommand2_Msg1 {
            get {
                return ResourceManager.GetString("GetProcessPolicyCommand2_Msg1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ポリシーがロックされていた時間は{0}でした に類似したローカル化された文字列を検索します。
        /// </summary>
        internal static string GetProcessPolicyCommand2_Msg2 {
            get {
                return ResourceManager.GetString("GetProcessPolicyCommand2_Msg2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   IdleUnlock Config is Wrong. に類似したローカル化された文字列を検索します。
        /// </summary>
        internal static string InfoMsg_IdleCheckCtrl_Msg1 {
            get {
                return ResourceManager.GetString("InfoMsg_IdleCheckCtrl_Msg1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Failed to Add Mouse Hook!! に類似したローカル化された文字列を検索します。
        /// </summary>
        internal static string InfoMsg_IdleCheckCtrl_Msg2 {
            get {
                return ResourceManager.GetString("InfoMsg_IdleCheckCtrl_Msg2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Faile to Add Key Hook!!! に類似したローカル化された文字列を検索します。
        /// </summary>
        internal static string InfoMsg_IdleCheckCtrl_Msg3 {
            get {
                return ResourceManager.GetString("InfoMsg_IdleCheckCtrl_Msg3", resourceCulture);
            }
        }
        
        internal static string InfoMsg_IdleCheckCtrl_Msg4 {
            get {
                return ResourceManager.GetString("InfoMsg_IdleCheckCtrl_Msg4", resourceCulture);
            }
        }
        
        /// <summary>
        ///   オフラインへの切り替えには端末情報の送信が必要です に類似したローカル化された文字列を検索します。
        /// </summary>
        internal static string InfoMsg_OfflineMC_Msg12 {
            get {
                return ResourceManager.GetString("InfoMsg_OfflineMC_Msg12", resourceCulture);
            }
        }
        
        /// <summary>
        ///   KeyInfoService For LocalMgr is Null!! に類似したローカル化された文字列を検索します。
        /// </summary>
        internal static string InfoMsg_OfflineMC_Msg13 {
            get {
                return ResourceManager.GetString("InfoMsg_OfflineMC_Msg13", resourceCulture);
            }
        }
        
        /// <summary>
        ///   オフライン utlimit={0} id={1} mk = {2} に類似したローカル化された文字列を検索します。
        /// </summary>
        internal static string InfoMsg_OfflineMC_Msg14 {
            get {
                return ResourceManager.GetString("InfoMsg_OfflineMC_Msg14", resourceCulture);
            }
        }
        
        /// <summary>
        ///   有効期限超過のためオンライン再接続を行います に類似したローカル化された文字列を検索します。
        /// </summary>
        internal static string InfoMsg_OfflineMC_Msg15 {
            get {
                return ResourceManager.GetString("InfoMsg_OfflineMC_Msg15", resourceCulture);
            }
        }
        
        /// <summary>
        ///   mc not update in offline. に類似したローカル化された文字列を検索します。
        /// </summary>
        internal static string InfoMsg_OnlineThread_Msg3 {
            get {
                return ResourceManager.GetString("InfoMsg_OnlineThread_Msg3", resourceCulture);
            }
        }
        
        /// <summary>
        ///   there is a forbidden process! kill process = {0} に類似したローカル化された文字列を検索します。
        /// </summary>
        internal static string InfoMsg_OnlineThread_Msg4 {
            get {
                return ResourceManager.GetString("InfoMsg_OnlineThread_Msg4", resourceCulture);
            }
        }
        
        /// <summary>
        ///   [クライアントからログオフを迫る場合情報]KillProcess! kill Process={0} に類似したローカル化された文字列を検索します。
        /// </summary>
        internal static string InfoMsg_OnlineThread_Msg5 {
            get {
                return ResourceManager.GetString("InfoMsg_OnlineThread_Msg5", resourceCulture);
            }
        }
        
        /// <summary>
        ///   (ビットマップ) に類似した System.Drawing.Bitmap 型のローカライズされたリソースを検索します。
        /// </summary>
        internal static System.Drawing.Bitmap Taskbar_BG {
            get {
                object obj = ResourceManager.GetObject("Taskbar_BG", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   (ビットマップ) に類似した System.Drawing.Bitmap 型のローカライズされたリソースを検索します。
        /// </summary>
        internal static System.Drawing.Bitmap Taskbar_Close {
            get {
                object obj = ResourceManager.GetObject("Taskbar_Close", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
    }
}
