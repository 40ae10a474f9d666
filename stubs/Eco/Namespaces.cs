// Stand-in of namespaces of the Eco server that WelbetoToolbox imports and calls nothing in.
namespace Eco.Core.Controller { internal static partial class Namespace { } }
namespace Eco.Core.Utils.Logging { internal static partial class Namespace { } }
namespace Eco.Gameplay.Economy { internal static partial class Namespace { } }
namespace Eco.Gameplay.Systems.Tooltip { internal static partial class Namespace { } }
namespace Eco.Gameplay.Utils { internal static partial class Namespace { } }
namespace Eco.Shared.Pooling { internal static partial class Namespace { } }
namespace Eco.Shared.View { internal static partial class Namespace { } }
namespace Eco.Shared.Voxel { internal static partial class Namespace { } }
