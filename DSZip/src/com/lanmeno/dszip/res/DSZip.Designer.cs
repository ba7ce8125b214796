namespace DSZip.com.lanmeno.dszip.res {
    using System.Reflection;


    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class DSZip {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal DSZip() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("DSZip.com.lanmeno.dszip.res.DSZip", typeof(DSZip).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static string CreateZipForm_Msg1 {
            get {
                return ResourceManager.GetString("CreateZipForm_Msg1", resourceCulture);
            }
        }
        
        internal static string CreateZipForm_Msg2 {
            get {
                return ResourceManager.GetString("CreateZipForm_Msg2", resourceCulture);
            }
        }
        
        internal static string ErrorMsg1 {
            get {
                return ResourceManager.GetString("ErrorMsg1", resourceCulture);
            }
        }
        
        internal static string ErrorMsg2 {
            get {
                return ResourceManager.GetString("ErrorMsg2", resourceCulture);
            }
        }
        
        internal static string ErrorMsg3 {
            get {
                return ResourceManager.GetString("ErrorMsg3", resourceCulture);
            }
        }
        
        internal static string ErrorMsg4 {
            get {
                return ResourceManager.GetString("ErrorMsg4", resourceCulture);
            }
        }
        
        internal static System.Drawing.Bitmap ImportCompleted {
            get {
                object obj = ResourceManager.GetObject("ImportCompleted", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static string SelectUnzipPathForm_Msg1 {
            get {
                return ResourceManager.GetString("SelectUnzipPathForm_Msg1", resourceCulture);
            }
        }
        
        internal static string TestMsg1 {
            get {
                return ResourceManager.GetString("TestMsg1", resourceCulture);
            }
        }
        
        internal static string UnzipCtrl_Msg1 {
            get {
                return ResourceManager.GetString("UnzipCtrl_Msg1", resourceCulture);
            }
        }
        
        internal static string UnzipCtrl_Msg2 {
            get {
                return ResourceManager.GetString("UnzipCtrl_Msg2", resourceCulture);
            }
        }
        
        internal static string ZipCtrl_Msg1 {
            get {
                return ResourceManager.GetString("ZipCtrl_Msg1", resourceCulture);
            }
        }
        
        internal static string ZipCtrl_Msg2 {
            get {
                return ResourceManager.GetString("ZipCtrl_Msg2", resourceCulture);
            }
        }
        
        internal static string ZipForm_Msg1 {
            get {
                return ResourceManager.GetString("ZipForm_Msg1", resourceCulture);
            }
        }
        
        internal static string ZipForm_Msg10 {
            get {
                return ResourceManager.GetString("ZipForm_Msg10", resourceCulture);
            }
        }
        
        internal static string ZipForm_Msg11 {
            get {
                return ResourceManager.GetString("ZipForm_Msg11", resourceCulture);
            }
        }
        
        internal static string ZipForm_Msg2 {
            get {
                return ResourceManager.GetString("ZipForm_Msg2", resourceCulture);
            }
        }
        
        internal static string ZipForm_Msg3 {
            get {
                return ResourceManager.GetString("ZipForm_Msg3", resourceCulture);
            }
        }
        
        internal static string ZipForm_Msg4 {
            get {
                return ResourceManager.GetString("ZipForm_Msg4", resourceCulture);
            }
        }
        
        internal static string ZipForm_Msg5 {
            get {
                return ResourceManager.GetString("ZipForm_Msg5", resourceCulture);
            }
        }
        
        internal static string ZipForm_Msg6 {
            get {
                return ResourceManager.GetString("ZipForm_Msg6", resourceCulture);
            }
        }
        
        internal static string ZipForm_Msg7 {
            get {
                return ResourceManager.GetString("ZipForm_Msg7", resourceCulture);
            }
        }
        
        internal static string ZipForm_Msg8 {
            get {
                return ResourceManager.GetString("ZipForm_Msg8", resourceCulture);
            }
        }
        
        internal static string ZipForm_Msg9 {
            get {
                return ResourceManager.GetString("ZipForm_Msg9", resourceCulture);
            }
        }
    }
}
