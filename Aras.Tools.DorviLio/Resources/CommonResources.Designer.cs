namespace Aras.Tools.DorviLio.Resources {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "18.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal class CommonResources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal CommonResources() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Aras.Tools.DorviLio.Resources.CommonResources", typeof(CommonResources).Assembly);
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
        
        internal static string CommandNotFoundAndUseHelp {
            get {
                return ResourceManager.GetString("CommandNotFoundAndUseHelp", resourceCulture);
            }
        }
        
        internal static string DownloadingPackage {
            get {
                return ResourceManager.GetString("DownloadingPackage", resourceCulture);
            }
        }
        
        internal static string FullNamePackage {
            get {
                return ResourceManager.GetString("FullNamePackage", resourceCulture);
            }
        }
        
        internal static string HelpDescription {
            get {
                return ResourceManager.GetString("HelpDescription", resourceCulture);
            }
        }
        
        internal static string InstallationPackage {
            get {
                return ResourceManager.GetString("InstallationPackage", resourceCulture);
            }
        }
        
        internal static string ListEmpty {
            get {
                return ResourceManager.GetString("ListEmpty", resourceCulture);
            }
        }
        
        internal static string ListLocalPackages {
            get {
                return ResourceManager.GetString("ListLocalPackages", resourceCulture);
            }
        }
        
        internal static string ListOnlinePackages {
            get {
                return ResourceManager.GetString("ListOnlinePackages", resourceCulture);
            }
        }
        
        internal static string MissingPackageName {
            get {
                return ResourceManager.GetString("MissingPackageName", resourceCulture);
            }
        }
        
        internal static string PackageExistsAtDownload {
            get {
                return ResourceManager.GetString("PackageExistsAtDownload", resourceCulture);
            }
        }
        
        internal static string PackageNotDownloadOrNotWorking {
            get {
                return ResourceManager.GetString("PackageNotDownloadOrNotWorking", resourceCulture);
            }
        }
        
        internal static string PackageNotFound {
            get {
                return ResourceManager.GetString("PackageNotFound", resourceCulture);
            }
        }
        
        internal static string PackageNotFoundLocalAndOnline {
            get {
                return ResourceManager.GetString("PackageNotFoundLocalAndOnline", resourceCulture);
            }
        }
        
        internal static string PressAnyKeyForNextPage {
            get {
                return ResourceManager.GetString("PressAnyKeyForNextPage", resourceCulture);
            }
        }
        
        internal static string SearchingLocalPackage {
            get {
                return ResourceManager.GetString("SearchingLocalPackage", resourceCulture);
            }
        }
        
        internal static string SearchingOnllinePackage {
            get {
                return ResourceManager.GetString("SearchingOnllinePackage", resourceCulture);
            }
        }
        
        internal static string ShowModuleName {
            get {
                return ResourceManager.GetString("ShowModuleName", resourceCulture);
            }
        }
        
        internal static string ShowPackageName {
            get {
                return ResourceManager.GetString("ShowPackageName", resourceCulture);
            }
        }
        
        internal static string ShowPackageVersion {
            get {
                return ResourceManager.GetString("ShowPackageVersion", resourceCulture);
            }
        }
        
        internal static string UsageCommand {
            get {
                return ResourceManager.GetString("UsageCommand", resourceCulture);
            }
        }
    }
}
