namespace PelvoTo.Uploader.Properties {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "9.0.0.0")]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
        
        /// <summary>
        /// Size of the thumbnails in the upload list.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("150, 110")]
        public System.Drawing.Size LadgeThumbnailSize {
            get {
                return ((System.Drawing.Size)(this["LadgeThumbnailSize"]));
            }
            set {
                this["LadgeThumbnailSize"] = value;
            }
        }
        
        /// <summary>
        /// Authorization code the server gave on the first upload.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string AuthCode {
            get {
                return ((string)(this["AuthCode"]));
            }
            set {
                this["AuthCode"] = value;
            }
        }
        
        /// <summary>
        /// Whether a newer version on the server is announced.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool NotifyUpdats {
            get {
                return ((bool)(this["NotifyUpdats"]));
            }
            set {
                this["NotifyUpdats"] = value;
            }
        }
        
        /// <summary>
        /// Link type shown first and bold in the copy menus.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int DefaultLink {
            get {
                return ((int)(this["DefaultLink"]));
            }
            set {
                this["DefaultLink"] = value;
            }
        }
        
        /// <summary>
        /// Image format of screenshots and clipboard images: Png, Jpeg or Gif.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Png")]
        public string ScreenshotFormat {
            get {
                return ((string)(this["ScreenshotFormat"]));
            }
            set {
                this["ScreenshotFormat"] = value;
            }
        }
        
        /// <summary>
        /// Address the images are posted to.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("http://localhost:8642/upload")]
        public string UploadUrl {
            get {
                return ((string)(this["UploadUrl"]));
            }
            set {
                this["UploadUrl"] = value;
            }
        }
        
        /// <summary>
        /// Address asked for the newest version.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("http://localhost:8642/update")]
        public string UpdateUrl {
            get {
                return ((string)(this["UpdateUrl"]));
            }
            set {
                this["UpdateUrl"] = value;
            }
        }
        
        /// <summary>
        /// How many times an upload is tried.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("3")]
        public int ReconnectAttemptsCount {
            get {
                return ((int)(this["ReconnectAttemptsCount"]));
            }
            set {
                this["ReconnectAttemptsCount"] = value;
            }
        }
        
        /// <summary>
        /// Pause between two upload tries, in milliseconds.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("5000")]
        public int ReconnectTimeout {
            get {
                return ((int)(this["ReconnectTimeout"]));
            }
            set {
                this["ReconnectTimeout"] = value;
            }
        }
    }
}
