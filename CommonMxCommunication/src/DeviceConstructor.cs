/*
 * Turns a deserialized device configuration tree into a Device made of nested parameter
 * catalogues, and reads current parameter values over Modbus. ConstructDevice stores the caller's
 * status list and optionally sets the session password. It then recursively builds catalogues from
 * the tree's folder nodes and parameters from its leaf nodes. Each node's modificators decide its
 * display name, element type, converter, default-value attribute, access rights and operative
 * flag. Problems that do not stop construction become warnings in the shared status list, while
 * other failures are recorded as errors and rethrown as ConvertingToConfigFormatException.
 * ReadParametersValue is static and is called afterwards on the finished device's parameters.
 */
namespace CommonMxCommunication
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Globalization;
    using System.Text;
    using System.Threading.Tasks;

    using CommonMxCommunication.Communications;
    using CommonMxCommunication.DeviceStructs;
    using CommonMxCommunication.Exceptions;
    using CommonMxCommunication.Factories;
    using CommonMxCommunication.Helpers;
    using CommonMxCommunication.Interfaces;
    using CommonMxCommunication.Properties;

    using Configurer.CommonObjects.ConfigurationClasses;
    using Configurer.CommonObjects.DeviceInfoClasses;
    using Configurer.CommonObjects.ProjectClasses;
    using Configurer.CommonObjects.Services;

    using Modbus.Device;

    using Jalmenex.Common.Tools.Crypto;
    using Jalmenex.Common.Tools.Logging;
    using TimeoutException = System.TimeoutException;
    using Attribute = Configurer.CommonObjects.ConfigurationClasses.Attribute;
    using ElementType = Configurer.CommonObjects.ConfigurationClasses.ElementType;

    /// <summary>
    /// Помощник создания устройства
    /// </summary>
    public class DeviceConstructor
    {
        /// <summary>
        /// Коллекция дополнительных статусов
        /// </summary>
        private List<AdditionalStatus> _additionalStatuses;

        #region Public Methods and Operators

        /// <summary>
        /// Создает устройство
        /// </summary>
        /// <param name="mxDevice">Облик устройства</param>
        /// <param name="communucation">Средства коммуникации</param>
        /// <param name="additionalStatuses">Дополнительные статусы</param>
        /// <param name="password">Пароль</param>
        /// <returns>устройство</returns>
        public Device ConstructDevice(MxProtocolDevice mxDevice, MxDeviceCommunication communucation, List<AdditionalStatus> additionalStatuses, string password)
        {
            // Kept in a field so CreateAttribute, deep inside the recursion, can append warnings
            // to this same list; CreateAttribute relies on this assignment having happened first.
            _additionalStatuses = additionalStatuses;
            var tree = mxDevice.ConfigurationTree;
            // Stays null when no password is given, so the Device then receives a null hash.
            object hash = null;
            if (!string.IsNullOrEmpty(password))
            {
                var cryptoService = new CryptoService();
                hash = cryptoService.GenerateHash(password);
                // The plain password is also handed to the communication's password service for
                // this session, alongside the hash kept in the Device.
                communucation.GetService<IPasswordService>().CurrentSessionPassword = password;
            }

            try
            {
                // Step -1 becomes 0 once CreateCatalogue increments it, so the root catalogue's
                // fallback name is "0". The resulting device is marked online.
                return new Device(CreateCatalogue(tree, -1, null), communucation, mxDevice.Name, _additionalStatuses, hash) { IsDeviceOnline = true };
            }
            catch (Exception ex)
            {
                // Failures not swallowed further down, for example from ConverterFactory or
                // ParameterFactory, end up here. The error status is added before rethrowing, so
                // the caller only needs to log ConvertingToConfigFormatException.
                additionalStatuses.Add(new AdditionalStatus(ErrorLevel.Error, Resources.ConvertingError));
                throw new ConvertingToConfigFormatException(Resources.ConvertingError, ex);
            }
        }

        #endregion

        /// <summary>
        /// Список модификаторов, подлежащих атрибутам
        /// </summary>
        private static readonly IReadOnlyList<int> ModificatorsToAttributes = new List<int> { ModificatorsValues.DefaultValue };

        #region Methods
        /// <summary>
        /// Reads each parameter's value from the device in list order and reports whether every
        /// readable parameter succeeded. An empty list, or one with no ParameterCommunication
        /// entries, yields true.
        /// </summary>
        public static async Task<bool> ReadParametersValue(IReadOnlyList<Parameter> parameters, ModbusMaster master, byte slaveAddress)
        {
            var isAllGood = true;

            foreach (var parameter in parameters)
            {
                // Parameters without Modbus communication data are skipped and do not affect the
                // result.
                if (!(parameter.CommunicationParameters is ParameterCommunication communication)) continue;

                // IOException and InvalidOperationException are rethrown at once, which ends the
                // loop; ReadConfigurationAsync reports both as a disconnection. Any other
                // exception fails only the current parameter.
                try
                {
                    // The parameter's current value is passed along with the master and slave
                    // address, and the value read back replaces it through UpdateValueFromDevice.
                    var val = await communication.ReadRegistry(master, slaveAddress, parameter.Value);
                    parameter.UpdateValueFromDevice(val);
                }
                catch (System.IO.IOException) { throw; }
                catch (InvalidOperationException) { throw; }
                catch (Exception ex)
                {
                    // The parameter is marked with an error status and the loop moves on, so one
                    // bad register does not stop the remaining parameters from being read.
                    parameter.Status = new ErrorStatus();
                    JalmenexLogging.LogErrorException(typeof(DeviceConstructor), nameof(DeviceConstructor.ReadParametersValue), communication.ToString(), ex);
                    isAllGood = false;
                }
            }
            // False if at least one parameter failed; ReadConfigurationAsync turns that into a
            // warning, not an error.
            return isAllGood;
        }

        /// <summary>
        /// Создает каталог
        /// </summary>
        /// <param name="node">Облик устройства</param>
        /// <param name="currentStep">Текущий шаг</param>
        /// <param name="parent">Родительский объект</param>
        /// <returns>Каталог параметров</returns>
        private ParameterCatalogue CreateCatalogue(Node node, int currentStep, ParameterCatalogue parent)
        {
            // currentStep counts depth: the root gets 0 and each subcatalogue gets its parent's
            // step plus one, so unnamed sibling folders share the same numeric name.
            currentStep++;
            // The catalogue is created before its children so that they can take it as their
            // parent.
            var catalogue = new ParameterCatalogue(GetName(node.Modificators, currentStep), new List<ParameterCatalogue>(), new List<Parameter>(), parent, node.Options, GetCatalogueAccessRights(node.Modificators), node.Index);

            // All folders are added before any parameter, whatever their order among the node's
            // children.
            foreach (var child in node.Children.Where(n => n.IsFolder))
            {
                catalogue.SubCatalogues.Add(this.CreateCatalogue(child, currentStep, catalogue));
            }

            // Parameters count siblings instead of depth. Example: a node with folders A and B and
            // leaves x and y, none of them named, gives A and B the name "1" at depth 1, while x
            // and y get "1" and "2" because CreateParameter increments its step first.
            var parameterStep = 0;
            foreach (var child in node.Children.Where(n => !n.IsFolder))
            {
                catalogue.Parameters.Add(this.CreateParameter(child, parameterStep, catalogue));
                parameterStep++;
            }

            return catalogue;
        }

        /// <summary>
        /// Создает параметр
        /// </summary>
        /// <param name="node">Узел облика</param>
        /// <param name="currentStep">Текущий шаг</param>
        /// <param name="parent">Родительский объект</param>
        /// <returns>Параметр</returns>
        /// <exception cref="InvalidOperationException">При ошибке создания конвертера</exception>
        private Parameter CreateParameter(Node node, int currentStep, ParameterCatalogue parent)
        {
            currentStep++;
            var modificators = node.Modificators;
            var deviceType = node.Property.ValueType;
            // The element type must be known before the converter is chosen, because
            // ConverterFactory picks the converter from it.
            var elementType = GetElementType(deviceType, modificators);
            var converter = ConverterFactory.GetConverter(elementType, node);

            // Only modificators whose header is listed in ModificatorsToAttributes (just the
            // default value) become attributes, converted with the parameter's own converter. Ones
            // that fail to convert come back as null and are dropped here.
            var attributes = modificators.Where(m => ModificatorsToAttributes.Any(val => val == m.Header))
                .Select(m => CreateAttribute(m, elementType, converter))
                .Where(a => a != null)
                .ToList();

            // The fallback name is the parameter's position among its non-folder siblings,
            // starting from 1.
            return ParameterFactory.GetParameter(
                GetName(modificators, currentStep), 
                elementType, 
                node, 
                attributes, 
                GetParameterAccessRights(modificators, node.Property), 
                converter, 
                CheckIsOperative(modificators), 
                parent,
                node.Options);
        }

        /// <summary>
        /// Проверяет операционный ли тэг
        /// </summary>
        /// <param name="modificators">Модификаторы</param>
        /// <returns>true - операционный, false - не операционный</returns>
        private bool CheckIsOperative(IEnumerable<NodeModificator> modificators)
        {
            // Operative means bit 0x20 is set in the first byte of the access-rights modificator;
            // a missing value gives false.
            var common = modificators.FirstOrDefault(mod => mod.Header == ModificatorsValues.AccessRights);
            if (common.Value != null && (common.Value[0] & 0x20) == 0x20) return true;
            return false;
        }

        /// <summary>
        /// Создает атрибут
        /// </summary>
        /// <param name="modificator">Модификатор</param>
        /// <param name="elementType">Тип элемента</param>
        /// <param name="conveter">Конвертор</param>
        /// <returns>Атрибут</returns>
        private Attribute CreateAttribute(NodeModificator modificator, ElementType elementType, IModbusValueConverter conveter)
        {
            // Any conversion failure becomes a warning in the status list of the current
            // ConstructDevice call and a null result, which CreateParameter filters out, so a bad
            // attribute does not stop the parameter from being built.
            try
            {
                var val = conveter.Convert(modificator.Value);
                // Attributes are always read-only; their element type comes from the modificator
                // itself, given the parameter's element type.
                return new Attribute(
                    ModificatorsValues.GetModificatorHumanReadableName(modificator.Header),
                    val,
                    AccessRights.ReadOnly,
                    modificator.GetElementType(elementType));
            }
            catch (Exception)
            {
                _additionalStatuses.Add(new AdditionalStatus(ErrorLevel.Warning, Resources.AttributeCreationError));
                return null;
            }
        }

        /// <summary>
        /// Опрделяет тип элемента
        /// </summary>
        /// <param name="deviceType">Тип устройства</param>
        /// <param name="modificators">Коллекция модификаторов</param>
        /// <returns>Тип элемента</returns>
        private ElementType GetElementType(ValueTypes deviceType, IEnumerable<NodeModificator> modificators)
        {
            // A header-9 modificator whose first byte is 4 (the IP address view) overrides the
            // property's value type with Ip.
            var modificator = modificators.FirstOrDefault(mod => mod.Header == ModificatorsValues.DesiredView);
            if (modificator.Value != null && modificator.Value[0] == 4)
            {
                return ElementType.Ip;
            }

            // Otherwise the element type follows from the property's value type.
            return deviceType.ToElementType();
        }

        /// <summary>
        /// Получает наименование элемента
        /// </summary>
        /// <param name="modificators">Коллекция модификаторов</param>
        /// <param name="currentStep">Текущий шаг</param>
        /// <returns>Наименование</returns>
        private string GetName(IEnumerable<NodeModificator> modificators, int currentStep)
        {
            // Each supported two-letter language code maps to its own name modificator header and
            // to the code page its bytes are stored in.
            var currentCulture = CultureInfo.CurrentCulture.TwoLetterISOLanguageName;
            // Unsupported languages and nodes without a name in that language both fall back to
            // the numeric step, for example "0" for the root catalogue.
            if (!SupportedLanguages.LanguageToModificator.ContainsKey(currentCulture)) return currentStep.ToString();
            var targetModificator = SupportedLanguages.LanguageToModificator[currentCulture];
            var name = modificators.FirstOrDefault(m => m.Header == targetModificator.Modificator);
            if (name.Value == null) return currentStep.ToString();
            // The raw modificator bytes are decoded with that language's code page.
            return Encoding.GetEncoding(targetModificator.TableCode).GetString(name.Value);
        }

        /// <summary>
        /// Получает права доступа на изменения параметра
        /// </summary>
        /// <param name="modificators">Модификаторы узла</param>
        /// <param name="property">Свойства узла</param>
        /// <returns>Права доступа на изменения параметра</returns>
        private static AccessRights GetParameterAccessRights(IEnumerable<NodeModificator> modificators, NodeProperty property)
        {
            // Materialized once because the modificators are searched up to three times below.
            var parameterModificators = modificators as NodeModificator[] ?? modificators.ToArray();
            var common = parameterModificators.FirstOrDefault(mod => mod.Header == ModificatorsValues.AccessRights);
            if (common.Value != null)
            {
                // Bit 0x4 is checked before bit 0x02, so a first byte of 0x06 gives
                // ReadWriteByPassword, while 0x02 alone gives ReadOnly.
                if ((common.Value[0] & 0x4) == 0x4)
                {
                    return AccessRights.ReadWriteByPassword;
                }

                if ((common.Value[0] & 0x02) != 0)
                {
                    // Нет прав на запись
                    return AccessRights.ReadOnly;
                }
            }

            // From here on, the access-rights modificator is either missing or has neither bit
            // set.
            if (property.IsWriteOnly)
            {
                return AccessRights.ReadOnly;
            }

            // Headers 3 and 12 are looked up by literal value; without header 3 the parameter
            // stays read-only.
            var flags = parameterModificators.FirstOrDefault(mod => mod.Header == 3);
            if (flags.Value == null)
            {
                // Расширенных флагов нет
                return AccessRights.ReadOnly;
            }

            // With header 3 present, header 12 decides the result: if it is missing, or bit 0x1 of
            // its first byte is clear, the result is Deny; otherwise it is ReadOnly.
            var flagsExt = parameterModificators.FirstOrDefault(mod => mod.Header == 12);
            if (flagsExt.Value == null)
            {
                // Расширенные флаги есть, но они не учитывают ReadOnly\ReadWrite
                return AccessRights.Deny;
            }

            // Расширенные флаги есть - они могут учитывать ReadOnly\ReadWrite
            if ((flagsExt.Value[0] & 0x1) != 0x1) return AccessRights.Deny;

            // Атрибут ReadOnly\ReadWrite задан(есть в устройстве), проверяем
            return AccessRights.ReadOnly;
        }

        /// <summary>
        /// Получает права доступа на изменения каталога
        /// </summary>
        /// <param name="modificators">Модификаторы узла</param>
        /// <returns>Права доступа на изменения каталога</returns>
        private static AccessRights GetCatalogueAccessRights(IEnumerable<NodeModificator> modificators)
        {
            // Catalogues look only at bit 0x4 of the access-rights modificator. A first byte of
            // 0x06 gives ReadWriteByPassword, but 0x02, which makes a parameter read-only, leaves
            // the catalogue at Deny.
            var common = modificators as NodeModificator[] ?? modificators.ToArray();
            // The property pattern also checks that Value is non-null before indexing into it.
            if (common.FirstOrDefault(
                mod => mod.Header == ModificatorsValues.AccessRights) is { Value: { } values } && (values[0] & 0x4) == 0x4)
            {
                return AccessRights.ReadWriteByPassword;
            }

            // По умолчанию доступ к записи запрещен
            return AccessRights.Deny;
        }
        #endregion
    }
}
