using System.Linq;
using Rewired;
using Xunit;

// Controller reconnection by ControllerDisconnectHandler, through the start's scene.
public class ControllerReconnectionTests
{
    /// <summary>
    /// True when the player with that id has the joystick with that id among its controllers.
    /// </summary>
    private static bool Holds(int player, int joystick) => ReInput.players.GetPlayer(player).controllers.Controllers.Contains(ReInput.GetJoystick(joystick));

    [Fact]
    public void InAMatchALostJoystickComesBackOrAPressedUnusedOneReplacesIt()
    {
        Game game = Menus.OpenPlayerSelection();
        Menus.JoinAndReady(game, 2);
        Menus.JoinAndReady(game, 0);
        game.Run("hold 2 ButtonA 1.5");
        game.Wait(3);
        game.Press(2, "ButtonA");
        game.Wait(2);
        Assert.NotNull(MatchInfoHolder.Instance.GetMatchInfo());

        // Joystick 0 belongs to player 1, who joined second. Joystick 3 was never used, so holding
        // A on it hands it over.
        game.Run("unplug 0");
        game.Wait(1.5f);
        Assert.False(Holds(1, 0));
        game.Run("hold 3 ButtonA 0.2");
        game.Wait(0.5f);
        Assert.True(Holds(1, 3));

        game.Run("unplug 2");
        game.Wait(1.5f);
        game.Run("plug 2");
        game.Wait(0.5f);
        Assert.True(Holds(0, 2));
    }

    [Fact]
    public void InTheMenuUnpluggedJoysticksGoBackToTheirOwnPlayers()
    {
        Game game = Menus.OpenMainMenu();
        game.Press(0, "ButtonA");
        game.Wait(1.5f);
        Assert.True(Holds(1, 0));

        // Unplugged as 2 then 0 and plugged back in the other order, each joystick still returns
        // to its own player.
        game.Run("unplug 2");
        game.Run("unplug 0");
        game.Wait(1.5f);
        game.Run("plug 0");
        game.Wait(1.5f);
        game.Run("plug 2");
        game.Wait(1.5f);
        Assert.True(Holds(1, 0));
        Assert.True(Holds(0, 2));
        Assert.False(Holds(0, 0));
    }
}
