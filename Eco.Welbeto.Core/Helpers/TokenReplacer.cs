using Eco.Gameplay.Players;

namespace Eco.Welbeto.Helpers
{
    /// <summary>
    /// Tokens that texts written by admins may hold, replaced for the user who reads them.
    /// </summary>
    public static class TokenReplacer
    {
        /// <summary>The text with {username} replaced by the user's name.</summary>
        public static string ReplaceTokens(string text, User user) => text?.Replace("{username}", user?.Name, StringComparison.OrdinalIgnoreCase);
    }
}
