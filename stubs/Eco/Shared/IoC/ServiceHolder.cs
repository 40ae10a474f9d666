// Stand-in of the Eco server's service registry (Eco.Shared.IoC): one instance per service type.
namespace Eco.Shared.IoC
{
    public static partial class ServiceHolder<T>
    {
        public static T Obj { get; set; }
    }
}
