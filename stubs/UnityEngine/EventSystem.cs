// Stand-in for UnityEngine.EventSystems with Rewired's UI input module: the selection, ISelectHandler, and each frame
// Rewired player 0's "UIVertical" moves the selection, "UIHorizontal" moves a selected slider and "ButtonA" clicks the selected button.
using System.Linq;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public class BaseEventData
    {
    }

    public interface ISelectHandler
    {
        void OnSelect(BaseEventData eventData);
    }

    public class EventSystem : Behaviour
    {
        private GameObject selected;
        private bool verticalHeld;
        private bool horizontalHeld;

        public static EventSystem current { get; set; }
        /// <summary>
        /// Nothing here ever selects this object. Unity's EventSystem selects it on startup.
        /// </summary>
        public GameObject firstSelectedGameObject;
        public bool sendNavigationEvents = true;

        public GameObject currentSelectedGameObject => selected;

        private void OnEnable()
        {
            current = this;
        }

        public void SetSelectedGameObject(GameObject selectedObject)
        {
            if (selected == selectedObject)
            {
                return;
            }
            selected = selectedObject;
            if (selectedObject == null)
            {
                return;
            }
            BaseEventData data = new BaseEventData();
            foreach (ISelectHandler handler in selectedObject.GetComponents<ISelectHandler>())
            {
                handler.OnSelect(data);
            }
        }

        private void Update()
        {
            if (!sendNavigationEvents)
            {
                return;
            }
            Rewired.Player player = Rewired.ReInput.players.GetPlayer(0);
            float vertical = player.GetAxis("UIVertical");
            if (vertical != 0 && !verticalHeld)
            {
                Navigate(vertical > 0 ? -1 : 1);
            }
            verticalHeld = vertical != 0;

            float horizontal = player.GetAxis("UIHorizontal");
            if (horizontal != 0 && !horizontalHeld && selected != null && selected.GetComponent<Slider>() is Slider slider && slider.IsNavigable())
            {
                slider.Move(horizontal > 0 ? 1 : -1);
            }
            horizontalHeld = horizontal != 0;

            if (player.GetButtonDown("ButtonA") && selected != null && selected.GetComponent<Button>() is Button button && button.isActiveAndEnabled && button.interactable)
            {
                button.onClick.Invoke();
            }
        }

        private void Navigate(int step)
        {
            // Selection steps through selectables in hierarchy order rather than by on-screen
            // direction. Nothing moves while nothing is selected or at either end of the list.
            Selectable[] candidates = GameObject.AllInHierarchy().SelectMany(go => go.components.OfType<Selectable>()).Where(s => s.IsNavigable()).ToArray();
            int index = selected == null ? -1 : System.Array.FindIndex(candidates, s => s.gameObject == selected);
            int next = index + step;
            if (index >= 0 && next >= 0 && next < candidates.Length)
            {
                SetSelectedGameObject(candidates[next].gameObject);
            }
        }
    }
}
