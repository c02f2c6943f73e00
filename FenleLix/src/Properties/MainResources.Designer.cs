namespace FenleLix.Properties {
    
    
    /// <summary>
    ///   Класс ресурса со строгой типизацией для поиска локализованных строк и пр.
    /// </summary>
    // Этот класс создан автоматически классом StronglyTypedResourceBuilder
    // с помощью такого средства, как ResGen или Visual Studio.
    // Чтобы добавить или удалить член, измените файл .ResX и снова запустите ResGen
    // с параметром /str или перестройте свой проект VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public class MainResources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal MainResources() {
        }
        
        /// <summary>
        ///   Возвращает кэшированный экземпляр ResourceManager, использованный этим классом.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if ((resourceMan == null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("FenleLix.Properties.MainResources", typeof(MainResources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Переопределяет свойство CurrentUICulture текущего потока для всех
        ///   обращений к ресурсу с помощью этого класса ресурса со строгой типизацией.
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
        
        public static string AbortTxt {
            get {
                return ResourceManager.GetString("AbortTxt", resourceCulture);
            }
        }
        
        public static string AboutTooltip {
            get {
                return ResourceManager.GetString("AboutTooltip", resourceCulture);
            }
        }
        
        public static string AboutTxt {
            get {
                return ResourceManager.GetString("AboutTxt", resourceCulture);
            }
        }
        
        public static string AddDevicesTooltip {
            get {
                return ResourceManager.GetString("AddDevicesTooltip", resourceCulture);
            }
        }
        
        public static string AddDevicesTxt {
            get {
                return ResourceManager.GetString("AddDevicesTxt", resourceCulture);
            }
        }
        
        public static string AddParametersFromCatalogToWatchTxt {
            get {
                return ResourceManager.GetString("AddParametersFromCatalogToWatchTxt", resourceCulture);
            }
        }
        
        public static string AddParameterToWatchTxt {
            get {
                return ResourceManager.GetString("AddParameterToWatchTxt", resourceCulture);
            }
        }
        
        public static string AddressTxt {
            get {
                return ResourceManager.GetString("AddressTxt", resourceCulture);
            }
        }
        
        public static string AddToProjectTxt {
            get {
                return ResourceManager.GetString("AddToProjectTxt", resourceCulture);
            }
        }
        
        public static string AddTxt {
            get {
                return ResourceManager.GetString("AddTxt", resourceCulture);
            }
        }
        
        public static string ApplicationUnknownError {
            get {
                return ResourceManager.GetString("ApplicationUnknownError", resourceCulture);
            }
        }
        
        public static string ApplyChangeToAllTxt {
            get {
                return ResourceManager.GetString("ApplyChangeToAllTxt", resourceCulture);
            }
        }
        
        public static string ApplyToAllDevicesTxt {
            get {
                return ResourceManager.GetString("ApplyToAllDevicesTxt", resourceCulture);
            }
        }
        
        public static string ArchiveErrorTitle {
            get {
                return ResourceManager.GetString("ArchiveErrorTitle", resourceCulture);
            }
        }
        
        public static string ArchiveOperation {
            get {
                return ResourceManager.GetString("ArchiveOperation", resourceCulture);
            }
        }
        
        public static string ArchiveSavedTitle {
            get {
                return ResourceManager.GetString("ArchiveSavedTitle", resourceCulture);
            }
        }
        
        public static string ArchiveSavedTxt {
            get {
                return ResourceManager.GetString("ArchiveSavedTxt", resourceCulture);
            }
        }
        
        public static string ArchiveTitle {
            get {
                return ResourceManager.GetString("ArchiveTitle", resourceCulture);
            }
        }
        
        public static string ArchiveTooltip {
            get {
                return ResourceManager.GetString("ArchiveTooltip", resourceCulture);
            }
        }
        
        public static string CancelTxt {
            get {
                return ResourceManager.GetString("CancelTxt", resourceCulture);
            }
        }
        
        public static string ChangeTxt {
            get {
                return ResourceManager.GetString("ChangeTxt", resourceCulture);
            }
        }
        
        public static string ChannelTxt {
            get {
                return ResourceManager.GetString("ChannelTxt", resourceCulture);
            }
        }
        
        public static string CloseTxt {
            get {
                return ResourceManager.GetString("CloseTxt", resourceCulture);
            }
        }
        
        public static string ConfigNetworkTxt {
            get {
                return ResourceManager.GetString("ConfigNetworkTxt", resourceCulture);
            }
        }
        
        public static string ConflictConfigurationNotFoundPopupText {
            get {
                return ResourceManager.GetString("ConflictConfigurationNotFoundPopupText", resourceCulture);
            }
        }
        
        public static string ConflictConfigurationNotFoundText {
            get {
                return ResourceManager.GetString("ConflictConfigurationNotFoundText", resourceCulture);
            }
        }
        
        public static string ConflictContentTxt1 {
            get {
                return ResourceManager.GetString("ConflictContentTxt1", resourceCulture);
            }
        }
        
        public static string ConflictContentTxt2 {
            get {
                return ResourceManager.GetString("ConflictContentTxt2", resourceCulture);
            }
        }
        
        public static string ConflictReplacementDeviceConfirmationText {
            get {
                return ResourceManager.GetString("ConflictReplacementDeviceConfirmationText", resourceCulture);
            }
        }
        
        public static string ConflictReplacementDeviceConfirmationTitle {
            get {
                return ResourceManager.GetString("ConflictReplacementDeviceConfirmationTitle", resourceCulture);
            }
        }
        
        public static string ConflictResolutionByAddBusDevice {
            get {
                return ResourceManager.GetString("ConflictResolutionByAddBusDevice", resourceCulture);
            }
        }
        
        public static string ConflictResolutionByReplaceBusDevice {
            get {
                return ResourceManager.GetString("ConflictResolutionByReplaceBusDevice", resourceCulture);
            }
        }
        
        public static string ConflictResolutionByUpdateFirmware {
            get {
                return ResourceManager.GetString("ConflictResolutionByUpdateFirmware", resourceCulture);
            }
        }
        
        public static string ConflictResolutionErrorTitle {
            get {
                return ResourceManager.GetString("ConflictResolutionErrorTitle", resourceCulture);
            }
        }
        
        public static string ConflictTxt {
            get {
                return ResourceManager.GetString("ConflictTxt", resourceCulture);
            }
        }
        
        public static string CopyTxt {
            get {
                return ResourceManager.GetString("CopyTxt", resourceCulture);
            }
        }
        
        public static string CreateTxt {
            get {
                return ResourceManager.GetString("CreateTxt", resourceCulture);
            }
        }
        
        public static string CurrentDeviceTimeTxt {
            get {
                return ResourceManager.GetString("CurrentDeviceTimeTxt", resourceCulture);
            }
        }
        
        public static string DateColonTxt {
            get {
                return ResourceManager.GetString("DateColonTxt", resourceCulture);
            }
        }
        
        public static string DeleteDevicesConfirmationTxt {
            get {
                return ResourceManager.GetString("DeleteDevicesConfirmationTxt", resourceCulture);
            }
        }
        
        public static string DeleteDevicesTooltip {
            get {
                return ResourceManager.GetString("DeleteDevicesTooltip", resourceCulture);
            }
        }
        
        public static string DeleteDevicesTxt {
            get {
                return ResourceManager.GetString("DeleteDevicesTxt", resourceCulture);
            }
        }
        
        public static string DeleteDeviceTitleTxt {
            get {
                return ResourceManager.GetString("DeleteDeviceTitleTxt", resourceCulture);
            }
        }
        
        public static string DeleteTxt {
            get {
                return ResourceManager.GetString("DeleteTxt", resourceCulture);
            }
        }
        
        public static string DeselectAll {
            get {
                return ResourceManager.GetString("DeselectAll", resourceCulture);
            }
        }
        
        public static string DeviceAlreadyFoundedTxt {
            get {
                return ResourceManager.GetString("DeviceAlreadyFoundedTxt", resourceCulture);
            }
        }
        
        public static string DeviceCommunicationDefaultFileName {
            get {
                return ResourceManager.GetString("DeviceCommunicationDefaultFileName", resourceCulture);
            }
        }
        
        public static string DeviceCommunicationTitle {
            get {
                return ResourceManager.GetString("DeviceCommunicationTitle", resourceCulture);
            }
        }
        
        public static string DeviceCommunicationTooltip {
            get {
                return ResourceManager.GetString("DeviceCommunicationTooltip", resourceCulture);
            }
        }
        
        public static string DeviceCommunicationWindowTitle {
            get {
                return ResourceManager.GetString("DeviceCommunicationWindowTitle", resourceCulture);
            }
        }
        
        public static string DeviceInfo {
            get {
                return ResourceManager.GetString("DeviceInfo", resourceCulture);
            }
        }
        
        public static string DeviceListColon {
            get {
                return ResourceManager.GetString("DeviceListColon", resourceCulture);
            }
        }
        
        public static string DeviceReplaceTreeMismatchError {
            get {
                return ResourceManager.GetString("DeviceReplaceTreeMismatchError", resourceCulture);
            }
        }
        
        public static string DevicesAlreadyInProject {
            get {
                return ResourceManager.GetString("DevicesAlreadyInProject", resourceCulture);
            }
        }
        
        public static string DeviceSearch {
            get {
                return ResourceManager.GetString("DeviceSearch", resourceCulture);
            }
        }
        
        public static string DevicesTxt {
            get {
                return ResourceManager.GetString("DevicesTxt", resourceCulture);
            }
        }
        
        public static string DhcpCantFindDevice {
            get {
                return ResourceManager.GetString("DhcpCantFindDevice", resourceCulture);
            }
        }
        
        public static string DhcpDeclineError {
            get {
                return ResourceManager.GetString("DhcpDeclineError", resourceCulture);
            }
        }
        
        public static string DhcpLaunchErrorTxt {
            get {
                return ResourceManager.GetString("DhcpLaunchErrorTxt", resourceCulture);
            }
        }
        
        public static string DHCPServerConflictTitle {
            get {
                return ResourceManager.GetString("DHCPServerConflictTitle", resourceCulture);
            }
        }
        
        public static string DHCPServerConflictTxt {
            get {
                return ResourceManager.GetString("DHCPServerConflictTxt", resourceCulture);
            }
        }
        
        public static string DhcpSettingsChangeWarningTxt {
            get {
                return ResourceManager.GetString("DhcpSettingsChangeWarningTxt", resourceCulture);
            }
        }
        
        public static string DhcpTimeoutError {
            get {
                return ResourceManager.GetString("DhcpTimeoutError", resourceCulture);
            }
        }
        
        public static string Dns1Txt {
            get {
                return ResourceManager.GetString("Dns1Txt", resourceCulture);
            }
        }
        
        public static string Dns2Txt {
            get {
                return ResourceManager.GetString("Dns2Txt", resourceCulture);
            }
        }
        
        public static string Dns3Txt {
            get {
                return ResourceManager.GetString("Dns3Txt", resourceCulture);
            }
        }
        
        public static string Dns4Txt {
            get {
                return ResourceManager.GetString("Dns4Txt", resourceCulture);
            }
        }
        
        public static string DuplicateNetworkSettingsTooltip {
            get {
                return ResourceManager.GetString("DuplicateNetworkSettingsTooltip", resourceCulture);
            }
        }
        
        public static string DuplicateNetworkSettingsTxt {
            get {
                return ResourceManager.GetString("DuplicateNetworkSettingsTxt", resourceCulture);
            }
        }
        
        public static string DuplicateSettingsTxt {
            get {
                return ResourceManager.GetString("DuplicateSettingsTxt", resourceCulture);
            }
        }
        
        public static string DuplicateTxt {
            get {
                return ResourceManager.GetString("DuplicateTxt", resourceCulture);
            }
        }
        
        public static string DuplicateValuesDisabledTooltip {
            get {
                return ResourceManager.GetString("DuplicateValuesDisabledTooltip", resourceCulture);
            }
        }
        
        public static string DuplicateValuesTooltip {
            get {
                return ResourceManager.GetString("DuplicateValuesTooltip", resourceCulture);
            }
        }
        
        public static string DuplicateValuesTxt {
            get {
                return ResourceManager.GetString("DuplicateValuesTxt", resourceCulture);
            }
        }
        
        public static string EmptyProjectLaunchTooltip {
            get {
                return ResourceManager.GetString("EmptyProjectLaunchTooltip", resourceCulture);
            }
        }
        
        public static string FileNotFoundError {
            get {
                return ResourceManager.GetString("FileNotFoundError", resourceCulture);
            }
        }
        
        public static string FileTxt {
            get {
                return ResourceManager.GetString("FileTxt", resourceCulture);
            }
        }
        
        public static string FindDeviceTxt {
            get {
                return ResourceManager.GetString("FindDeviceTxt", resourceCulture);
            }
        }
        
        public static string FindMultipleDevicesTxt {
            get {
                return ResourceManager.GetString("FindMultipleDevicesTxt", resourceCulture);
            }
        }
        
        public static string FindSingleDeviceTxt {
            get {
                return ResourceManager.GetString("FindSingleDeviceTxt", resourceCulture);
            }
        }
        
        public static string FindTxt {
            get {
                return ResourceManager.GetString("FindTxt", resourceCulture);
            }
        }
        
        public static string GeneralInformationTxt {
            get {
                return ResourceManager.GetString("GeneralInformationTxt", resourceCulture);
            }
        }
        
        public static string HelpCantShowTitle {
            get {
                return ResourceManager.GetString("HelpCantShowTitle", resourceCulture);
            }
        }
        
        public static string HelpCantShowTxt {
            get {
                return ResourceManager.GetString("HelpCantShowTxt", resourceCulture);
            }
        }
        
        public static string HelpTooltip {
            get {
                return ResourceManager.GetString("HelpTooltip", resourceCulture);
            }
        }
        
        public static string HelpTxt {
            get {
                return ResourceManager.GetString("HelpTxt", resourceCulture);
            }
        }
        
        public static string HideAdditionalSettingsTxt {
            get {
                return ResourceManager.GetString("HideAdditionalSettingsTxt", resourceCulture);
            }
        }
        
        public static string IpAddressInUse {
            get {
                return ResourceManager.GetString("IpAddressInUse", resourceCulture);
            }
        }
        
        public static string IpDistribution {
            get {
                return ResourceManager.GetString("IpDistribution", resourceCulture);
            }
        }
        
        public static string IpDistributionTitle {
            get {
                return ResourceManager.GetString("IpDistributionTitle", resourceCulture);
            }
        }
        
        public static string IpDistributionTooltip {
            get {
                return ResourceManager.GetString("IpDistributionTooltip", resourceCulture);
            }
        }
        
        public static string KeyTipApplicationButton {
            get {
                return ResourceManager.GetString("KeyTipApplicationButton", resourceCulture);
            }
        }
        
        public static string MainTxt {
            get {
                return ResourceManager.GetString("MainTxt", resourceCulture);
            }
        }
        
        public static string MaskTxt {
            get {
                return ResourceManager.GetString("MaskTxt", resourceCulture);
            }
        }
        
        public static string NameTxt {
            get {
                return ResourceManager.GetString("NameTxt", resourceCulture);
            }
        }
        
        public static string NetworkSettingsTxt {
            get {
                return ResourceManager.GetString("NetworkSettingsTxt", resourceCulture);
            }
        }
        
        public static string NewProjectTooltip {
            get {
                return ResourceManager.GetString("NewProjectTooltip", resourceCulture);
            }
        }
        
        public static string NewProjectTxt {
            get {
                return ResourceManager.GetString("NewProjectTxt", resourceCulture);
            }
        }
        
        public static string NewTxt {
            get {
                return ResourceManager.GetString("NewTxt", resourceCulture);
            }
        }
        
        public static string NoDhcpErrorTxt {
            get {
                return ResourceManager.GetString("NoDhcpErrorTxt", resourceCulture);
            }
        }
        
        public static string NotificationConflictMessage {
            get {
                return ResourceManager.GetString("NotificationConflictMessage", resourceCulture);
            }
        }
        
        public static string NotificationConflictMessageExt {
            get {
                return ResourceManager.GetString("NotificationConflictMessageExt", resourceCulture);
            }
        }
        
        public static string NotificationDeviceExceptionMessage {
            get {
                return ResourceManager.GetString("NotificationDeviceExceptionMessage", resourceCulture);
            }
        }
        
        public static string NotificationDeviceInfoErrorTitle {
            get {
                return ResourceManager.GetString("NotificationDeviceInfoErrorTitle", resourceCulture);
            }
        }
        
        public static string NotificationDeviceOfflineMessage {
            get {
                return ResourceManager.GetString("NotificationDeviceOfflineMessage", resourceCulture);
            }
        }
        
        public static string NotificationDevicesExceptionMessage {
            get {
                return ResourceManager.GetString("NotificationDevicesExceptionMessage", resourceCulture);
            }
        }
        
        public static string NotificationDevicesNotSupportedMessage {
            get {
                return ResourceManager.GetString("NotificationDevicesNotSupportedMessage", resourceCulture);
            }
        }
        
        public static string NotificationDevicesPasswordChangedMessage {
            get {
                return ResourceManager.GetString("NotificationDevicesPasswordChangedMessage", resourceCulture);
            }
        }
        
        public static string NotificationDevicesPasswordWrittenMessage {
            get {
                return ResourceManager.GetString("NotificationDevicesPasswordWrittenMessage", resourceCulture);
            }
        }
        
        public static string NotificationDeviceTimeoutMessage {
            get {
                return ResourceManager.GetString("NotificationDeviceTimeoutMessage", resourceCulture);
            }
        }
        
        public static string NotificationFileSaveError {
            get {
                return ResourceManager.GetString("NotificationFileSaveError", resourceCulture);
            }
        }
        
        public static string NotificationFromDeviceTxt {
            get {
                return ResourceManager.GetString("NotificationFromDeviceTxt", resourceCulture);
            }
        }
        
        public static string NotificationInDeviceTxt {
            get {
                return ResourceManager.GetString("NotificationInDeviceTxt", resourceCulture);
            }
        }
        
        public static string NotificationOffline {
            get {
                return ResourceManager.GetString("NotificationOffline", resourceCulture);
            }
        }
        
        public static string NotificationParametersReadTitle {
            get {
                return ResourceManager.GetString("NotificationParametersReadTitle", resourceCulture);
            }
        }
        
        public static string NotificationParametersWriteTitle {
            get {
                return ResourceManager.GetString("NotificationParametersWriteTitle", resourceCulture);
            }
        }
        
        public static string NotificationReadParametersErrorTitle {
            get {
                return ResourceManager.GetString("NotificationReadParametersErrorTitle", resourceCulture);
            }
        }
        
        public static string NotificationWriteParametersErrorTitle {
            get {
                return ResourceManager.GetString("NotificationWriteParametersErrorTitle", resourceCulture);
            }
        }
        
        public static string OkTxt {
            get {
                return ResourceManager.GetString("OkTxt", resourceCulture);
            }
        }
        
        public static string OpenFileWrongExtensionTxt {
            get {
                return ResourceManager.GetString("OpenFileWrongExtensionTxt", resourceCulture);
            }
        }
        
        public static string OpenProjectErrorTitle {
            get {
                return ResourceManager.GetString("OpenProjectErrorTitle", resourceCulture);
            }
        }
        
        public static string OpenProjectTooltip {
            get {
                return ResourceManager.GetString("OpenProjectTooltip", resourceCulture);
            }
        }
        
        public static string OpenTxt {
            get {
                return ResourceManager.GetString("OpenTxt", resourceCulture);
            }
        }
        
        public static string OperationFailed {
            get {
                return ResourceManager.GetString("OperationFailed", resourceCulture);
            }
        }
        
        public static System.Drawing.Icon JALMENEX_1 {
            get {
                object obj = ResourceManager.GetObject("JALMENEX_1", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        public static string PasswordApplyToAllTxt {
            get {
                return ResourceManager.GetString("PasswordApplyToAllTxt", resourceCulture);
            }
        }
        
        public static string PasswordChangedDevicesTxt {
            get {
                return ResourceManager.GetString("PasswordChangedDevicesTxt", resourceCulture);
            }
        }
        
        public static string PasswordChangedDeviceTxt {
            get {
                return ResourceManager.GetString("PasswordChangedDeviceTxt", resourceCulture);
            }
        }
        
        public static string PasswordChangedTxt {
            get {
                return ResourceManager.GetString("PasswordChangedTxt", resourceCulture);
            }
        }
        
        public static string PasswordChangeError {
            get {
                return ResourceManager.GetString("PasswordChangeError", resourceCulture);
            }
        }
        
        public static string PasswordChangeNotificationCrypto {
            get {
                return ResourceManager.GetString("PasswordChangeNotificationCrypto", resourceCulture);
            }
        }
        
        public static string PasswordChangeNotificationNotSupported {
            get {
                return ResourceManager.GetString("PasswordChangeNotificationNotSupported", resourceCulture);
            }
        }
        
        public static string PasswordChangeNotificationOffline {
            get {
                return ResourceManager.GetString("PasswordChangeNotificationOffline", resourceCulture);
            }
        }
        
        public static string PasswordChangeNotificationTimeout {
            get {
                return ResourceManager.GetString("PasswordChangeNotificationTimeout", resourceCulture);
            }
        }
        
        public static string PasswordChangeNotificationUnknown {
            get {
                return ResourceManager.GetString("PasswordChangeNotificationUnknown", resourceCulture);
            }
        }
        
        public static string PasswordChangeProcessTxt {
            get {
                return ResourceManager.GetString("PasswordChangeProcessTxt", resourceCulture);
            }
        }
        
        public static string PasswordChangeProcessVerbTxt {
            get {
                return ResourceManager.GetString("PasswordChangeProcessVerbTxt", resourceCulture);
            }
        }
        
        public static string PasswordChangeTxt {
            get {
                return ResourceManager.GetString("PasswordChangeTxt", resourceCulture);
            }
        }
        
        public static string PasswordCreateNotificationNotSupported {
            get {
                return ResourceManager.GetString("PasswordCreateNotificationNotSupported", resourceCulture);
            }
        }
        
        public static string PasswordCreateNotificationOffline {
            get {
                return ResourceManager.GetString("PasswordCreateNotificationOffline", resourceCulture);
            }
        }
        
        public static string PasswordCreateNotificationTimeout {
            get {
                return ResourceManager.GetString("PasswordCreateNotificationTimeout", resourceCulture);
            }
        }
        
        public static string PasswordCreateNotificationUnknown {
            get {
                return ResourceManager.GetString("PasswordCreateNotificationUnknown", resourceCulture);
            }
        }
        
        public static string PasswordCreateTxt {
            get {
                return ResourceManager.GetString("PasswordCreateTxt", resourceCulture);
            }
        }
        
        public static string PasswordCreationError {
            get {
                return ResourceManager.GetString("PasswordCreationError", resourceCulture);
            }
        }
        
        public static string PasswordCreationNotificationProcess {
            get {
                return ResourceManager.GetString("PasswordCreationNotificationProcess", resourceCulture);
            }
        }
        
        public static string PasswordCreationNotificationProcessVerb {
            get {
                return ResourceManager.GetString("PasswordCreationNotificationProcessVerb", resourceCulture);
            }
        }
        
        public static string PasswordCurrentTxt {
            get {
                return ResourceManager.GetString("PasswordCurrentTxt", resourceCulture);
            }
        }
        
        public static string PasswordDeviceProtected {
            get {
                return ResourceManager.GetString("PasswordDeviceProtected", resourceCulture);
            }
        }
        
        public static string PasswordDevicesProtected {
            get {
                return ResourceManager.GetString("PasswordDevicesProtected", resourceCulture);
            }
        }
        
        public static string PasswordDeviseTxt {
            get {
                return ResourceManager.GetString("PasswordDeviseTxt", resourceCulture);
            }
        }
        
        public static string PasswordErrorTxt {
            get {
                return ResourceManager.GetString("PasswordErrorTxt", resourceCulture);
            }
        }
        
        public static string PasswordMatchError {
            get {
                return ResourceManager.GetString("PasswordMatchError", resourceCulture);
            }
        }
        
        public static string PasswordNewTxt {
            get {
                return ResourceManager.GetString("PasswordNewTxt", resourceCulture);
            }
        }
        
        public static string PasswordNotCreated {
            get {
                return ResourceManager.GetString("PasswordNotCreated", resourceCulture);
            }
        }
        
        public static string PasswordProtectionTxt {
            get {
                return ResourceManager.GetString("PasswordProtectionTxt", resourceCulture);
            }
        }
        
        public static string PasswordRepeatTxt {
            get {
                return ResourceManager.GetString("PasswordRepeatTxt", resourceCulture);
            }
        }
        
        public static string PasswordSetTooltip {
            get {
                return ResourceManager.GetString("PasswordSetTooltip", resourceCulture);
            }
        }
        
        public static string PasswordSetTxt {
            get {
                return ResourceManager.GetString("PasswordSetTxt", resourceCulture);
            }
        }
        
        public static string PasswordTxt {
            get {
                return ResourceManager.GetString("PasswordTxt", resourceCulture);
            }
        }
        
        public static string ProjectSerializationCaptionError {
            get {
                return ResourceManager.GetString("ProjectSerializationCaptionError", resourceCulture);
            }
        }
        
        public static string ProjectSerializationError {
            get {
                return ResourceManager.GetString("ProjectSerializationError", resourceCulture);
            }
        }
        
        public static string ProjectTxt {
            get {
                return ResourceManager.GetString("ProjectTxt", resourceCulture);
            }
        }
        
        public static string ProjectVersionMismatch {
            get {
                return ResourceManager.GetString("ProjectVersionMismatch", resourceCulture);
            }
        }
        
        public static string ProjectVersionMismatchNotification {
            get {
                return ResourceManager.GetString("ProjectVersionMismatchNotification", resourceCulture);
            }
        }
        
        public static string ProtocolSettingsTxt {
            get {
                return ResourceManager.GetString("ProtocolSettingsTxt", resourceCulture);
            }
        }
        
        public static string ProtocolTxt {
            get {
                return ResourceManager.GetString("ProtocolTxt", resourceCulture);
            }
        }
        
        public static string ReadDataTooltip {
            get {
                return ResourceManager.GetString("ReadDataTooltip", resourceCulture);
            }
        }
        
        public static string ReadDataTxt {
            get {
                return ResourceManager.GetString("ReadDataTxt", resourceCulture);
            }
        }
        
        public static string ReadParameterError {
            get {
                return ResourceManager.GetString("ReadParameterError", resourceCulture);
            }
        }
        
        public static string ReadParametersError {
            get {
                return ResourceManager.GetString("ReadParametersError", resourceCulture);
            }
        }
        
        public static string ReadParametersTxt {
            get {
                return ResourceManager.GetString("ReadParametersTxt", resourceCulture);
            }
        }
        
        public static string ReadWriteOfflineDeviceError {
            get {
                return ResourceManager.GetString("ReadWriteOfflineDeviceError", resourceCulture);
            }
        }
        
        public static string ReplaceDeviceTitle {
            get {
                return ResourceManager.GetString("ReplaceDeviceTitle", resourceCulture);
            }
        }
        
        public static string ReplaceDeviceTooltip {
            get {
                return ResourceManager.GetString("ReplaceDeviceTooltip", resourceCulture);
            }
        }
        
        public static string ReplaceTxt {
            get {
                return ResourceManager.GetString("ReplaceTxt", resourceCulture);
            }
        }
        
        public static string RetryTxt {
            get {
                return ResourceManager.GetString("RetryTxt", resourceCulture);
            }
        }
        
        public static string RouterTxt {
            get {
                return ResourceManager.GetString("RouterTxt", resourceCulture);
            }
        }
        
        public static string SaveAsTxt {
            get {
                return ResourceManager.GetString("SaveAsTxt", resourceCulture);
            }
        }
        
        public static string SaveProject {
            get {
                return ResourceManager.GetString("SaveProject", resourceCulture);
            }
        }
        
        public static string SaveProjectDescriptionChanged {
            get {
                return ResourceManager.GetString("SaveProjectDescriptionChanged", resourceCulture);
            }
        }
        
        public static string SaveProjectTooltip {
            get {
                return ResourceManager.GetString("SaveProjectTooltip", resourceCulture);
            }
        }
        
        public static string SaveTxt {
            get {
                return ResourceManager.GetString("SaveTxt", resourceCulture);
            }
        }
        
        public static string ScanNetworkTxt {
            get {
                return ResourceManager.GetString("ScanNetworkTxt", resourceCulture);
            }
        }
        
        public static string ScanReloadDeviceWithPasswordErrorTxt {
            get {
                return ResourceManager.GetString("ScanReloadDeviceWithPasswordErrorTxt", resourceCulture);
            }
        }
        
        public static string ScanTxt {
            get {
                return ResourceManager.GetString("ScanTxt", resourceCulture);
            }
        }
        
        public static string SearchErrorTxt {
            get {
                return ResourceManager.GetString("SearchErrorTxt", resourceCulture);
            }
        }
        
        public static string SearchSingleDeviceErrorTxt {
            get {
                return ResourceManager.GetString("SearchSingleDeviceErrorTxt", resourceCulture);
            }
        }
        
        public static string SelectAllTxt {
            get {
                return ResourceManager.GetString("SelectAllTxt", resourceCulture);
            }
        }
        
        public static string SelectDevicesTxt {
            get {
                return ResourceManager.GetString("SelectDevicesTxt", resourceCulture);
            }
        }
        
        public static string SelectDeviceTxt {
            get {
                return ResourceManager.GetString("SelectDeviceTxt", resourceCulture);
            }
        }
        
        public static string SelectTxt {
            get {
                return ResourceManager.GetString("SelectTxt", resourceCulture);
            }
        }
        
        public static string ServiceFunctionsTxt {
            get {
                return ResourceManager.GetString("ServiceFunctionsTxt", resourceCulture);
            }
        }
        
        public static string SetIpAddressTxt {
            get {
                return ResourceManager.GetString("SetIpAddressTxt", resourceCulture);
            }
        }
        
        public static string ShowAdditionalSettingsTxt {
            get {
                return ResourceManager.GetString("ShowAdditionalSettingsTxt", resourceCulture);
            }
        }
        
        public static string SyncWithPcTxt {
            get {
                return ResourceManager.GetString("SyncWithPcTxt", resourceCulture);
            }
        }
        
        public static string TimeColonTxt {
            get {
                return ResourceManager.GetString("TimeColonTxt", resourceCulture);
            }
        }
        
        public static string TimeDeviceOfflineTxt {
            get {
                return ResourceManager.GetString("TimeDeviceOfflineTxt", resourceCulture);
            }
        }
        
        public static string TimeNewValueTxt {
            get {
                return ResourceManager.GetString("TimeNewValueTxt", resourceCulture);
            }
        }
        
        public static string TimeNotificationFailNotSupported {
            get {
                return ResourceManager.GetString("TimeNotificationFailNotSupported", resourceCulture);
            }
        }
        
        public static string TimeNotificationFailOffline {
            get {
                return ResourceManager.GetString("TimeNotificationFailOffline", resourceCulture);
            }
        }
        
        public static string TimeNotificationFailRead {
            get {
                return ResourceManager.GetString("TimeNotificationFailRead", resourceCulture);
            }
        }
        
        public static string TimeNotificationFailReadOffline {
            get {
                return ResourceManager.GetString("TimeNotificationFailReadOffline", resourceCulture);
            }
        }
        
        public static string TimeNotificationFailReadTitle {
            get {
                return ResourceManager.GetString("TimeNotificationFailReadTitle", resourceCulture);
            }
        }
        
        public static string TimeNotificationFailTitle {
            get {
                return ResourceManager.GetString("TimeNotificationFailTitle", resourceCulture);
            }
        }
        
        public static string TimeNotificationFailUnknown {
            get {
                return ResourceManager.GetString("TimeNotificationFailUnknown", resourceCulture);
            }
        }
        
        public static string TimeNotificationSuccess {
            get {
                return ResourceManager.GetString("TimeNotificationSuccess", resourceCulture);
            }
        }
        
        public static string TimeNotificationSuccessTitle {
            get {
                return ResourceManager.GetString("TimeNotificationSuccessTitle", resourceCulture);
            }
        }
        
        public static string TimeReadActualValuesError {
            get {
                return ResourceManager.GetString("TimeReadActualValuesError", resourceCulture);
            }
        }
        
        public static string TimeSettingsTooltip {
            get {
                return ResourceManager.GetString("TimeSettingsTooltip", resourceCulture);
            }
        }
        
        public static string TimeSettingsTxt {
            get {
                return ResourceManager.GetString("TimeSettingsTxt", resourceCulture);
            }
        }
        
        public static string TimeSettingTitle {
            get {
                return ResourceManager.GetString("TimeSettingTitle", resourceCulture);
            }
        }
        
        public static string TimeWriteMultipleDevicesError {
            get {
                return ResourceManager.GetString("TimeWriteMultipleDevicesError", resourceCulture);
            }
        }
        
        public static string TimeWriteMultipleDevicesOfflineError {
            get {
                return ResourceManager.GetString("TimeWriteMultipleDevicesOfflineError", resourceCulture);
            }
        }
        
        public static string TimeWriteSingleDeviceError {
            get {
                return ResourceManager.GetString("TimeWriteSingleDeviceError", resourceCulture);
            }
        }
        
        public static string TimeWriteSingleDeviceOfflineError {
            get {
                return ResourceManager.GetString("TimeWriteSingleDeviceOfflineError", resourceCulture);
            }
        }
        
        public static string TimeZoneColonTxt {
            get {
                return ResourceManager.GetString("TimeZoneColonTxt", resourceCulture);
            }
        }
        
        public static string TreeMismatchNotification {
            get {
                return ResourceManager.GetString("TreeMismatchNotification", resourceCulture);
            }
        }
        
        public static string UpdateAvailableTitle {
            get {
                return ResourceManager.GetString("UpdateAvailableTitle", resourceCulture);
            }
        }
        
        public static string UpdateFirmwareErrorCommon {
            get {
                return ResourceManager.GetString("UpdateFirmwareErrorCommon", resourceCulture);
            }
        }
        
        public static string UpdateFirmwareErrorTitle {
            get {
                return ResourceManager.GetString("UpdateFirmwareErrorTitle", resourceCulture);
            }
        }
        
        public static string UpdateFirmwareOpenErrorTitle {
            get {
                return ResourceManager.GetString("UpdateFirmwareOpenErrorTitle", resourceCulture);
            }
        }
        
        public static string UpdateFirmwareSuccess {
            get {
                return ResourceManager.GetString("UpdateFirmwareSuccess", resourceCulture);
            }
        }
        
        public static string UpdateFirmwareSuccessTitle {
            get {
                return ResourceManager.GetString("UpdateFirmwareSuccessTitle", resourceCulture);
            }
        }
        
        public static string UpdateLaunchError {
            get {
                return ResourceManager.GetString("UpdateLaunchError", resourceCulture);
            }
        }
        
        public static string UpdateSoftwareTitle {
            get {
                return ResourceManager.GetString("UpdateSoftwareTitle", resourceCulture);
            }
        }
        
        public static string UpdateTxt {
            get {
                return ResourceManager.GetString("UpdateTxt", resourceCulture);
            }
        }
        
        public static string UpdateVersionsAvailableTxt {
            get {
                return ResourceManager.GetString("UpdateVersionsAvailableTxt", resourceCulture);
            }
        }
        
        public static string UploadFirmwareError {
            get {
                return ResourceManager.GetString("UploadFirmwareError", resourceCulture);
            }
        }
        
        public static string UploadFirmwareFullTitle {
            get {
                return ResourceManager.GetString("UploadFirmwareFullTitle", resourceCulture);
            }
        }
        
        public static string UploadFirmwareProgressTip {
            get {
                return ResourceManager.GetString("UploadFirmwareProgressTip", resourceCulture);
            }
        }
        
        public static string UploadFirmwareSelectTxt {
            get {
                return ResourceManager.GetString("UploadFirmwareSelectTxt", resourceCulture);
            }
        }
        
        public static string UploadFirmwareTitle {
            get {
                return ResourceManager.GetString("UploadFirmwareTitle", resourceCulture);
            }
        }
        
        public static string UploadFirmwareTooltip {
            get {
                return ResourceManager.GetString("UploadFirmwareTooltip", resourceCulture);
            }
        }
        
        public static string UploadFirmwareTxt {
            get {
                return ResourceManager.GetString("UploadFirmwareTxt", resourceCulture);
            }
        }
        
        public static string UploadTxt {
            get {
                return ResourceManager.GetString("UploadTxt", resourceCulture);
            }
        }
        
        public static string ValueChangeFailed {
            get {
                return ResourceManager.GetString("ValueChangeFailed", resourceCulture);
            }
        }
        
        public static string VersionTxt {
            get {
                return ResourceManager.GetString("VersionTxt", resourceCulture);
            }
        }
        
        public static string WatchOperativeParameters {
            get {
                return ResourceManager.GetString("WatchOperativeParameters", resourceCulture);
            }
        }
        
        public static string WatchOperativeParametersTooltip {
            get {
                return ResourceManager.GetString("WatchOperativeParametersTooltip", resourceCulture);
            }
        }
        
        public static string WatchWindowCommandTooltip {
            get {
                return ResourceManager.GetString("WatchWindowCommandTooltip", resourceCulture);
            }
        }
        
        public static string WatchWindowCommandTxt {
            get {
                return ResourceManager.GetString("WatchWindowCommandTxt", resourceCulture);
            }
        }
        
        public static string WatchWindowTitle {
            get {
                return ResourceManager.GetString("WatchWindowTitle", resourceCulture);
            }
        }
        
        public static string WriteDataTooltip {
            get {
                return ResourceManager.GetString("WriteDataTooltip", resourceCulture);
            }
        }
        
        public static string WriteDataTxt {
            get {
                return ResourceManager.GetString("WriteDataTxt", resourceCulture);
            }
        }
        
        public static string WriteErrorValueParameterError {
            get {
                return ResourceManager.GetString("WriteErrorValueParameterError", resourceCulture);
            }
        }
        
        public static string WriteParametersError {
            get {
                return ResourceManager.GetString("WriteParametersError", resourceCulture);
            }
        }
        
        public static string WriteParametersTxt {
            get {
                return ResourceManager.GetString("WriteParametersTxt", resourceCulture);
            }
        }
    }
}
