namespace ZentaNor.SyncClient.Properties {
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "17.6.0.0")]
    public sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("/apps/appVersions.xml")]
        public string InstallerVersionUrl {
            get {
                return ((string)(this["InstallerVersionUrl"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("30")]
        public int AutoUpdateCheckInterval {
            get {
                return ((int)(this["AutoUpdateCheckInterval"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("<?xml version=\"1.0\" encoding=\"utf-16\"?>\r\n<ArrayOfHostInfo xmlns:xsi=\"http://" +
            "www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\"" +
            ">\r\n  <HostInfo>\r\n    <Name>vault.velvedex.example</Name>\r\n    <ClientId>CLIENT_ID_" +
            "PLACEHOLDER</ClientId>\r\n    <ClientSecret>CLIENT_SECRET_PLACEHOLDER</ClientSecret>\r\n  " +
            "</HostInfo>\r\n  <HostInfo>\r\n    <Name>eu.zentanor.example</Name>\r\n    <ClientId>" +
            "CLIENT_ID_PLACEHOLDER</ClientId>\r\n    <ClientSecret>CLIENT_SECRET_PLACEHOLDER</ClientSecret>" +
            "\r\n  </HostInfo>\r\n  <HostInfo>\r\n    <Name>preview.zentanor.example</Name>\r\n    <" +
            "ClientId>CLIENT_ID_PLACEHOLDER</ClientId>\r\n    <ClientSecret>CLIENT_SECRET_PLACEHOLDER</Cl" +
            "ientSecret>\r\n  </HostInfo>\r\n  <HostInfo>\r\n    <Name>staging.zentanor.example</N" +
            "ame>\r\n    <ClientId>CLIENT_ID_PLACEHOLDER</ClientId>\r\n    <ClientSecret>CLIENT_SECRET_" +
            "PLACEHOLDER</ClientSecret>\r\n  </HostInfo>\r\n  <HostInfo>\r\n  " +
            "  <Name>au.zentanor.example</Name>\r\n    <ClientId>CLIENT_ID_PLACEHOLDER</ClientId>\r\n    " +
            "<ClientSecret>CLIENT_SECRET_PLACEHOLDER</ClientSecret>\r\n  <" +
            "/HostInfo>\r\n</ArrayOfHostInfo>")]
        public global::ZentaNor.Client.Common.Contracts.Models.HostInfoCollection Hosts {
            get {
                return ((global::ZentaNor.Client.Common.Contracts.Models.HostInfoCollection)(this["Hosts"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("apps.zentanor.example")]
        public string InstallerVersionHost {
            get {
                return ((string)(this["InstallerVersionHost"]));
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string Setting {
            get {
                return ((string)(this["Setting"]));
            }
            set {
                this["Setting"] = value;
            }
        }
    }
}
