// Stand-in of the Eco server's service registry (Eco.Shared.IoC): replacing a service.
namespace Eco.Shared.IoC
{
    public static partial class ServiceHolder<T>
    {
        /// <summary>Creates a <typeparamref name="TImpl"/> and makes it the service.</summary>
        public static void CreateAndReplace<TImpl>() where TImpl : T, new() => Obj = new TImpl();
    }
}
