/*
 * Tests the /food commands an admin, Ann, and RCON use on Bob's food tastes. Taste names must be
 * one of Horrible, Bad, Ok, Good or Delicious. Favourite and worst foods can only be changed by
 * their own commands, and a favourite cannot be the worst food. Replacing either gives the old
 * food a random taste. Each result is matched in chat, with links for Ann and plain text for RCON.
 * "taste" steps mark a food as discovered.
 */
using Xunit;

namespace Welbeto.Tests.PlayerManager
{
    public class FoodTests : PlayerManagerTest
    {
        private const string Ann = "join Ann admin";
        private const string Conf = "[Ann] chat: " + Tb;

        [Fact]
        public void ChangeTasteRefusesFavouriteAndWorst()
        {
            using var server = new Server();
            // Favorite is refused as a taste value and Yummy is unknown. Bread is refused because
            // it is one of Bob's two special foods; the next test shows it as his favourite at
            // start.
            var output = server.Run(Ann, "join Bob", "say Ann /food-ChangeTaste Bob, Fried Fish, Favorite", "say Ann /food-ChangeTaste Bob, Fried Fish, Yummy",
                "say Ann /food-ChangeTaste Bob, Bread, Good", "say Ann /food-ChangeTaste Bob, Fried Fish, Delicious", "rcon /food-ChangeTaste Bob, Berries, bad",
                "say Ann /food-Check Bob, Fried Fish", "rcon /food-Check Bob, Berries", "say Ann /food-Check Bob, Meat Stew", "say Ann /food-Check Bob, Pizza", "taste Bob Bread discovered", "say Ann /food-Check Bob");
            Assert.Contains("[Ann] error: Command /food-ChangeTaste failed: Do not use Worst, Favorite, to set favorite or worst food, use appropriate command.", output);
            Assert.Contains("[Ann] error: Taste value is wrong, pick one of these: Horrible, Bad, Ok, Good, Delicious", output);
            Assert.Contains("[Ann] error: Command /food-ChangeTaste failed: Selected food is either user's favourite or worst food, please use appropriate commands to change these.", output);
            Assert.Contains(Conf + "Taste for <link>Fried Fish</link> was set to Delicious, for user <link=\"User:Bob\">Bob</link>.", output);
            Assert.Contains("[RCON] chat: Taste for Berries was set to bad, for user Bob.", output);
            Assert.Contains(Conf + "<link=\"User:Bob\">Bob</link> finds <link>Fried Fish</link> to have Delicious taste.", output);
            // RCON echoes the typed value "bad", but the check reports it as Bad.
            Assert.Contains("[RCON] chat: Bob finds Berries to have Bad taste.", output);
            Assert.Contains(Conf + "<link=\"User:Bob\">Bob</link> haven't tried <link>Meat Stew</link> yet, they don't know how it tastes.", output);
            Assert.Contains("[Ann] error: Nothing named Pizza was found.", output);
            // Without a food name the check reports the favourite and worst foods, with Bread now
            // discovered.
            Assert.Contains("<link>Bread</link>. It is discovered by them.", output);
        }

        [Fact]
        public void SetFavoriteAndWorstThenCheck()
        {
            using var server = new Server();
            var output = server.Run(Ann, "join Bob", "say Ann /food-Check Bob", "say Ann /food-SetFavorite Bob, Berries", "say Ann /food-SetFavorite Bob, Vegetable Soup",
                "say Ann /food-SetFavorite Bob, Meat Stew", "say Ann /food-SetWorst Bob, Meat Stew", "rcon /food-SetWorst Bob, Fried Fish", "rcon /food-Check Bob", "say Ann /food-Check Bob, Bread",
                "taste Bob MeatStew discovered", "taste Bob FriedFish discovered", "rcon /food-SetFavorite Bob, Bread", "say Ann /food-SetFavorite Bob, Meat Stew",
                "say Ann /food-SetWorst Bob, Vegetable Soup", "say Ann /food-SetWorst Bob, Fried Fish", "say Ann /food-Check Bob");
            Assert.Contains(Conf + "Favorite food for <link=\"User:Bob\">Bob</link> is <link>Bread</link>. It is undiscovered by them.", output);
            Assert.Contains(Conf + "Worst food for <link=\"User:Bob\">Bob</link> is <link>Vegetable Soup</link>. It is undiscovered by them.", output);
            // One of the favourite candidates is refused for being under 300 calories or 15
            // nutrients.
            Assert.Contains("[Ann] error: Command /food-SetFavorite failed: Your server settings require that food has at least 300 calories and 15 nutrients", output);
            Assert.Contains("[Ann] error: Command /food-SetFavorite failed: This food item is already this user's worst food.", output);
            Assert.Contains(Conf + "Favorite food for <link=\"User:Bob\">Bob</link> was set to <link>Meat Stew</link>.", output);
            // Only the start of the line is matched because the new taste is random.
            Assert.Contains(Conf + "Tastiness of old Favorite food <link>Bread</link> was changed to a random value of", output);
            Assert.Contains("[Ann] error: Command /food-SetWorst failed: This food item is this user's favorite food.", output);
            Assert.Contains("[RCON] chat: Worst food for Bob was set to Fried Fish.", output);
            Assert.Contains("[RCON] chat: Favorite food for Bob is Meat Stew. It is undiscovered by them.", output);
            // Bread's taste after its random change is not fixed, so only the prefix is checked.
            Assert.Contains(Conf + "<link=\"User:Bob\">Bob</link> finds <link>Bread</link> to have ", output);
            Assert.Contains("[RCON] chat: Tastiness of old worst food Vegetable Soup was changed", output);
            Assert.Contains("[RCON] chat: Tastiness of old Favorite food Meat Stew was changed", output);
            Assert.Contains(Conf + "Favorite food for <link=\"User:Bob\">Bob</link> is <link>Meat Stew</link>. It is discovered by them.", output);
            // The final check shows Meat Stew and Fried Fish back in place, both discovered
            // through the earlier "taste" steps.
            Assert.Contains(Conf + "Worst food for <link=\"User:Bob\">Bob</link> is <link>Fried Fish</link>. It is discovered by them.", output);
        }
    }
}
