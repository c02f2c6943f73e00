// Stand-in for Ninject's resolution extensions: the generic Get.
namespace Ninject
{
    public static class ResolutionExtensions
    {
        public static T Get<T>(this IKernel kernel)
        {
            return (T)kernel.Get(typeof(T));
        }
    }
}
