/*
 * Declares an internal Patches class that has no members.
 */
namespace Eco.Welbeto
{
    internal class Patches
    {
    }
}
