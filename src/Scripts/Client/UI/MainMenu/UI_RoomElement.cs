/*
 * Shows one listed room: its ID label, one slot button per entry in Slots created under
 * buttonsParent, and an outline that Select turns on for the highlighted room.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Holds the information about a room element in the UI.
/// </summary>
public class UI_RoomElement : MonoBehaviour
{
    [SerializeField]
    Text roomIdText;
    [SerializeField]
    RectTransform buttonsParent;
    [SerializeField]
    UI_RoomElementButton roomElementButton;
    [SerializeField]
    Outline outile;

    /// <summary>
    /// Kept so UIRoomsManager can read the room ID of the highlighted entry.
    /// </summary>
    public CustomRoom roomInfo;
    public void Init(CustomRoom customRoom)
    {
        this.roomInfo = customRoom;
        roomIdText.text = customRoom.RoomID.ToString();

        for (int i = 0; i < customRoom.Slots.Length; i++)
        {
            var button = Instantiate(roomElementButton, buttonsParent);
            button.Init(customRoom.RoomID, customRoom.Slots[i]);
        }

    }

    public void Select(bool selected)
    {
        outile.enabled = selected;
    }
}
