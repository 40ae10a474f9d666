// Stand-in of the Eco server's chat (Eco.Gameplay.Systems.Chat, Eco.Gameplay.Systems.Messaging.Chat.Commands): who
// typed a command, and the chat command attributes.
namespace Eco.Gameplay.Systems.Chat
{
    /// <summary>Who typed a command: a user, or the server's RCON console.</summary>
    public interface IChatClient
    {
        string Name { get; }
        void MsgLocStr(string text);
        void ErrorLocStr(string text);
    }
}

namespace Eco.Gameplay.Systems.Messaging.Chat.Commands
{
    public enum ChatAuthorizationLevel { User, Reviewer, Admin }

    [AttributeUsage(AttributeTargets.Class)]
    public class ChatCommandHandlerAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Method)]
    public class ChatCommandAttribute : Attribute
    {
        public ChatCommandAttribute(string helpText, ChatAuthorizationLevel level = ChatAuthorizationLevel.User) { HelpText = helpText; Level = level; }
        public ChatCommandAttribute(string helpText, string shortCut, ChatAuthorizationLevel level = ChatAuthorizationLevel.User) { HelpText = helpText; ShortCut = shortCut; Level = level; }
        public string HelpText { get; }
        public string ShortCut { get; }
        public ChatAuthorizationLevel Level { get; }
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class ChatSubCommandAttribute : Attribute
    {
        public ChatSubCommandAttribute(string parent, string helpText, string shortCut, ChatAuthorizationLevel level = ChatAuthorizationLevel.User)
        { Parent = parent; HelpText = helpText; ShortCut = shortCut; Level = level; }
        public string Parent { get; }
        public string HelpText { get; }
        public string ShortCut { get; }
        public ChatAuthorizationLevel Level { get; }
    }
}
