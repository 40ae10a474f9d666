namespace Eco.Welbeto.Helpers
{
    /// <summary>
    /// Debugging helpers; the modules import it with <c>using static</c>.
    /// </summary>
    public static partial class Debug
    {
    }
}
