namespace Configurer.CommonObjects.Properties {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class CommonResources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal CommonResources() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Configurer.CommonObjects.Properties.CommonResources", typeof(CommonResources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to FenleLix.
        /// </summary>
        public static string AppName {
            get {
                return ResourceManager.GetString("AppName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to New project.
        /// </summary>
        public static string DefaultProjectName {
            get {
                return ResourceManager.GetString("DefaultProjectName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The value is greater than the maximum {0}.
        /// </summary>
        public static string ParamValueMaxRangeError {
            get {
                return ResourceManager.GetString("ParamValueMaxRangeError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The value is less than the minimum {0}.
        /// </summary>
        public static string ParamValueMinRangeError {
            get {
                return ResourceManager.GetString("ParamValueMinRangeError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The value has a wrong format.
        /// </summary>
        public static string ParamValueWrongFormatError {
            get {
                return ResourceManager.GetString("ParamValueWrongFormatError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to .flx.
        /// </summary>
        public static string ProjectFileExtension {
            get {
                return ResourceManager.GetString("ProjectFileExtension", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to FenleLix project (*.flx)|*.flx.
        /// </summary>
        public static string ProjectFileExtensionFilter {
            get {
                return ResourceManager.GetString("ProjectFileExtensionFilter", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The connection to the device was lost while reading parameters.
        /// </summary>
        public static string ReadParamsDisconnectError {
            get {
                return ResourceManager.GetString("ReadParamsDisconnectError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The device did not answer in time while reading parameters.
        /// </summary>
        public static string ReadParamsTimeoutError {
            get {
                return ResourceManager.GetString("ReadParamsTimeoutError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Parameters could not be read.
        /// </summary>
        public static string ReadUnknownError {
            get {
                return ResourceManager.GetString("ReadUnknownError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The text is longer than the maximum length.
        /// </summary>
        public static string StringMaxLengthError {
            get {
                return ResourceManager.GetString("StringMaxLengthError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The connection to the device was lost while writing parameters.
        /// </summary>
        public static string WriteParamsDisconnectError {
            get {
                return ResourceManager.GetString("WriteParamsDisconnectError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The device did not answer in time while writing parameters.
        /// </summary>
        public static string WriteParamsTimeoutError {
            get {
                return ResourceManager.GetString("WriteParamsTimeoutError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Parameters could not be written.
        /// </summary>
        public static string WriteUnknownError {
            get {
                return ResourceManager.GetString("WriteUnknownError", resourceCulture);
            }
        }
    }
}
