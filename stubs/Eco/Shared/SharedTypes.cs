// Stand-in of the Eco server's named things (Eco.Shared.SharedTypes).
namespace Eco.Shared.SharedTypes
{
    public interface INamed
    {
        string MarkedUpName { get; }
    }
}
