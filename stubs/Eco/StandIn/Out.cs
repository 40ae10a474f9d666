// Stand-in only (no counterpart in the Eco server): what the server would show a player is written to
// standard output, one line each, naming who sees it.
namespace Eco.StandIn
{
    public static class Out
    {
        private static readonly object writeLock = new();

        /// <summary>Writes "[who] kind: text".</summary>
        public static void Show(string who, string kind, string text)
        {
            lock (writeLock) Console.WriteLine($"[{who}] {kind}: {text}");
        }
    }
}
