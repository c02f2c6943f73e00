// Stand-in for Ninject's binding syntax: what a service is bound to.
using System;
using Ninject.Activation;

namespace Ninject.Syntax
{
    public interface IBindingToSyntax<T>
    {
        IBindingInWithSyntax<T> To<TImplementation>() where TImplementation : T;

        IBindingInWithSyntax<T> ToSelf();

        IBindingInWithSyntax<T> ToMethod(Func<IContext, T> method);
    }
}
