/*
 * Checks the shortest path through the menu: 40 old coins show in the menu and carry over to the
 * garage's coin label after Play.
 */
using UnityEngine;
using Xunit;

public class StartTests
{
    [Fact]
    public void MenuLoadsAndPlayReachesTheGarage()
    {
        var game = World.Menu(cash: 40);
        Assert.True(World.Active("MenuScreen"));
        Assert.Equal(40, game.COIN.Value);
        World.Run("click Play", "wait 1");
        Assert.True(World.Active("GarageScreen"));
        Assert.False(World.Active("MenuScreen"));
        Assert.Equal("40", World.Text("coinGarage"));
    }
}
