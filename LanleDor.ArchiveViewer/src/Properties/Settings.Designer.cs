namespace LanleDor.ArchiveViewer.Properties {
    
    
    /// <summary>
    ///   The user settings the filter and sort view models load and save.
    /// </summary>
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "15.0.0.0")]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public global::LanleDor.ArchiveViewer.Data.Filtering.ArchiveEntryFilter ArchiveEntryFilter {
            get {
                return ((global::LanleDor.ArchiveViewer.Data.Filtering.ArchiveEntryFilter)(this["ArchiveEntryFilter"]));
            }
            set {
                this["ArchiveEntryFilter"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int ArchiveEntrySortOptionID {
            get {
                return ((int)(this["ArchiveEntrySortOptionID"]));
            }
            set {
                this["ArchiveEntrySortOptionID"] = value;
            }
        }
    }
}
