namespace Eco.Welbeto.Helpers
{
    /// <summary>
    /// Helpers on players' roles; imported by the modules, no member used yet.
    /// </summary>
    public static partial class Roles
    {
    }
}
