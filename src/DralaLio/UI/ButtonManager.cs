/*
 * Toggles a serialized set of buttons together and, on enabling, moves UI selection to one chosen
 * button. Selection is set on EventSystem.current and also on the event system found in Awake, and
 * selectedButton must be assigned before EnableButtons runs.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace DralaLio.UI
{
    public class ButtonManager : MonoBehaviour
    {
        [SerializeField] private List<Button> buttons;
        [SerializeField] private Button selectedButton;

        [SerializeField] private EventSystem rewired;
        void Awake()
        {
            // Overwrites any value set in the Inspector, and stays null when the scene has no
            // EventSystem.
            rewired = FindObjectOfType<EventSystem>();
        }

        public void DisableButtons()
        {
            for (int i = 0; i < buttons.Count; i++)
            {
                buttons[i].enabled = false;
            }
        }
        
        public void EnableButtons()
        {
            for (int i = 0; i < buttons.Count; i++)
            {
                buttons[i].enabled = true;
            }

            var eventSystem = EventSystem.current;
            // Clearing the selection first makes the re-selection fire its select event even if
            // the button was already selected.
            eventSystem.SetSelectedGameObject(null);
            eventSystem.SetSelectedGameObject(selectedButton.gameObject);

            selectedButton.Select();
            
            if (rewired != null)
            {
                rewired.firstSelectedGameObject = selectedButton.gameObject;
                rewired.SetSelectedGameObject(selectedButton.gameObject);
            }
        }
    }
}
