// Stand-in of Eco server namespaces that WelbetoToolbox's Clean Server imports and calls nothing in.
namespace Eco.Core.Utils.Threading { internal static partial class Namespace { } }
namespace Eco.Gameplay.Blocks { internal static partial class Namespace { } }
namespace Eco.Gameplay.Components { internal static partial class Namespace { } }
namespace Eco.Gameplay.Minimap { internal static partial class Namespace { } }
namespace Eco.Gameplay.Pipes.Gases { internal static partial class Namespace { } }
namespace Eco.Gameplay.Pipes.LiquidComponents { internal static partial class Namespace { } }
namespace Eco.Gameplay.Pipes.Liquids { internal static partial class Namespace { } }
namespace Eco.Gameplay.Systems.Messaging.Chat.Notifications { internal static partial class Namespace { } }
namespace Eco.Gameplay.Systems.Tooltip { internal static partial class Namespace { } }
namespace Eco.Shared.Services { internal static partial class Namespace { } }
namespace Eco.Simulation.Agents { internal static partial class Namespace { } }
namespace Eco.Simulation.Time { internal static partial class Namespace { } }
namespace Eco.Simulation.World { internal static partial class Namespace { } }
