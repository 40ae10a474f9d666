// Stand-in of namespaces of the Eco server that WelbetoToolbox imports and calls nothing in.
namespace Eco.Shared.Math
{
    internal static partial class Namespace { }
}

namespace Eco.Shared.View
{
    internal static partial class Namespace { }
}

namespace Eco.Shared.Serialization
{
    internal static partial class Namespace { }
}

namespace Eco.Gameplay.Systems.Messaging.Chat.Channels
{
    internal static partial class Namespace { }
}
