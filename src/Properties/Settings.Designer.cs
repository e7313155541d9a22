namespace Workstation.Properties
{
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "15.3.0.0")]
    public sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase
    {
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));

        public static Settings Default
        {
            get
            {
                return defaultInstance;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string RecentEnvironmentBacking
        {
            get
            {
                return ((string)(this["RecentEnvironmentBacking"]));
            }
            set
            {
                this["RecentEnvironmentBacking"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string RecentBacking
        {
            get
            {
                return ((string)(this["RecentBacking"]));
            }
            set
            {
                this["RecentBacking"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string DefaultFolder
        {
            get
            {
                return ((string)(this["DefaultFolder"]));
            }
            set
            {
                this["DefaultFolder"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("300")]
        public int RequestTimeout
        {
            get
            {
                return ((int)(this["RequestTimeout"]));
            }
            set
            {
                this["RequestTimeout"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool IsFirstRun
        {
            get
            {
                return ((bool)(this["IsFirstRun"]));
            }
            set
            {
                this["IsFirstRun"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool IsDeveloperMode
        {
            get
            {
                return ((bool)(this["IsDeveloperMode"]));
            }
            set
            {
                this["IsDeveloperMode"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("https://tinyurl.com/api-create.php?url={0}")]
        public string TinyUrlApi
        {
            get
            {
                return ((string)(this["TinyUrlApi"]));
            }
            set
            {
                this["TinyUrlApi"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("https://remotediagnostics.cloud.example/remotediagnostics/senddossiers")]
        public string SendDiagnosticsUrl
        {
            get
            {
                return ((string)(this["SendDiagnosticsUrl"]));
            }
            set
            {
                this["SendDiagnosticsUrl"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Name=WorkstationContext")]
        public string DBConnectionName
        {
            get
            {
                return ((string)(this["DBConnectionName"]));
            }
            set
            {
                this["DBConnectionName"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("{\"ServerURL\":\"https://provision.cloud.example\"}")]
        public string CloudManagerBacking
        {
            get
            {
                return ((string)(this["CloudManagerBacking"]));
            }
            set
            {
                this["CloudManagerBacking"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string MessageManageBacking
        {
            get
            {
                return ((string)(this["MessageManageBacking"]));
            }
            set
            {
                this["MessageManageBacking"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string SaveFileDialogBacking
        {
            get
            {
                return ((string)(this["SaveFileDialogBacking"]));
            }
            set
            {
                this["SaveFileDialogBacking"] = value;
            }
        }
    }
}
