namespace OPCNet.Localization
{
    using System;


    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class AppResources {

        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal AppResources() {
        }

        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("OPCNet.Localization.AppResources", typeof(AppResources).Assembly);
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

        public static string OPCNet_CaptionApplication {
            get {
                return ResourceManager.GetString("OPCNet_CaptionApplication", resourceCulture);
            }
        }

        public static string OPCNet_UI_ActionAddDevice {
            get {
                return ResourceManager.GetString("OPCNet_UI_ActionAddDevice", resourceCulture);
            }
        }

        public static string OPCNet_UI_ActionAddDeviceFromTemplate {
            get {
                return ResourceManager.GetString("OPCNet_UI_ActionAddDeviceFromTemplate", resourceCulture);
            }
        }

        public static string OPCNet_UI_ActionAddTag {
            get {
                return ResourceManager.GetString("OPCNet_UI_ActionAddTag", resourceCulture);
            }
        }

        public static string OPCNet_UI_ActionAddTagGroup {
            get {
                return ResourceManager.GetString("OPCNet_UI_ActionAddTagGroup", resourceCulture);
            }
        }

        public static string OPCNet_UI_CloudLoginTitle {
            get {
                return ResourceManager.GetString("OPCNet_UI_CloudLoginTitle", resourceCulture);
            }
        }

        public static string OPCNet_UI_ColumnComment {
            get {
                return ResourceManager.GetString("OPCNet_UI_ColumnComment", resourceCulture);
            }
        }

        public static string OPCNet_UI_ColumnCycle {
            get {
                return ResourceManager.GetString("OPCNet_UI_ColumnCycle", resourceCulture);
            }
        }

        public static string OPCNet_UI_ColumnErrors {
            get {
                return ResourceManager.GetString("OPCNet_UI_ColumnErrors", resourceCulture);
            }
        }

        public static string OPCNet_UI_ColumnName {
            get {
                return ResourceManager.GetString("OPCNet_UI_ColumnName", resourceCulture);
            }
        }

        public static string OPCNet_UI_ColumnSource {
            get {
                return ResourceManager.GetString("OPCNet_UI_ColumnSource", resourceCulture);
            }
        }

        public static string OPCNet_UI_ColumnStatus {
            get {
                return ResourceManager.GetString("OPCNet_UI_ColumnStatus", resourceCulture);
            }
        }

        public static string OPCNet_UI_ColumnText {
            get {
                return ResourceManager.GetString("OPCNet_UI_ColumnText", resourceCulture);
            }
        }

        public static string OPCNet_UI_ColumnTime {
            get {
                return ResourceManager.GetString("OPCNet_UI_ColumnTime", resourceCulture);
            }
        }

        public static string OPCNet_UI_ColumnType {
            get {
                return ResourceManager.GetString("OPCNet_UI_ColumnType", resourceCulture);
            }
        }

        public static string OPCNet_UI_ColumnValid {
            get {
                return ResourceManager.GetString("OPCNet_UI_ColumnValid", resourceCulture);
            }
        }

        public static string OPCNet_UI_ColumnValue {
            get {
                return ResourceManager.GetString("OPCNet_UI_ColumnValue", resourceCulture);
            }
        }

        public static string OPCNet_UI_CommandAdd {
            get {
                return ResourceManager.GetString("OPCNet_UI_CommandAdd", resourceCulture);
            }
        }

        public static string OPCNet_UI_CommandCancel {
            get {
                return ResourceManager.GetString("OPCNet_UI_CommandCancel", resourceCulture);
            }
        }

        public static string OPCNet_UI_CommandClear {
            get {
                return ResourceManager.GetString("OPCNet_UI_CommandClear", resourceCulture);
            }
        }

        public static string OPCNet_UI_CommandClose {
            get {
                return ResourceManager.GetString("OPCNet_UI_CommandClose", resourceCulture);
            }
        }

        public static string OPCNet_UI_CommandCopy {
            get {
                return ResourceManager.GetString("OPCNet_UI_CommandCopy", resourceCulture);
            }
        }

        public static string OPCNet_UI_CommandCut {
            get {
                return ResourceManager.GetString("OPCNet_UI_CommandCut", resourceCulture);
            }
        }

        public static string OPCNet_UI_CommandDelete {
            get {
                return ResourceManager.GetString("OPCNet_UI_CommandDelete", resourceCulture);
            }
        }

        public static string OPCNet_UI_CommandImport {
            get {
                return ResourceManager.GetString("OPCNet_UI_CommandImport", resourceCulture);
            }
        }

        public static string OPCNet_UI_CommandImportFromCloud {
            get {
                return ResourceManager.GetString("OPCNet_UI_CommandImportFromCloud", resourceCulture);
            }
        }

        public static string OPCNet_UI_CommandNew {
            get {
                return ResourceManager.GetString("OPCNet_UI_CommandNew", resourceCulture);
            }
        }

        public static string OPCNet_UI_CommandOk {
            get {
                return ResourceManager.GetString("OPCNet_UI_CommandOk", resourceCulture);
            }
        }

        public static string OPCNet_UI_CommandOpen {
            get {
                return ResourceManager.GetString("OPCNet_UI_CommandOpen", resourceCulture);
            }
        }

        public static string OPCNet_UI_CommandPaste {
            get {
                return ResourceManager.GetString("OPCNet_UI_CommandPaste", resourceCulture);
            }
        }

        public static string OPCNet_UI_CommandSave {
            get {
                return ResourceManager.GetString("OPCNet_UI_CommandSave", resourceCulture);
            }
        }

        public static string OPCNet_UI_CommandSaveAs {
            get {
                return ResourceManager.GetString("OPCNet_UI_CommandSaveAs", resourceCulture);
            }
        }

        public static string OPCNet_UI_CommandStart {
            get {
                return ResourceManager.GetString("OPCNet_UI_CommandStart", resourceCulture);
            }
        }

        public static string OPCNet_UI_CommandStop {
            get {
                return ResourceManager.GetString("OPCNet_UI_CommandStop", resourceCulture);
            }
        }

        public static string OPCNet_UI_CommandUndo {
            get {
                return ResourceManager.GetString("OPCNet_UI_CommandUndo", resourceCulture);
            }
        }

        public static string OPCNet_UI_CommandUpdate {
            get {
                return ResourceManager.GetString("OPCNet_UI_CommandUpdate", resourceCulture);
            }
        }

        public static string OPCNet_UI_ConfigurationInvalid {
            get {
                return ResourceManager.GetString("OPCNet_UI_ConfigurationInvalid", resourceCulture);
            }
        }

        public static string OPCNet_UI_ConfigurationOpenError {
            get {
                return ResourceManager.GetString("OPCNet_UI_ConfigurationOpenError", resourceCulture);
            }
        }

        public static string OPCNet_UI_DeviceStatusError {
            get {
                return ResourceManager.GetString("OPCNet_UI_DeviceStatusError", resourceCulture);
            }
        }

        public static string OPCNet_UI_GropPropertyNameGeneral {
            get {
                return ResourceManager.GetString("OPCNet_UI_GropPropertyNameGeneral", resourceCulture);
            }
        }

        public static string OPCNet_UI_GropPropertyNameInterface {
            get {
                return ResourceManager.GetString("OPCNet_UI_GropPropertyNameInterface", resourceCulture);
            }
        }

        public static string OPCNet_UI_GropPropertyNameProtocol {
            get {
                return ResourceManager.GetString("OPCNet_UI_GropPropertyNameProtocol", resourceCulture);
            }
        }

        public static string OPCNet_UI_PropertyNameBaudRate {
            get {
                return ResourceManager.GetString("OPCNet_UI_PropertyNameBaudRate", resourceCulture);
            }
        }

        public static string OPCNet_UI_PropertyNameCloudId {
            get {
                return ResourceManager.GetString("OPCNet_UI_PropertyNameCloudId", resourceCulture);
            }
        }

        public static string OPCNet_UI_PropertyNameComment {
            get {
                return ResourceManager.GetString("OPCNet_UI_PropertyNameComment", resourceCulture);
            }
        }

        public static string OPCNet_UI_PropertyNameDataBits {
            get {
                return ResourceManager.GetString("OPCNet_UI_PropertyNameDataBits", resourceCulture);
            }
        }

        public static string OPCNet_UI_PropertyNameDeviceAddres {
            get {
                return ResourceManager.GetString("OPCNet_UI_PropertyNameDeviceAddres", resourceCulture);
            }
        }

        public static string OPCNet_UI_PropertyNameDeviceAddresIp {
            get {
                return ResourceManager.GetString("OPCNet_UI_PropertyNameDeviceAddresIp", resourceCulture);
            }
        }

        public static string OPCNet_UI_PropertyNameDeviceInitialPhase {
            get {
                return ResourceManager.GetString("OPCNet_UI_PropertyNameDeviceInitialPhase", resourceCulture);
            }
        }

        public static string OPCNet_UI_PropertyNameDevicePollingInterval {
            get {
                return ResourceManager.GetString("OPCNet_UI_PropertyNameDevicePollingInterval", resourceCulture);
            }
        }

        public static string OPCNet_UI_PropertyNameDevicePortIp {
            get {
                return ResourceManager.GetString("OPCNet_UI_PropertyNameDevicePortIp", resourceCulture);
            }
        }

        public static string OPCNet_UI_PropertyNameDeviceRequestsPause {
            get {
                return ResourceManager.GetString("OPCNet_UI_PropertyNameDeviceRequestsPause", resourceCulture);
            }
        }

        public static string OPCNet_UI_PropertyNameDeviceRetries {
            get {
                return ResourceManager.GetString("OPCNet_UI_PropertyNameDeviceRetries", resourceCulture);
            }
        }

        public static string OPCNet_UI_PropertyNameDeviceTimeout {
            get {
                return ResourceManager.GetString("OPCNet_UI_PropertyNameDeviceTimeout", resourceCulture);
            }
        }

        public static string OPCNet_UI_PropertyNameEnabled {
            get {
                return ResourceManager.GetString("OPCNet_UI_PropertyNameEnabled", resourceCulture);
            }
        }

        public static string OPCNet_UI_PropertyNameLengthAddress {
            get {
                return ResourceManager.GetString("OPCNet_UI_PropertyNameLengthAddress", resourceCulture);
            }
        }

        public static string OPCNet_UI_PropertyNameLogin {
            get {
                return ResourceManager.GetString("OPCNet_UI_PropertyNameLogin", resourceCulture);
            }
        }

        public static string OPCNet_UI_PropertyNameName {
            get {
                return ResourceManager.GetString("OPCNet_UI_PropertyNameName", resourceCulture);
            }
        }

        public static string OPCNet_UI_PropertyNameParity {
            get {
                return ResourceManager.GetString("OPCNet_UI_PropertyNameParity", resourceCulture);
            }
        }

        public static string OPCNet_UI_PropertyNamePassword {
            get {
                return ResourceManager.GetString("OPCNet_UI_PropertyNamePassword", resourceCulture);
            }
        }

        public static string OPCNet_UI_PropertyNameProtocol {
            get {
                return ResourceManager.GetString("OPCNet_UI_PropertyNameProtocol", resourceCulture);
            }
        }

        public static string OPCNet_UI_PropertyNameReverseWordOrder {
            get {
                return ResourceManager.GetString("OPCNet_UI_PropertyNameReverseWordOrder", resourceCulture);
            }
        }

        public static string OPCNet_UI_PropertyNameSerialPort {
            get {
                return ResourceManager.GetString("OPCNet_UI_PropertyNameSerialPort", resourceCulture);
            }
        }

        public static string OPCNet_UI_PropertyNameStopBits {
            get {
                return ResourceManager.GetString("OPCNet_UI_PropertyNameStopBits", resourceCulture);
            }
        }

        public static string OPCNet_UI_PropertyNameTagAccess {
            get {
                return ResourceManager.GetString("OPCNet_UI_PropertyNameTagAccess", resourceCulture);
            }
        }

        public static string OPCNet_UI_PropertyNameTagAddress {
            get {
                return ResourceManager.GetString("OPCNet_UI_PropertyNameTagAddress", resourceCulture);
            }
        }

        public static string OPCNet_UI_PropertyNameTagIndex {
            get {
                return ResourceManager.GetString("OPCNet_UI_PropertyNameTagIndex", resourceCulture);
            }
        }

        public static string OPCNet_UI_PropertyNameTagParameter {
            get {
                return ResourceManager.GetString("OPCNet_UI_PropertyNameTagParameter", resourceCulture);
            }
        }

        public static string OPCNet_UI_PropertyNameTagRegister {
            get {
                return ResourceManager.GetString("OPCNet_UI_PropertyNameTagRegister", resourceCulture);
            }
        }

        public static string OPCNet_UI_PropertyNameTagType {
            get {
                return ResourceManager.GetString("OPCNet_UI_PropertyNameTagType", resourceCulture);
            }
        }

        public static string OPCNet_UI_TabAlerts {
            get {
                return ResourceManager.GetString("OPCNet_UI_TabAlerts", resourceCulture);
            }
        }

        public static string OPCNet_UI_TabDevices {
            get {
                return ResourceManager.GetString("OPCNet_UI_TabDevices", resourceCulture);
            }
        }

        public static string OPCNet_UI_TabMessages {
            get {
                return ResourceManager.GetString("OPCNet_UI_TabMessages", resourceCulture);
            }
        }

        public static string OPCNet_UI_TabProperties {
            get {
                return ResourceManager.GetString("OPCNet_UI_TabProperties", resourceCulture);
            }
        }

        public static string OPCNet_UI_TabTags {
            get {
                return ResourceManager.GetString("OPCNet_UI_TabTags", resourceCulture);
            }
        }

        public static string OPCNet_UI_TimeFormat {
            get {
                return ResourceManager.GetString("OPCNet_UI_TimeFormat", resourceCulture);
            }
        }

        public static string OPCNet_UI_TitleConfigAdditAppInfo {
            get {
                return ResourceManager.GetString("OPCNet_UI_TitleConfigAdditAppInfo", resourceCulture);
            }
        }

        public static string OPCNet_UI_TitleDeviceObject {
            get {
                return ResourceManager.GetString("OPCNet_UI_TitleDeviceObject", resourceCulture);
            }
        }

        public static string OPCNet_UI_TitleNodeObject {
            get {
                return ResourceManager.GetString("OPCNet_UI_TitleNodeObject", resourceCulture);
            }
        }

        public static string OPCNet_UI_TitleServerObject {
            get {
                return ResourceManager.GetString("OPCNet_UI_TitleServerObject", resourceCulture);
            }
        }

        public static string OPCNet_UI_TitleTagGroupObject {
            get {
                return ResourceManager.GetString("OPCNet_UI_TitleTagGroupObject", resourceCulture);
            }
        }

        public static string OPCNet_UI_TitleTagObject {
            get {
                return ResourceManager.GetString("OPCNet_UI_TitleTagObject", resourceCulture);
            }
        }

        public static string OPCNet_UpdateLaunchError {
            get {
                return ResourceManager.GetString("OPCNet_UpdateLaunchError", resourceCulture);
            }
        }

        public static string OPCNet_UpdateLaunchErrorTitle {
            get {
                return ResourceManager.GetString("OPCNet_UpdateLaunchErrorTitle", resourceCulture);
            }
        }

        public static string OPCNet_UpdaterUpdateAvailableTitle {
            get {
                return ResourceManager.GetString("OPCNet_UpdaterUpdateAvailableTitle", resourceCulture);
            }
        }

        public static string OPCNet_UpdaterVersionAvailable {
            get {
                return ResourceManager.GetString("OPCNet_UpdaterVersionAvailable", resourceCulture);
            }
        }

        public static string OPCNet_ValidationDeviceAddressError {
            get {
                return ResourceManager.GetString("OPCNet_ValidationDeviceAddressError", resourceCulture);
            }
        }

        public static string OPCNet_ValidationDeviceAddressIpError {
            get {
                return ResourceManager.GetString("OPCNet_ValidationDeviceAddressIpError", resourceCulture);
            }
        }

        public static string OPCNet_ValidationDeviceAddressIpUnique {
            get {
                return ResourceManager.GetString("OPCNet_ValidationDeviceAddressIpUnique", resourceCulture);
            }
        }

        public static string OPCNet_ValidationDeviceAddressUnique {
            get {
                return ResourceManager.GetString("OPCNet_ValidationDeviceAddressUnique", resourceCulture);
            }
        }

        public static string OPCNet_ValidationDevicePortIpError {
            get {
                return ResourceManager.GetString("OPCNet_ValidationDevicePortIpError", resourceCulture);
            }
        }

        public static string OPCNet_ValidationDeviceRequestsPauseError {
            get {
                return ResourceManager.GetString("OPCNet_ValidationDeviceRequestsPauseError", resourceCulture);
            }
        }

        public static string OPCNet_ValidationDeviceRetriesError {
            get {
                return ResourceManager.GetString("OPCNet_ValidationDeviceRetriesError", resourceCulture);
            }
        }

        public static string OPCNet_ValidationDeviceTimeoutError {
            get {
                return ResourceManager.GetString("OPCNet_ValidationDeviceTimeoutError", resourceCulture);
            }
        }

        public static string OPCNet_ValidationNameMissing {
            get {
                return ResourceManager.GetString("OPCNet_ValidationNameMissing", resourceCulture);
            }
        }

        public static string OPCNet_ValidationNameUnique {
            get {
                return ResourceManager.GetString("OPCNet_ValidationNameUnique", resourceCulture);
            }
        }

        public static string OPCNet_ValidationNumberIntervalOver {
            get {
                return ResourceManager.GetString("OPCNet_ValidationNumberIntervalOver", resourceCulture);
            }
        }

        public static string OPCNet_ValidationNumberIntervalOver0 {
            get {
                return ResourceManager.GetString("OPCNet_ValidationNumberIntervalOver0", resourceCulture);
            }
        }

        public static string OPCNet_ValidationNumberIntervalOverHour {
            get {
                return ResourceManager.GetString("OPCNet_ValidationNumberIntervalOverHour", resourceCulture);
            }
        }

        public static string OPCNet_ValidationNumberIntervalOverHour0 {
            get {
                return ResourceManager.GetString("OPCNet_ValidationNumberIntervalOverHour0", resourceCulture);
            }
        }

        public static string OPCNet_ValidationNumberIntervalOverMinute {
            get {
                return ResourceManager.GetString("OPCNet_ValidationNumberIntervalOverMinute", resourceCulture);
            }
        }

        public static string OPCNet_ValidationNumberIntervalOverMinute0 {
            get {
                return ResourceManager.GetString("OPCNet_ValidationNumberIntervalOverMinute0", resourceCulture);
            }
        }

        public static string OPCNet_ValidationTagAddressError {
            get {
                return ResourceManager.GetString("OPCNet_ValidationTagAddressError", resourceCulture);
            }
        }

        public static string OPCNet_ValidationTagParameterMissing {
            get {
                return ResourceManager.GetString("OPCNet_ValidationTagParameterMissing", resourceCulture);
            }
        }
    }
}
