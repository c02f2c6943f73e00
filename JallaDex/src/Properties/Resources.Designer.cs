namespace JallaDex.Properties
{
    using System;


    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {

        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal Resources() {
        }

        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("JallaDex.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        internal static string ArgumentExceptionWaitToNextRequestMilliseconds {
            get {
                return ResourceManager.GetString("ArgumentExceptionWaitToNextRequestMilliseconds", resourceCulture);
            }
        }

        internal static string FormatException_DataFieldOutOfRange {
            get {
                return ResourceManager.GetString("FormatException_DataFieldOutOfRange", resourceCulture);
            }
        }

        internal static string FormatException_DataFieldSize {
            get {
                return ResourceManager.GetString("FormatException_DataFieldSize", resourceCulture);
            }
        }

        internal static string FormatException_InsufficientlFrameSize {
            get {
                return ResourceManager.GetString("FormatException_InsufficientlFrameSize", resourceCulture);
            }
        }

        internal static string FormatException_MinFrameSize {
            get {
                return ResourceManager.GetString("FormatException_MinFrameSize", resourceCulture);
            }
        }

        internal static string FormatException_NErrHashInvalid {
            get {
                return ResourceManager.GetString("FormatException_NErrHashInvalid", resourceCulture);
            }
        }

        internal static string IOException_Crc {
            get {
                return ResourceManager.GetString("IOException_Crc", resourceCulture);
            }
        }

        internal static string IOException_FrameSizeOutOfRange {
            get {
                return ResourceManager.GetString("IOException_FrameSizeOutOfRange", resourceCulture);
            }
        }

        internal static string IOException_NoConnected {
            get {
                return ResourceManager.GetString("IOException_NoConnected", resourceCulture);
            }
        }

        internal static string IOException_ResponseRemouteRequestFlagInvalid {
            get {
                return ResourceManager.GetString("IOException_ResponseRemouteRequestFlagInvalid", resourceCulture);
            }
        }

        internal static string IOException_ResponseUnexpectedAddress {
            get {
                return ResourceManager.GetString("IOException_ResponseUnexpectedAddress", resourceCulture);
            }
        }

        internal static string IOException_ResponseUnexpectedParameterHash {
            get {
                return ResourceManager.GetString("IOException_ResponseUnexpectedParameterHash", resourceCulture);
            }
        }

        internal static string IOException_ResponseUnexpectedParameterIndex {
            get {
                return ResourceManager.GetString("IOException_ResponseUnexpectedParameterIndex", resourceCulture);
            }
        }

        internal static string IOException_StartMarkerFrameNotFound {
            get {
                return ResourceManager.GetString("IOException_StartMarkerFrameNotFound", resourceCulture);
            }
        }

        internal static string IoError_Unknown {
            get {
                return ResourceManager.GetString("IoError_Unknown", resourceCulture);
            }
        }

        internal static string IoError_1 {
            get {
                return ResourceManager.GetString("IoError_1", resourceCulture);
            }
        }

        internal static string IoError_2 {
            get {
                return ResourceManager.GetString("IoError_2", resourceCulture);
            }
        }

        internal static string IoError_3 {
            get {
                return ResourceManager.GetString("IoError_3", resourceCulture);
            }
        }

        internal static string IoError_4 {
            get {
                return ResourceManager.GetString("IoError_4", resourceCulture);
            }
        }

        internal static string Logging_CrcError {
            get {
                return ResourceManager.GetString("Logging_CrcError", resourceCulture);
            }
        }

        internal static string Logging_ResponseException {
            get {
                return ResourceManager.GetString("Logging_ResponseException", resourceCulture);
            }
        }

        internal static string Logging_ResponseNErr {
            get {
                return ResourceManager.GetString("Logging_ResponseNErr", resourceCulture);
            }
        }

        internal static string Logging_ResponseNotMatch {
            get {
                return ResourceManager.GetString("Logging_ResponseNotMatch", resourceCulture);
            }
        }

        internal static string Logging_RetriesAfterError {
            get {
                return ResourceManager.GetString("Logging_RetriesAfterError", resourceCulture);
            }
        }

        internal static string Logging_Timeout {
            get {
                return ResourceManager.GetString("Logging_Timeout", resourceCulture);
            }
        }

        internal static string ToStringReadDataBlockRequest {
            get {
                return ResourceManager.GetString("ToStringReadDataBlockRequest", resourceCulture);
            }
        }

        internal static string ToStringReadDataBlockResponse {
            get {
                return ResourceManager.GetString("ToStringReadDataBlockResponse", resourceCulture);
            }
        }

        internal static string ToStringWriteDataBlockRequest {
            get {
                return ResourceManager.GetString("ToStringWriteDataBlockRequest", resourceCulture);
            }
        }

        internal static string ToStringWriteDataBlockResponse {
            get {
                return ResourceManager.GetString("ToStringWriteDataBlockResponse", resourceCulture);
            }
        }
    }
}
