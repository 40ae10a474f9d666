// Replacement of EM Framework mod namespaces that WelbetoToolbox imports and calls nothing in: each holds only an
// empty marker class so that the imports resolve.
namespace Eco.EM.Framework.Data { internal static partial class Namespace { } }
namespace Eco.EM.Framework.Logging { internal static class Namespace { } }
namespace Eco.EM.Framework.Resolvers { internal static class Namespace { } }
