/*
 * Holds two nested enums in CoreConfig: login/logout event kinds and Steam or SlgId user ID kinds.
 */
using Eco.Core.Utils;
using Eco.EM.Framework.Resolvers;

namespace Eco.Welbeto
{
    public class CoreConfig
    {
        public enum LogEventType
        {
            Login,
            Logout,
        }

        public enum UserIdType
        {
            Steam,
            SlgId,
        }
    }
}
