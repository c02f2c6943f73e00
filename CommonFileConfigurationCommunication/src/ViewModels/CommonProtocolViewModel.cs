/*
 * Holds the search for a device: the configuration chosen, its Modbus address and four serial line
 * settings, each offered as numbered choices with a default. The constructor sets the defaults
 * (address 1, 9600 baud, no parity, 8 data bits, one stop bit). Parity and stop bits are keyed by
 * the integer values of their System.IO.Ports enums, so a selected number casts straight back to
 * the enum.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO.Ports;
using System.Linq;
using CommonFileConfigurationCommunication.Properties;
using CommunicationsUiControls.ViewModels;

namespace CommonFileConfigurationCommunication.ViewModels
{
    /// <summary>
    /// The configuration chosen and the line settings of the device to find; made by ViewModelSource,
    /// whose subclass makes the virtual properties notify.
    /// </summary>
    public class CommonProtocolViewModel
    {
        public CommonProtocolViewModel()
        {
            DeviceConfigs = new ObservableCollection<DeviceConfigurationViewModel>();
            DeviceAddress = 1;
            // Each speed is its own key and shows as its decimal text, so key 9600 reads "9600";
            // the default 9600 is one of the offered keys.
            SpeedSettings = new ConnectionSetting(Resources.Speed,
                new[] { 2400, 4800, 9600, 14400, 19200, 38400, 57600, 115200 }.ToDictionary(speed => speed, speed => speed.ToString()), 9600);
            ParitySettings = new ConnectionSetting(Resources.Parity, new Dictionary<int, string>
            {
                { (int)Parity.None, Resources.NoParity },
                { (int)Parity.Odd, Resources.OddParity },
                { (int)Parity.Even, Resources.EvenParity },
                { (int)Parity.Mark, Resources.MarkerParity },
                { (int)Parity.Space, Resources.SpaceParity }
            }, (int)Parity.None);
            // Only 7 and 8 data bits are offered.
            DataBitsSettings = new ConnectionSetting(Resources.DataBits, new Dictionary<int, string> { { 7, "7" }, { 8, "8" } }, 8);
            // StopBits.None is not among the keys, so it cannot be chosen here.
            StopBitSettings = new ConnectionSetting(Resources.StopBits, new Dictionary<int, string>
            {
                { (int)StopBits.One, "1" },
                { (int)StopBits.OnePointFive, "1.5" },
                { (int)StopBits.Two, "2" }
            }, (int)StopBits.One);
        }

        public virtual ObservableCollection<DeviceConfigurationViewModel> DeviceConfigs { get; protected set; }

        public virtual DeviceConfigurationViewModel SelectedConfiguration { get; set; }

        public virtual int DeviceAddress { get; set; }

        public ConnectionSetting SpeedSettings { get; }

        /// <summary>
        /// Values are those of System.IO.Ports.Parity.
        /// </summary>
        public ConnectionSetting ParitySettings { get; }

        public ConnectionSetting DataBitsSettings { get; }

        /// <summary>
        /// Values are those of System.IO.Ports.StopBits.
        /// </summary>
        public ConnectionSetting StopBitSettings { get; }
    }

    /// <summary>
    /// One line setting: the values offered, by number, with the text shown for each.
    /// </summary>
    public class ConnectionSetting
    {
        /// <summary>
        /// selectedValue is taken as it is, without checking that it is a key of values.
        /// </summary>
        public ConnectionSetting(string title, IReadOnlyDictionary<int, string> values, int selectedValue)
        {
            Title = title;
            Values = values;
            SelectedValue = selectedValue;
        }

        public string Title { get; }

        public IReadOnlyDictionary<int, string> Values { get; }

        /// <summary>
        /// Nullable so that no choice can be shown, though the constructor always sets one.
        /// </summary>
        public int? SelectedValue { get; set; }
    }
}
