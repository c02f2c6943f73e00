namespace FenleLix.Localization.Properties
{
    using System;


    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Resources {

        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal Resources() {
        }

        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("FenleLix.Localization.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        public static string Add {
            get {
                return ResourceManager.GetString("Add", resourceCulture);
            }
        }

        public static string Apply {
            get {
                return ResourceManager.GetString("Apply", resourceCulture);
            }
        }

        public static string Cancel {
            get {
                return ResourceManager.GetString("Cancel", resourceCulture);
            }
        }

        public static string ChangeConnectionParameters {
            get {
                return ResourceManager.GetString("ChangeConnectionParameters", resourceCulture);
            }
        }

        public static string ChangeConnectionParametersTooltip {
            get {
                return ResourceManager.GetString("ChangeConnectionParametersTooltip", resourceCulture);
            }
        }

        public static string FirmwareAlgorithmUpload {
            get {
                return ResourceManager.GetString("FirmwareAlgorithmUpload", resourceCulture);
            }
        }

        public static string FirmwareSuccessUploadReplaceDevice {
            get {
                return ResourceManager.GetString("FirmwareSuccessUploadReplaceDevice", resourceCulture);
            }
        }

        public static string Find {
            get {
                return ResourceManager.GetString("Find", resourceCulture);
            }
        }

        public static string OfflineChannel {
            get {
                return ResourceManager.GetString("OfflineChannel", resourceCulture);
            }
        }

        public static string OwenProtocol {
            get {
                return ResourceManager.GetString("OwenProtocol", resourceCulture);
            }
        }

        public static string ParametersNotChanged {
            get {
                return ResourceManager.GetString("ParametersNotChanged", resourceCulture);
            }
        }

        public static string ParametersNotChangedNotification {
            get {
                return ResourceManager.GetString("ParametersNotChangedNotification", resourceCulture);
            }
        }
    }
}
