using DralaLio;
using DralaLio.PlayerComponents;
using DralaLio.UI;
using UnityEngine;
using Rewired;

public class MenuControllerAssigner : MonoBehaviour
{
    private MainMenuUI mainMenuUI;

    void Awake()
    {
        // remove all joysticks from all players to avoid duplicating joysticks on scene clear
        foreach (Joystick joy in ReInput.controllers.Joysticks)
        {
            ReInput.controllers.RemoveJoystickFromAllPlayers(joy);
        }
    }
    
    void Start()
    {
        mainMenuUI = MainMenuUI.Instance;
    }

    void Update()
    {
        if (!ReInput.isReady) return;
        AssignJoysticksToPlayers();
    }

    void AssignJoysticksToPlayers()
    {
        // Check all the joysticks to see if any of them have any button down
        foreach (Joystick joy in ReInput.controllers.Joysticks)
        {
            if (!ReInput.controllers.IsControllerAssigned(joy.type, joy.id) && joy.GetAnyButtonDown())
            {
                if (mainMenuUI.CurrentScreen == MenuScreen.Intro)
                {
                    mainMenuUI.PlayHideIntro();
                }
                // joy is not assigned to a player and a button was pressed
                Player player = FindPlayerWithoutJoystick();
                if (player == null) return;
                player.controllers.AddController(joy, false);
            }
        }

        if (DoAllPlayersHaveJoysticks())
        {
            Rewired.ReInput.configuration.autoAssignJoysticks = true;
            this.enabled = false;
        }
    }

    public Player FindPlayerWithoutJoystick()
    {
        var players = ReInput.players.Players;
        for (int i = 0; i < players.Count; i++)
        {
            if (players[i].controllers.joystickCount <= 0) return players[i];
        }
        return null;
    }

    bool DoAllPlayersHaveJoysticks()
    {
        return FindPlayerWithoutJoystick() == null;
    }
}
