// Stand-in of Eco server namespaces that the Player Manager imports and calls nothing in: each holds only an
// empty marker class so that the imports resolve.

namespace Eco.Core.Serialization
{
    internal static partial class Namespace { }
}

namespace Eco.Core.Utils.Logging
{
    internal static partial class Namespace { }
}

namespace Eco.Gameplay.Civics.Laws
{
    internal static partial class Namespace { }
}

namespace Eco.Gameplay.Economy
{
    internal static partial class Namespace { }
}

namespace Eco.Gameplay.Food
{
    internal static partial class Namespace { }
}

namespace Eco.Gameplay.GameActions
{
    internal static partial class Namespace { }
}

namespace Eco.Gameplay.Housing
{
    internal static partial class Namespace { }
}

namespace Eco.Gameplay.Pipes
{
    internal static partial class Namespace { }
}

namespace Eco.Gameplay.Pipes.LiquidComponents
{
    internal static partial class Namespace { }
}

namespace Eco.Gameplay.Placement
{
    internal static partial class Namespace { }
}

namespace Eco.Gameplay.Players.PlayerFood.MVC
{
    internal static partial class Namespace { }
}

namespace Eco.Gameplay.Plugins.PersistentData
{
    internal static partial class Namespace { }
}

namespace Eco.Gameplay.Property
{
    internal static partial class Namespace { }
}

namespace Eco.Gameplay.StatusBars
{
    internal static partial class Namespace { }
}

namespace Eco.Gameplay.Systems.Chat.Channels
{
    internal static partial class Namespace { }
}

namespace Eco.Gameplay.Systems.Messaging.Chat.Channels
{
    internal static partial class Namespace { }
}

namespace Eco.Gameplay.Utils
{
    internal static partial class Namespace { }
}

namespace Eco.Gameplay.Vehicles
{
    internal static partial class Namespace { }
}

namespace Eco.Gameplay.World
{
    internal static partial class Namespace { }
}

namespace Eco.Gameplay.World.EcoLog
{
    internal static partial class Namespace { }
}

namespace Eco.Moderation
{
    internal static partial class Namespace { }
}

namespace Eco.Shared.Serialization
{
    internal static partial class Namespace { }
}

namespace Eco.Shared.Services
{
    internal static partial class Namespace { }
}

namespace Eco.Shared.SharedTypes
{
    internal static partial class Namespace { }
}

namespace Eco.Shared.View
{
    internal static partial class Namespace { }
}

namespace Eco.Shared.Voxel
{
    internal static partial class Namespace { }
}

namespace Eco.Simulation.Agents
{
    internal static partial class Namespace { }
}

namespace Eco.Simulation.Time
{
    internal static partial class Namespace { }
}
