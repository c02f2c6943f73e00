// Stand-in for the DevExpress MVVM/XAML surface used by the parts: the generated subclass behind ViewModelSource (Castle DynamicProxy).
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;
using Castle.DynamicProxy;
using DevExpress.Mvvm.DataAnnotations;

namespace DevExpress.Mvvm.POCO
{
    /// <summary>
    /// What ViewModelSource generates for one view model type, worked out once per type.
    /// </summary>
    internal sealed class PocoTypeInfo
    {
        private const BindingFlags Instance = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        private static readonly ProxyGenerator Generator = new ProxyGenerator();
        private static readonly Dictionary<Type, PocoTypeInfo> Infos = new Dictionary<Type, PocoTypeInfo>();

        private PocoTypeInfo(Type type)
        {
            var properties = type.GetProperties(Instance).GroupBy(p => p.Name).Select(g => g.First()).ToList();
            BindableProperties = properties.Where(IsBindable)
                .ToDictionary(p => p.GetSetMethod(true).Name, p => new BindableProperty(type, p));
            ServiceProperties = properties.Where(IsServiceProperty)
                .ToDictionary(p => p.GetGetMethod(true).Name, p => p.PropertyType);

            var interfaces = new List<Type>();
            AddInterface(interfaces, type, typeof(INotifyPropertyChanged));
            if (type.GetCustomAttribute<POCOViewModelAttribute>()?.ImplementINotifyPropertyChanging == true)
            {
                AddInterface(interfaces, type, typeof(INotifyPropertyChanging));
            }
            AddInterface(interfaces, type, typeof(ISupportParentViewModel));
            AddInterface(interfaces, type, typeof(ISupportServices));

            var intercepted = new HashSet<string>(BindableProperties.Keys.Concat(ServiceProperties.Keys));
            ProxyType = Generator.ProxyBuilder.CreateClassProxyType(type, interfaces.ToArray(),
                new ProxyGenerationOptions(new Hook(intercepted)));

            var commands = type.GetMethods(BindingFlags.Instance | BindingFlags.Public)
                .Where(m => IsCommandMethod(type, m))
                .Select(m => (PropertyDescriptor)new CommandDescriptor(ProxyType, m, type.GetMethod("Can" + m.Name, Instance, null, Type.EmptyTypes, null)))
                .ToList();
            if (commands.Count > 0)
            {
                // Here the {Name}Command properties exist only through the type descriptor, so
                // data binding sees them but reflection on the proxy type does not. DevExpress
                // emits them as real properties of the generated type.
                TypeDescriptor.AddProvider(new CommandsProvider(TypeDescriptor.GetProvider(ProxyType), commands), ProxyType);
            }
        }

        public Type ProxyType { get; }

        /// <summary>Keyed by setter name.</summary>
        public Dictionary<string, BindableProperty> BindableProperties { get; }

        /// <summary>Service type keyed by getter name.</summary>
        public Dictionary<string, Type> ServiceProperties { get; }

        public static PocoTypeInfo Get(Type type)
        {
            lock (Infos)
            {
                if (!Infos.TryGetValue(type, out var info))
                {
                    Infos[type] = info = new PocoTypeInfo(type);
                }

                return info;
            }
        }

        private static void AddInterface(List<Type> interfaces, Type type, Type @interface)
        {
            if (!@interface.IsAssignableFrom(type))
            {
                interfaces.Add(@interface);
            }
        }

        private static bool IsOverridable(MethodInfo method)
        {
            return method != null && method.IsVirtual && !method.IsFinal && (method.IsPublic || method.IsFamily || method.IsFamilyOrAssembly);
        }

        /// <summary>
        /// A virtual auto-implemented property with a setter a subclass can override.
        /// </summary>
        private static bool IsBindable(PropertyInfo property)
        {
            var getter = property.GetGetMethod(true);
            // No attributes are read here, so BindableProperty(false) cannot exclude a property
            // and custom callback names are ignored, unlike DevExpress.
            return getter != null && getter.IsDefined(typeof(CompilerGeneratedAttribute), false) && IsOverridable(property.GetSetMethod(true));
        }

        private static bool IsServiceProperty(PropertyInfo property)
        {
            return property.GetSetMethod(true) == null && IsOverridable(property.GetGetMethod(true))
                && property.PropertyType.IsInterface && property.Name.EndsWith("Service", StringComparison.Ordinal);
        }

        private static bool IsCommandMethod(Type type, MethodInfo method)
        {
            // Only public methods without parameters become commands in this stub, while
            // DevExpress POCO also makes a command for a public method with one parameter.
            return !method.IsSpecialName && !method.IsGenericMethodDefinition && method.DeclaringType != typeof(object)
                && method.GetParameters().Length == 0 && (method.ReturnType == typeof(void) || method.ReturnType == typeof(Task))
                && type.GetMember(method.Name + "Command", Instance).Length == 0;
        }

        private sealed class Hook : IProxyGenerationHook
        {
            private readonly HashSet<string> _intercepted;

            public Hook(HashSet<string> intercepted)
            {
                _intercepted = intercepted;
            }

            public void MethodsInspected()
            {
            }

            public void NonProxyableMemberNotification(Type type, MemberInfo memberInfo)
            {
            }

            public bool ShouldInterceptMethod(Type type, MethodInfo methodInfo)
            {
                return methodInfo.DeclaringType.IsInterface || _intercepted.Contains(methodInfo.Name);
            }
        }
    }

    internal sealed class BindableProperty
    {
        private const BindingFlags Instance = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        public BindableProperty(Type type, PropertyInfo property)
        {
            Property = property;
            Changing = FindCallback(type, "On" + property.Name + "Changing", property.PropertyType);
            Changed = FindCallback(type, "On" + property.Name + "Changed", property.PropertyType);
        }

        public PropertyInfo Property { get; }

        /// <summary>Called with the new value when it takes one.</summary>
        public MethodInfo Changing { get; }

        /// <summary>Called with the old value when it takes one.</summary>
        public MethodInfo Changed { get; }

        public static void Call(MethodInfo callback, object target, object value)
        {
            callback?.Invoke(target, BindingFlags.DoNotWrapExceptions, null,
                callback.GetParameters().Length == 1 ? new[] { value } : null, null);
        }

        private static MethodInfo FindCallback(Type type, string name, Type valueType)
        {
            var methods = type.GetMethods(Instance).Where(m => m.Name == name && m.ReturnType == typeof(void) && !m.IsGenericMethodDefinition).ToList();
            return methods.FirstOrDefault(m => m.GetParameters().Length == 1 && m.GetParameters()[0].ParameterType.IsAssignableFrom(valueType))
                   ?? methods.FirstOrDefault(m => m.GetParameters().Length == 0);
        }
    }

    /// <summary>
    /// The state and behaviour that the generated subclass adds to one view model instance.
    /// </summary>
    internal sealed class PocoInterceptor : IInterceptor
    {
        private readonly PocoTypeInfo _info;
        private readonly Dictionary<string, ICommand> _commands = new Dictionary<string, ICommand>();
        private PropertyChangedEventHandler _propertyChanged;
        private PropertyChangingEventHandler _propertyChanging;
        private object _parentViewModel;
        private IServiceContainer _serviceContainer;

        public PocoInterceptor(PocoTypeInfo info)
        {
            _info = info;
        }

        public static PocoInterceptor Of(object viewModel)
        {
            return (viewModel as IProxyTargetAccessor)?.GetInterceptors().OfType<PocoInterceptor>().FirstOrDefault();
        }

        public void RaisePropertyChanged(object proxy, string propertyName)
        {
            _propertyChanged?.Invoke(proxy, new PropertyChangedEventArgs(propertyName));
        }

        public ICommand GetCommand(CommandDescriptor descriptor, object proxy)
        {
            lock (_commands)
            {
                if (!_commands.TryGetValue(descriptor.Name, out var command))
                {
                    _commands[descriptor.Name] = command = descriptor.CreateCommand(proxy);
                }

                return command;
            }
        }

        public void Intercept(IInvocation invocation)
        {
            var method = invocation.Method;
            var proxy = invocation.Proxy;
            var isAdd = method.Name.StartsWith("add_", StringComparison.Ordinal);
            if (method.DeclaringType == typeof(INotifyPropertyChanged))
            {
                var handler = (PropertyChangedEventHandler)invocation.Arguments[0];
                _propertyChanged = isAdd ? _propertyChanged + handler : _propertyChanged - handler;
            }
            else if (method.DeclaringType == typeof(INotifyPropertyChanging))
            {
                var handler = (PropertyChangingEventHandler)invocation.Arguments[0];
                _propertyChanging = isAdd ? _propertyChanging + handler : _propertyChanging - handler;
            }
            else if (method.DeclaringType == typeof(ISupportParentViewModel))
            {
                if (method.Name == "get_ParentViewModel")
                {
                    invocation.ReturnValue = _parentViewModel;
                }
                else
                {
                    _parentViewModel = invocation.Arguments[0];
                }
            }
            else if (method.DeclaringType == typeof(ISupportServices))
            {
                invocation.ReturnValue = _serviceContainer ?? (_serviceContainer = new ServiceContainer(proxy));
            }
            else if (_info.ServiceProperties.TryGetValue(method.Name, out var serviceType))
            {
                invocation.ReturnValue = ((ISupportServices)proxy).ServiceContainer.GetService(serviceType, null, ServiceSearchMode.PreferLocal);
            }
            else if (_info.BindableProperties.TryGetValue(method.Name, out var property))
            {
                SetProperty(invocation, proxy, property);
            }
            else
            {
                invocation.Proceed();
            }
        }

        /// <summary>
        /// Setting an equal value does nothing.
        /// </summary>
        private void SetProperty(IInvocation invocation, object proxy, BindableProperty property)
        {
            var name = property.Property.Name;
            var oldValue = property.Property.GetValue(proxy);
            var newValue = invocation.Arguments[0];
            if (Equals(oldValue, newValue))
            {
                return;
            }

            BindableProperty.Call(property.Changing, proxy, newValue);
            _propertyChanging?.Invoke(proxy, new PropertyChangingEventArgs(name));
            invocation.Proceed();
            RaisePropertyChanged(proxy, name);
            BindableProperty.Call(property.Changed, proxy, oldValue);
        }
    }

    /// <summary>
    /// The {Name}Command of a POCO method, seen by data binding through the type descriptor of the
    /// generated type. Each instance gets its own command, made on first read.
    /// </summary>
    internal sealed class CommandDescriptor : PropertyDescriptor
    {
        private readonly Type _componentType;
        private readonly MethodInfo _execute;
        private readonly MethodInfo _canExecute;

        public CommandDescriptor(Type componentType, MethodInfo execute, MethodInfo canExecute)
            : base(execute.Name + "Command", null)
        {
            _componentType = componentType;
            _execute = execute;
            _canExecute = canExecute?.ReturnType == typeof(bool) ? canExecute : null;
        }

        public override Type ComponentType => _componentType;

        public override bool IsReadOnly => true;

        public override Type PropertyType => typeof(ICommand);

        public override object GetValue(object component)
        {
            return PocoInterceptor.Of(component).GetCommand(this, component);
        }

        public ICommand CreateCommand(object proxy)
        {
            var canExecute = _canExecute == null ? null : (Func<bool>)Delegate.CreateDelegate(typeof(Func<bool>), proxy, _canExecute);
            return _execute.ReturnType == typeof(Task)
                ? new AsyncCommand((Func<Task>)Delegate.CreateDelegate(typeof(Func<Task>), proxy, _execute), canExecute)
                : new DelegateCommand((Action)Delegate.CreateDelegate(typeof(Action), proxy, _execute), canExecute);
        }

        public override bool CanResetValue(object component)
        {
            return false;
        }

        public override void ResetValue(object component)
        {
        }

        public override void SetValue(object component, object value)
        {
            throw new NotSupportedException();
        }

        public override bool ShouldSerializeValue(object component)
        {
            return false;
        }
    }

    internal sealed class CommandsProvider : TypeDescriptionProvider
    {
        private readonly IReadOnlyList<PropertyDescriptor> _commands;

        public CommandsProvider(TypeDescriptionProvider parent, IReadOnlyList<PropertyDescriptor> commands)
            : base(parent)
        {
            _commands = commands;
        }

        public override ICustomTypeDescriptor GetTypeDescriptor(Type objectType, object instance)
        {
            return new Descriptor(base.GetTypeDescriptor(objectType, instance), _commands);
        }

        private sealed class Descriptor : CustomTypeDescriptor
        {
            private readonly IReadOnlyList<PropertyDescriptor> _commands;

            public Descriptor(ICustomTypeDescriptor parent, IReadOnlyList<PropertyDescriptor> commands)
                : base(parent)
            {
                _commands = commands;
            }

            public override PropertyDescriptorCollection GetProperties()
            {
                return WithCommands(base.GetProperties());
            }

            public override PropertyDescriptorCollection GetProperties(Attribute[] attributes)
            {
                return WithCommands(base.GetProperties(attributes));
            }

            private PropertyDescriptorCollection WithCommands(PropertyDescriptorCollection properties)
            {
                return new PropertyDescriptorCollection(properties.Cast<PropertyDescriptor>().Concat(_commands).ToArray(), true);
            }
        }
    }
}
