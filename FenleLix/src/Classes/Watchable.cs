/*
 * Wraps a configuration Parameter as a watch item. Each read of Value builds a fresh IValue
 * through the factory. Assigning Value only stores it in ValueToWrite and leaves the parameter
 * untouched. Read and write rights come from the parameter's access rights, and both require
 * communication parameters. Changes to the parameter's value and to ErrorMessage raise
 * PropertyChanged so bound views refresh.
 */
using System;
using System.ComponentModel;
using Configurer.CommonObjects.ConfigurationClasses;
using Configurer.CommonObjects.ValueTypes;
using FenleLix.Factories;
using WatchCommonAccessLibrary;
using Attribute = Configurer.CommonObjects.ConfigurationClasses.Attribute;

namespace FenleLix.Classes {
    public class Watchable : IWatchable, INotifyPropertyChanged {
        private readonly Parameter _param;
        private readonly IWatchTypeValueFactory _factory;
        private string _errorMessage;

        public string Name => _param.Name;

        public string FullName => _param.FullName;
        public string Source { get; }
        public IValue Value {
            // Each get creates a new IValue from the parameter's current state, so two reads never
            // return the same instance.
            get { return _factory.CreateComplexValue(_param); }
            set { ValueToWrite = value; }
        }
        
        public bool CanRead { get; }
        public bool CanWrite { get; }
        public IValue ValueToWrite { get; private set; }

        public Guid Id { get; }
        public IWatchableCommunication Communication { get; }

        public string ErrorMessage {
            get { return _errorMessage; }
            set {
                // Assigning an equal message raises no notification.
                if (_errorMessage == value) {
                    return;
                }
                _errorMessage = value;
                OnPropertyChanged();
            }
        }

        public Parameter Parameter => _param;

        /// <summary>
        /// Picks a view template key. The BitMask, PhoneNumber and Hex views have fixed names. Any
        /// other view uses the parameter type name followed by "Template".
        /// </summary>
        public string DataTemplate {
            get {
                if(_param.DesiredView == ElementDesiredView.BitMask)
                return "BitMaskTemplate";

                if (_param.DesiredView == ElementDesiredView.PhoneNumber)
                    return "PhoneTemplate";

                if (_param.DesiredView == ElementDesiredView.Hex)
                    return "HexTemplate";


                return _param.ParameterType + "Template";

            }
        }

        public Watchable(Parameter param, string source, IWatchableCommunication communication, IWatchTypeValueFactory factory) {
            Source = source;
            Id = param.Id;
            _param = param;
            _factory = factory;
            Communication = communication;

            // Without communication parameters, neither reading nor writing is allowed, whatever
            // the access rights.
            CanRead = param.CommunicationParameters != null && (param.AccessRights == AccessRights.ReadOnly || param.AccessRights == AccessRights.ReadWrite);
            CanWrite = param.CommunicationParameters != null && (param.AccessRights == AccessRights.WriteOnly || param.AccessRights == AccessRights.ReadWrite);

            // This subscription lets the parameter reach this object for as long as the parameter
            // lives, and it is never removed.
            _param.ValueChanged += (sender, args) => OnPropertyChanged("Value");
        }



        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName = null) {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

    }
}
