// Stand-in for Ninject's standard kernel: loads modules and builds services by constructor injection.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Ninject.Activation;
using Ninject.Modules;
using Ninject.Syntax;

namespace Ninject
{
    /// <summary>
    /// A service resolves by its binding or, with none, by itself if it is a concrete class (a new
    /// instance each time). A class is built with its public constructor of most parameters that
    /// can all be resolved: by a constructor argument of the binding, by a binding, or by a concrete
    /// class (not string) that can itself be built; an unresolvable parameter with a default value
    /// takes it.
    /// </summary>
    public class StandardKernel : IKernel
    {
        private readonly Dictionary<Type, List<Binding>> _bindings = new Dictionary<Type, List<Binding>>();

        public StandardKernel(params INinjectModule[] modules)
        {
            foreach (var module in modules)
            {
                module.OnLoad(this);
            }
        }

        public IBindingToSyntax<T> Bind<T>()
        {
            if (!_bindings.TryGetValue(typeof(T), out var list))
            {
                _bindings[typeof(T)] = list = new List<Binding>();
            }

            var binding = new Binding<T>();
            list.Add(binding);
            return binding;
        }

        public object Get(Type service)
        {
            return Resolve(service, new HashSet<Type>());
        }

        public IEnumerable<object> GetAll(Type service)
        {
            if (_bindings.TryGetValue(service, out var list))
            {
                return list.Select(binding => Activate(binding, new HashSet<Type>())).ToList();
            }

            return CanSelfBind(service) ? new[] { Get(service) } : new object[0];
        }

        /// <param name="path">The classes being built on the way to this one, against circular dependencies.</param>
        private object Resolve(Type service, HashSet<Type> path)
        {
            if (_bindings.TryGetValue(service, out var list))
            {
                // With several bindings for one service this takes the first. Ninject's Get throws
                // an ActivationException when more than one binding matches.
                return Activate(list[0], path);
            }

            if (CanSelfBind(service))
            {
                return Build(service, null, path);
            }

            // Ninject reports a failed resolution as ActivationException. This stub throws
            // InvalidOperationException, both here and in Build.
            throw new InvalidOperationException($"No binding for {service}, and it is not a concrete class.");
        }

        private object Activate(Binding binding, HashSet<Type> path)
        {
            if (!binding.Singleton)
            {
                return Create(binding, path);
            }

            lock (binding)
            {
                return binding.Instance ??= Create(binding, path);
            }
        }

        private object Create(Binding binding, HashSet<Type> path)
        {
            var instance = binding.Method != null ? binding.Method(new Context(this)) : Build(binding.Implementation, binding, path);
            foreach (var property in binding.PropertyValues)
            {
                instance.GetType().GetProperty(property.Key).SetValue(instance, property.Value);
            }

            return instance;
        }

        private object Build(Type type, Binding binding, HashSet<Type> path)
        {
            if (!path.Add(type))
            {
                throw new InvalidOperationException($"Circular dependency on {type}.");
            }

            try
            {
                // A constructor marked [Inject] gets no preference here. Ninject picks such a
                // constructor before counting parameters.
                foreach (var constructor in Constructors(type))
                {
                    var parameters = constructor.GetParameters();
                    if (parameters.All(parameter => CanResolve(parameter, binding, path)))
                    {
                        var arguments = parameters.Select(parameter => ResolveParameter(parameter, binding, path)).ToArray();
                        return constructor.Invoke(BindingFlags.DoNotWrapExceptions, null, arguments, null);
                    }
                }

                throw new InvalidOperationException($"{type} has no public constructor whose parameters can all be resolved.");
            }
            finally
            {
                path.Remove(type);
            }
        }

        private bool CanBuild(Type type, HashSet<Type> path)
        {
            if (!path.Add(type))
            {
                return false;
            }

            try
            {
                return Constructors(type).Any(constructor => constructor.GetParameters().All(parameter => CanResolve(parameter, null, path)));
            }
            finally
            {
                path.Remove(type);
            }
        }

        private bool CanResolve(ParameterInfo parameter, Binding binding, HashSet<Type> path)
        {
            var type = parameter.ParameterType;
            return (binding != null && binding.ConstructorArguments.ContainsKey(type))
                || _bindings.ContainsKey(type)
                || (CanSelfBind(type) && CanBuild(type, path))
                || parameter.HasDefaultValue;
        }

        private object ResolveParameter(ParameterInfo parameter, Binding binding, HashSet<Type> path)
        {
            var type = parameter.ParameterType;
            if (binding != null && binding.ConstructorArguments.TryGetValue(type, out var value))
            {
                return value;
            }

            if (_bindings.ContainsKey(type) || (CanSelfBind(type) && CanBuild(type, path)))
            {
                return Resolve(type, path);
            }

            return parameter.DefaultValue;
        }

        private static IEnumerable<ConstructorInfo> Constructors(Type type)
        {
            return type.GetConstructors().OrderByDescending(constructor => constructor.GetParameters().Length);
        }

        private static bool CanSelfBind(Type type)
        {
            return type.IsClass && !type.IsAbstract && type != typeof(string) && !type.ContainsGenericParameters;
        }

        private class Context : IContext
        {
            public Context(IKernel kernel)
            {
                Kernel = kernel;
            }

            public IKernel Kernel { get; }
        }
    }
}
