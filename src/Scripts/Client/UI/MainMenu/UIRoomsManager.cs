/*
 * Drives the room list screen as a small state machine: while browsing, A creates a room with the
 * count from UIRoomCreation, B leaves the online section, and up, down and Y pick and join a
 * listed room; once joined, B quits the room. PlayerInRoom switches the state and the visible
 * buttons. UpdateRoomsState rebuilds the list from the rooms it is given and finds the selection
 * again by room ID. selectedRoomIndex and selectedRoomId are shared by Update, UpdateSelectedRoom
 * and UpdateRoomsState, with -1 and 0 meaning that no room is selected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;

/// <summary>
/// Manages the UI screen where the user can decide what room to join, or to create a new one.
/// </summary>
public class UIRoomsManager : MonoBehaviour
{
    private enum UIRoomState
    {
        None,
        RoomCreation,
        RoomJoined,
    }

    [SerializeField]
    GameObject createRoomButton;
    [SerializeField]
    GameObject exitScreenButton;
    [SerializeField]
    GameObject exitRoomButton;

    [SerializeField]
    UI_RoomElement roomElement;
    [SerializeField]
    RectTransform roomElementsParent;

    List<UI_RoomElement> roomElements=new List<UI_RoomElement>();

    [SerializeField]
    private UIRoomCreation UIRoomCreation;

    UIRoomState state;
    MenuInputManager input;

    /// <summary>
    /// With -1, the first Up press selects index 0 instead of moving.
    /// </summary>
    private int selectedRoomIndex = -1;
    private UIOnlineManager onlineManager;
    private ClientMM clientMM;

    void Start()
    {
        input = MenuInputManager.Instance;
        onlineManager = UIOnlineManager.Instance;
        clientMM = ClientMM.Instance;

    }

    /// <summary>
    /// Joining also hides the creation panel; leaving returns to None, not to RoomCreation.
    /// </summary>
    public void PlayerInRoom(bool inRoom)
    {
        createRoomButton.SetActive(!inRoom);
        exitScreenButton.SetActive(!inRoom);
        exitRoomButton.SetActive(inRoom);
        if (inRoom)
            UIRoomCreation.gameObject.SetActive(false); 

        state = inRoom ? UIRoomState.RoomJoined : UIRoomState.None;
    }

    void Update()
    {
        switch (state)
        {
            case UIRoomState.None:
                if (input.ButtonADown())
                {
                    clientMM.CreateRoom(this.UIRoomCreation.PlayersCount);
                }

                if (input.ButtonBDown())
                {
                    onlineManager.ExitOnlineSection();
                }

                // Navigation and joining run only when rooms are listed, because
                // UpdateSelectedRoom indexes into roomElements.
                if (roomElements.Count > 0)
                {
                    // Snapshot compared after input, so highlights are redrawn only when the index
                    // actually moved.
                    int tmpSel = selectedRoomIndex;

                    if (input.GetUpTriggred())
                    {
                        if (selectedRoomIndex == -1)
                        {
                            selectedRoomIndex = 0;
                        }
                        else
                        {
                            // The decrement is clamped at the top: from 2, Up gives 1, and from 0
                            // it stays at 0.
                            selectedRoomIndex = Mathf.Max(--selectedRoomIndex, 0);
                        }

                    }

                    if (input.GetDownTriggred())
                    {
                        // From -1, Down gives 0; with three rooms, at index 2 it stays at 2.
                        selectedRoomIndex = Mathf.Min(++selectedRoomIndex, roomElements.Count - 1);

                    }

                    if (tmpSel != selectedRoomIndex)
                    {
                        UpdateSelectedRoom();
                    }
                        
                  
                    if (input.ButtonYDown())
                    {
                        // A zero ID means nothing is selected, so Y does nothing.
                        if (selectedRoomId != 0)
                        {
                            clientMM.JoinRoom(selectedRoomId);
                        }
                    }
                }
                break;
            case UIRoomState.RoomCreation:
                if (input.ButtonADown())
                {
                    clientMM.CreateRoom(this.UIRoomCreation.PlayersCount);
                }
                if (input.ButtonBDown())
                {
                    UIRoomCreation.gameObject.SetActive(false);
                    state = UIRoomState.None;
                }

                break;
            case UIRoomState.RoomJoined:

                if (input.ButtonBDown())
                {
                    clientMM.QuitRoom();
                }
                break;
        }
    }
    /// <summary>
    /// Holds the highlighted room's ID; it survives list rebuilds, so the same room is found again
    /// even if its position changes.
    /// </summary>
    private long selectedRoomId;

    void UpdateSelectedRoom()
    {
        UI_RoomElement room = roomElements[selectedRoomIndex];

        selectedRoomId = room.roomInfo.RoomID;

        for (int i = 0; i < roomElements.Count; i++)
        {
            roomElements[i].Select(i == selectedRoomIndex);
        }
    }

    /// <summary>
    /// Every old element is destroyed before new ones are created, one per room in array order.
    /// </summary>
    public void UpdateRoomsState(CustomRoom[] customRooms)
    {
        while (roomElements.Count > 0)
        {
            Destroy(roomElements[0].gameObject);
            roomElements.RemoveAt(0);
        }

        bool hasAlreadySelectedRoom = false;
        CustomRoom selectedRoom=null;

        for (int i = 0; i < customRooms.Length; i++)
        {
            var el = Instantiate(roomElement, roomElementsParent);

            var cRoom = customRooms[i];
            Debug.Log("custom room skins "+cRoom.RoomID );
            el.Init(cRoom);

            roomElements.Add(el);
            // Empty slots hold int.MinValue, so that peer ID is excluded to avoid matching an
            // empty slot; a room holding this client's ID becomes the selection and is pushed to
            // UIPlayerSelectionOnline.
            if(ClientMM.Instance.NetPeerId!=int.MinValue && cRoom.Slots.Contains(ClientMM.Instance.NetPeerId))
            {
                selectedRoomIndex = i;
                selectedRoomId = cRoom.RoomID;
                selectedRoom = cRoom;
                SingletonMB<UIPlayerSelectionOnline>.Instance.UpdateRoom(selectedRoom);
            }

            // selectedRoomId was just set above for the player's own room, so that room also
            // passes this check and counts as found.
            if (cRoom.RoomID == selectedRoomId)
            {
                hasAlreadySelectedRoom = true;
                selectedRoomIndex = i;
                selectedRoom = cRoom;
            }
        }

        // If the previously selected ID is no longer in the list, the selection is reset to
        // nothing.
        if (hasAlreadySelectedRoom)
        {
            //Update the already selected room in the UIPlayerSelectionOnline
            SingletonMB<UIPlayerSelectionOnline>.Instance.UpdateRoom(selectedRoom);
            roomElements[selectedRoomIndex].Select(true);
                   }
        else
        {
            selectedRoomIndex = -1;
            selectedRoomId = 0;
        }
    }
}
