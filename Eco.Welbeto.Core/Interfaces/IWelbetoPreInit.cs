namespace Eco.Welbeto.Interfaces
{
    /// <summary>
    /// Called by the Core before the modules are initialized.
    /// </summary>
    public interface IWelbetoPreInit
    {
        /// <summary>
        /// Module state must not be assumed ready here.
        /// </summary>
        void OnPreInit();
    }
}
