// Stand-in for Ninject's module interface: a set of bindings loaded into a kernel.
namespace Ninject.Modules
{
    public interface INinjectModule
    {
        void OnLoad(IKernel kernel);
    }
}
