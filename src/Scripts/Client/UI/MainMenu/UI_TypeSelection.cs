/*
 * Switches the main menu to the local, matchmaking or single player screen through JoiningScreen.
 * Each switch stores the focused button and then clears focus, so Show(true) can put focus back on
 * that button when the panel returns.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

/// <summary>
/// Controls the main buttons to start a game.
/// </summary>
public class UI_TypeSelection : MonoBehaviour
{
    [SerializeField]
    GameObject panel;
    [SerializeField]
    GameObject typeSelectionMainButton;
    [SerializeField]
    JoiningScreen joiningScreen;


    // Start is called before the first frame update
    void Start()
    {
        // The JoiningScreen singleton replaces whatever was assigned in the inspector.
        joiningScreen = JoiningScreen.Instance;
    }

    public void GoToPlayerSelectionButton()
    {
        joiningScreen.GoToScreen(JoiningScreen.MainMenuScreen.PlayerSelection);
        // Stored before focus is cleared, so Show can restore it later.
        typeSelectionMainButton = EventSystem.current.currentSelectedGameObject;
        EventSystem.current.SetSelectedGameObject(null);
        DralaLio.UI.JoinScreenUIManager.Instance.SetLocalJoinScreen();
    }

    public void GoToPlayerMatchMakingButton()
    {
        joiningScreen.GoToScreen(JoiningScreen.MainMenuScreen.MatchMaking);
        typeSelectionMainButton = EventSystem.current.currentSelectedGameObject;
        EventSystem.current.SetSelectedGameObject(null);
    }
    public void GoToPlayeSinglePlayerSelectionButton()
    {
        StartCoroutine(GoToPlayerSelection());
    }

    /// <summary>
    /// The switch waits until the end of the current frame before changing screens and storing
    /// focus.
    /// </summary>
    IEnumerator GoToPlayerSelection()
    {
        yield return new WaitForEndOfFrame();

        joiningScreen.GoToScreen(JoiningScreen.MainMenuScreen.SinglePlayerSelection);
        typeSelectionMainButton = EventSystem.current.currentSelectedGameObject;
        EventSystem.current.SetSelectedGameObject(null);
    }

    public void Show(bool state)
    {
        panel.SetActive(state);

        if (state)
        {
            // Navigation events are turned on before focus goes back to the remembered button.
            EventSystem.current.sendNavigationEvents = true;
            EventSystem.current.SetSelectedGameObject(typeSelectionMainButton);
        }
    }
}
