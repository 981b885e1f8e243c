using System;
using System.Collections.Generic;
using UnityEngine;

// Drives the start's scene as a player would, and keeps what the game logs.
public static class Menus
{
    /// <summary>
    /// The title waits 1 s, then A on controller 2 leaves it; the 1.5 s wait lets the menu open.
    /// </summary>
    public static Game OpenMainMenu(bool joiningScreen = false)
    {
        Game game = Game.Start(joiningScreen);
        game.Wait(1);
        game.Press(2, "ButtonA");
        game.Wait(1.5f);
        return game;
    }

    // The Play button (or the Single button) of the main menu, then player selection.
    public static Game OpenPlayerSelection(bool singlePlayer = false)
    {
        Game game = OpenMainMenu();
        if (singlePlayer)
        {
            // One step down moves the selection from Play to Single.
            game.Press(2, "UIVertical", -1);
        }
        game.Press(2, "ButtonA");
        game.Wait(1);
        return game;
    }

    // A player joins with A, then goes through colour and the three skin parts to ready.
    public static void JoinAndReady(Game game, int joystick)
    {
        game.Press(joystick, "ButtonA");
        game.Wait(1.5f);
        // Four A presses: colour, then the three skin parts.
        for (int i = 0; i < 4; i++)
        {
            game.Press(joystick, "ButtonA");
        }
    }
}

// What the game logs while it is kept.
public class LogLines : List<string>, IDisposable
{
    public LogLines()
    {
        // Adds every logged line from now on; Dispose must run, or later tests' lines keep landing
        // in this list.
        Debug.Logged += Add;
    }

    public void Dispose()
    {
        Debug.Logged -= Add;
    }
}
