// Stand-in for Ninject's binding syntax: the scope, constructor arguments and property values of a binding.
namespace Ninject.Syntax
{
    public interface IBindingInWithSyntax<T>
    {
        /// <summary>
        /// One instance of the binding per kernel.
        /// </summary>
        IBindingInWithSyntax<T> InSingletonScope();

        /// <summary>
        /// The value given to the constructor parameter of type TValue.
        /// </summary>
        IBindingInWithSyntax<T> WithConstructorArgument<TValue>(TValue value);

        /// <summary>
        /// The value set to the named property after construction.
        /// </summary>
        IBindingInWithSyntax<T> WithPropertyValue(string name, object value);
    }
}
