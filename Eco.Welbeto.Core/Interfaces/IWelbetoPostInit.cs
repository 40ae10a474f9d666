namespace Eco.Welbeto.Interfaces
{
    /// <summary>
    /// Called by the Core once every plug-in is initialized.
    /// </summary>
    public interface IWelbetoPostInit
    {
        /// <summary>
        /// Implementations may rely on every plug-in having finished initializing.
        /// </summary>
        void OnPostInit();
    }
}
