// Stand-in for Ninject's kernel interface: declares bindings and resolves services through them.
using System;
using System.Collections.Generic;
using Ninject.Syntax;

namespace Ninject
{
    public interface IKernel
    {
        IBindingToSyntax<T> Bind<T>();

        /// <summary>
        /// Resolves one instance of the service; throws when the service can't be resolved.
        /// </summary>
        object Get(Type service);

        /// <summary>
        /// Resolves one instance per binding of the service; empty when it has none and can't bind to itself.
        /// </summary>
        IEnumerable<object> GetAll(Type service);
    }
}
