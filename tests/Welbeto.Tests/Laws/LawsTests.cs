/*
 * Runs a Server script and checks the laws actions it performs. Each test matches the player's
 * result line and the [laws] line. That line lists the action's fields, the settlements it is
 * scoped to and whether it can be prevented.
 */
using Xunit;

namespace Welbeto.Tests.Laws
{
    public class LawsTests
    {
        [Fact]
        public void FirstJoinPerformsFirstLoginForAllSettlementsPreventableOnlyByWorldSetting()
        {
            using var server = new Server();
            // Bob joins before preventlogin is set, so his first login cannot be prevented. Cid
            // joins afterwards and his can. The scopes hold both settlements even though neither
            // player is a citizen.
            var output = server.Run("settlement Town", "settlement Village", "join Bob", "preventlogin yes", "join Cid");
            Assert.Contains("[Bob] FirstLoginSettlementsAction: allowed", output);
            Assert.Contains("[laws] FirstLoginSettlementsAction: Citizen=Bob, ActionLocation=(10, 60, 10); scopes: Town, Village; can be prevented: no: Cannot prevent login in this world due to world settings.", output);
            Assert.Contains("[laws] FirstLoginSettlementsAction: Citizen=Cid, ActionLocation=(10, 60, 10); scopes: Town, Village; can be prevented: yes", output);
        }

        [Fact]
        public void EatingPerformsFoodConsumedForTheEatersSettlements()
        {
            using var server = new Server();
            // Bob is a citizen of Town only, so the food action is scoped to Town alone.
            var output = server.Run("settlement Town", "settlement Village", "join Bob", "citizen Bob Town", "eat Bob Bread");
            Assert.Contains("[Bob] FoodConsumedAction: allowed", output);
            Assert.Contains("[laws] FoodConsumedAction: FoodItem=BreadItem, Eater=Bob, Citizen=Bob, ActionLocation=(10, 60, 10), AccessNeeded=None; scopes: Town; can be prevented: no", output);
        }
    }
}
