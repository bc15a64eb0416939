namespace Utils.Properties {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "15.6.0.0")]
    public sealed class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
        
        [global::System.Configuration.UserScopedSetting()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool CollectTestOperatorDataOnFailure {
            get {
                return ((bool)(this["CollectTestOperatorDataOnFailure"]));
            }
            set {
                this["CollectTestOperatorDataOnFailure"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSetting()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool AudibleNotificationsDuringTesting {
            get {
                return ((bool)(this["AudibleNotificationsDuringTesting"]));
            }
            set {
                this["AudibleNotificationsDuringTesting"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSetting()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool RunVerifyPlatformDevicesTestStep {
            get {
                return ((bool)(this["RunVerifyPlatformDevicesTestStep"]));
            }
            set {
                this["RunVerifyPlatformDevicesTestStep"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSetting()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool SkipGetBatteryChargeRemainingTestStep {
            get {
                return ((bool)(this["SkipGetBatteryChargeRemainingTestStep"]));
            }
            set {
                this["SkipGetBatteryChargeRemainingTestStep"] = value;
            }
        }
    }
}
