/*
 * Checks that the first access server level's cycle starts at the unpacker maximum with zero
 * decrypter effort, shortens with effort, and approaches but stays near the minimum.
 */
using Xunit;

public class AccessServerRulesTests
{
    [Fact]
    public void FirstLevelCycleShortensFromMaxTowardMinWithDecrypterEffort()
    {
        AccessServerLevelConfig config = Constants.accessServerLevelConfigs[0][0];

        Assert.Equal(Constants.UNPACKER_CYCLE_LENGTH_MAX, PropLogic.calculateAccessServerCycleLength(config, 0));
        Assert.Equal(30600, PropLogic.calculateAccessServerCycleLength(config, 50));
        Assert.True(PropLogic.calculateAccessServerCycleLength(config, 100000) < Constants.UNPACKER_CYCLE_LENGTH_MIN + 100);
    }
}
