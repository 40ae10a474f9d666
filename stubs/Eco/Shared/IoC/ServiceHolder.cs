// Stand-in of the Eco server's service registry (Eco.Shared.IoC): one instance per service type, which can be replaced.
namespace Eco.Shared.IoC
{
    public static partial class ServiceHolder<T>
    {
        public static T Obj { get; set; }

        /// <summary>Creates a <typeparamref name="TImpl"/> and makes it the service.</summary>
        public static void CreateAndReplace<TImpl>() where TImpl : T, new() => Obj = new TImpl();
    }
}
