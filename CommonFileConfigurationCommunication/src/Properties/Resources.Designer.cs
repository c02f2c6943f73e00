namespace CommonFileConfigurationCommunication.Properties {
    /// <summary>
    ///   Класс ресурса со строгой типизацией для поиска локализованных строк и пр.
    /// </summary>
    // Этот класс создан автоматически с помощью StronglyTypedResourceBuilder
    // с помощью такого средства, как ResGen или Visual Studio.
    // Чтобы добавить или удалить член, измените файл .ResX и снова запустите ResGen
    // с параметром /str или перестройте свой проект VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        /// <summary>
        ///   Возвращает кэшированный экземпляр ResourceManager, использованный этим классом.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("CommonFileConfigurationCommunication.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Перезаписывает свойство CurrentUICulture текущего потока для всех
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
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Адрес.
        /// </summary>
        public static string Address {
            get {
                return ResourceManager.GetString("Address", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Hex Адрес.
        /// </summary>
        public static string AddressHex {
            get {
                return ResourceManager.GetString("AddressHex", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Длина в адрессах.
        /// </summary>
        public static string AddressLength {
            get {
                return ResourceManager.GetString("AddressLength", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Обратный порядок байт.
        /// </summary>
        public static string BigEndianByte {
            get {
                return ResourceManager.GetString("BigEndianByte", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Обратный порядок слов.
        /// </summary>
        public static string BigEndianWord {
            get {
                return ResourceManager.GetString("BigEndianWord", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Порядок байт.
        /// </summary>
        public static string ByteOrder {
            get {
                return ResourceManager.GetString("ByteOrder", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка построения каталога. Каталог не создан.
        /// </summary>
        public static string CatalogConstructionError {
            get {
                return ResourceManager.GetString("CatalogConstructionError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Категория.
        /// </summary>
        public static string Category {
            get {
                return ResourceManager.GetString("Category", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Кол-во ячеек.
        /// </summary>
        public static string CellCount {
            get {
                return ResourceManager.GetString("CellCount", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Совместное использование адресов обнаружено при поиске.
        /// </summary>
        public static string ConflictDetectOnSearch {
            get {
                return ResourceManager.GetString("ConflictDetectOnSearch", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Количество бит данных.
        /// </summary>
        public static string DataBits {
            get {
                return ResourceManager.GetString("DataBits", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Тип данных.
        /// </summary>
        public static string DataType {
            get {
                return ResourceManager.GetString("DataType", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Значение по-умолчанию.
        /// </summary>
        public static string DefaultValue {
            get {
                return ResourceManager.GetString("DefaultValue", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Обращение к устройству не удалось, устройство не в сети.
        /// </summary>
        public static string DeviceOfflineWarning {
            get {
                return ResourceManager.GetString("DeviceOfflineWarning", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Устройства.
        /// </summary>
        public static string Devices {
            get {
                return ResourceManager.GetString("Devices", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Четный.
        /// </summary>
        public static string EvenParity {
            get {
                return ResourceManager.GetString("EvenParity", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Группа.
        /// </summary>
        public static string Group {
            get {
                return ResourceManager.GetString("Group", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Насосные приборы.
        /// </summary>
        public static string GroupNameControllersPumps {
            get {
                return ResourceManager.GetString("GroupNameControllersPumps", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Системы управления.
        /// </summary>
        public static string GroupNameControllersSystems {
            get {
                return ResourceManager.GetString("GroupNameControllersSystems", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Каналы частоты.
        /// </summary>
        public static string GroupNameFrequency {
            get {
                return ResourceManager.GetString("GroupNameFrequency", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Каналы импульсного счетчика.
        /// </summary>
        public static string GroupNameImpulseCounter {
            get {
                return ResourceManager.GetString("GroupNameImpulseCounter", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Индикация.
        /// </summary>
        public static string GroupNameIndication {
            get {
                return ResourceManager.GetString("GroupNameIndication", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Измерители.
        /// </summary>
        public static string GroupNameMeasurers {
            get {
                return ResourceManager.GetString("GroupNameMeasurers", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Каналы измерителя.
        /// </summary>
        public static string GroupNameMeasurersCircuits {
            get {
                return ResourceManager.GetString("GroupNameMeasurersCircuits", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Модули аналоговых входов.
        /// </summary>
        public static string GroupNameModulesAI {
            get {
                return ResourceManager.GetString("GroupNameModulesAI", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Модули аналоговых выходов.
        /// </summary>
        public static string GroupNameModulesAO {
            get {
                return ResourceManager.GetString("GroupNameModulesAO", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Каналы модуля.
        /// </summary>
        public static string GroupNameModulesCircuits {
            get {
                return ResourceManager.GetString("GroupNameModulesCircuits", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Модули дискретного ввода.
        /// </summary>
        public static string GroupNameModulesDI {
            get {
                return ResourceManager.GetString("GroupNameModulesDI", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Модули универсальных входов/выходов.
        /// </summary>
        public static string GroupNameModulesDio {
            get {
                return ResourceManager.GetString("GroupNameModulesDio", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Модули дискретного вывода.
        /// </summary>
        public static string GroupNameModulesDO {
            get {
                return ResourceManager.GetString("GroupNameModulesDO", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Панели оператора.
        /// </summary>
        public static string GroupNamePanels {
            get {
                return ResourceManager.GetString("GroupNamePanels", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на ПИД-регуляторы.
        /// </summary>
        public static string GroupNamePid {
            get {
                return ResourceManager.GetString("GroupNamePid", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Программируемые реле.
        /// </summary>
        public static string GroupNameProgrammable {
            get {
                return ResourceManager.GetString("GroupNameProgrammable", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Регуляторы.
        /// </summary>
        public static string GroupNameRegulators {
            get {
                return ResourceManager.GetString("GroupNameRegulators", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Устройство.
        /// </summary>
        public static string GroupNameSensors {
            get {
                return ResourceManager.GetString("GroupNameSensors", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Каналы тахометра.
        /// </summary>
        public static string GroupNameTachometer {
            get {
                return ResourceManager.GetString("GroupNameTachometer", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Таймеры.
        /// </summary>
        public static string GroupNameTimers {
            get {
                return ResourceManager.GetString("GroupNameTimers", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Индекс канала.
        /// </summary>
        public static string IndexChanel {
            get {
                return ResourceManager.GetString("IndexChanel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Индекс параметра.
        /// </summary>
        public static string IndexParameter {
            get {
                return ResourceManager.GetString("IndexParameter", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Прямой порядок байт.
        /// </summary>
        public static string LittleEndianByte {
            get {
                return ResourceManager.GetString("LittleEndianByte", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Прямой порядок слов.
        /// </summary>
        public static string LittleEndianWord {
            get {
                return ResourceManager.GetString("LittleEndianWord", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Маркер четности.
        /// </summary>
        public static string MarkerParity {
            get {
                return ResourceManager.GetString("MarkerParity", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Максимальное значение.
        /// </summary>
        public static string MaxValue {
            get {
                return ResourceManager.GetString("MaxValue", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Минимальное значение.
        /// </summary>
        public static string MinValue {
            get {
                return ResourceManager.GetString("MinValue", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Modbus RTU.
        /// </summary>
        public static string ModbusRtu {
            get {
                return ResourceManager.GetString("ModbusRtu", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Имя.
        /// </summary>
        public static string Name {
            get {
                return ResourceManager.GetString("Name", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Нет данных.
        /// </summary>
        public static string NoData {
            get {
                return ResourceManager.GetString("NoData", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Отсутсвует.
        /// </summary>
        public static string NoParity {
            get {
                return ResourceManager.GetString("NoParity", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Нечетный.
        /// </summary>
        public static string OddParity {
            get {
                return ResourceManager.GetString("OddParity", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Параметр.
        /// </summary>
        public static string Parameter {
            get {
                return ResourceManager.GetString("Parameter", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка построения дерева для устройства. Устройство не добавлено.
        /// </summary>
        public static string ParameterConstructionError {
            get {
                return ResourceManager.GetString("ParameterConstructionError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Контроль четности.
        /// </summary>
        public static string Parity {
            get {
                return ResourceManager.GetString("Parity", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Для некоторых устройств частичное чтение параметров невозможно.
        /// </summary>
        public static string PartialReadFailOnSearch {
            get {
                return ResourceManager.GetString("PartialReadFailOnSearch", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Протокол.
        /// </summary>
        public static string Protocol {
            get {
                return ResourceManager.GetString("Protocol", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Функция чтения.
        /// </summary>
        public static string ReadFunction {
            get {
                return ResourceManager.GetString("ReadFunction", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Размер (в байтах).
        /// </summary>
        public static string SizeByte {
            get {
                return ResourceManager.GetString("SizeByte", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Фиксированный.
        /// </summary>
        public static string SpaceParity {
            get {
                return ResourceManager.GetString("SpaceParity", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Скорость.
        /// </summary>
        public static string Speed {
            get {
                return ResourceManager.GetString("Speed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Количество стоп-бит.
        /// </summary>
        public static string StopBits {
            get {
                return ResourceManager.GetString("StopBits", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Суффикс.
        /// </summary>
        public static string Suffix {
            get {
                return ResourceManager.GetString("Suffix", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка обращения к устройству {0}.
        /// </summary>
        public static string TreeConstructionGeneralError {
            get {
                return ResourceManager.GetString("TreeConstructionGeneralError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Неизвестная ошибка.
        /// </summary>
        public static string UnknownError {
            get {
                return ResourceManager.GetString("UnknownError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Порядок слов.
        /// </summary>
        public static string WordOrder {
            get {
                return ResourceManager.GetString("WordOrder", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Функция записи.
        /// </summary>
        public static string WriteFunction {
            get {
                return ResourceManager.GetString("WriteFunction", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка обращения к устройству {0},адрес {1}.
        /// </summary>
        public static string WrongAddress {
            get {
                return ResourceManager.GetString("WrongAddress", resourceCulture);
            }
        }
    }
}
