// Stand-in of namespaces of the Eco server that WelbetoToolbox imports and calls nothing in.
namespace Eco.Core.Systems { internal static partial class Namespace { } }
namespace Eco.Gameplay.Utils { internal static partial class Namespace { } }
namespace Eco.Shared.Serialization { internal static partial class Namespace { } }
namespace Eco.Shared.Voxel { internal static partial class Namespace { } }
