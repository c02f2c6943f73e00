// Stand-in for Ninject's activation context, handed to ToMethod bindings.
namespace Ninject.Activation
{
    public interface IContext
    {
        IKernel Kernel { get; }
    }
}
