// Stand-in for Ninject's binding: what a service resolves to, in which scope, with which arguments and property values.
using System;
using System.Collections.Generic;
using Ninject.Activation;
using Ninject.Syntax;

namespace Ninject
{
    internal class Binding
    {
        /// <summary>
        /// The class built by constructor injection, unless Method is set.
        /// </summary>
        public Type Implementation;

        public Func<IContext, object> Method;

        public bool Singleton;

        /// <summary>
        /// The instance of a singleton binding, once made.
        /// </summary>
        public object Instance;

        public readonly Dictionary<Type, object> ConstructorArguments = new Dictionary<Type, object>();

        public readonly Dictionary<string, object> PropertyValues = new Dictionary<string, object>();
    }

    internal class Binding<T> : Binding, IBindingToSyntax<T>, IBindingInWithSyntax<T>
    {
        public Binding()
        {
            Implementation = typeof(T);
        }

        public IBindingInWithSyntax<T> To<TImplementation>() where TImplementation : T
        {
            Implementation = typeof(TImplementation);
            return this;
        }

        public IBindingInWithSyntax<T> ToSelf()
        {
            Implementation = typeof(T);
            return this;
        }

        public IBindingInWithSyntax<T> ToMethod(Func<IContext, T> method)
        {
            Method = context => method(context);
            return this;
        }

        public IBindingInWithSyntax<T> InSingletonScope()
        {
            Singleton = true;
            return this;
        }

        public IBindingInWithSyntax<T> WithConstructorArgument<TValue>(TValue value)
        {
            ConstructorArguments[typeof(TValue)] = value;
            return this;
        }

        public IBindingInWithSyntax<T> WithPropertyValue(string name, object value)
        {
            PropertyValues[name] = value;
            return this;
        }
    }
}
