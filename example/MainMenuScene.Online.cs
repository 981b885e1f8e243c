// The main menu scene, continued: the online section (connecting, connection failed, the rooms list, the online player selection,
// which comes last so that a screen leaving the section goes first) and its matchmaking client, which looks for the server on this machine.
using System.Collections.Generic;
using DralaLio.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static SceneBuilder;

public partial class MainMenuScene
{
    public GameObject OnlineCanvas;
    public ClientMM ClientMM;
    public UIOnlineManager OnlineManager;
    public UIRoomsManager RoomsManager;
    public UIPlayerSelectionOnline PlayerSelectionOnline;
    public HoldToStart HoldToStart;

    private void BuildOnline()
    {
        // The matchmaking client lives under the managers node.
        ClientMM = Add<ClientMM>(Node("ClientMM", managers), new { localServer = true });
        // The online canvas starts inactive. EnterOnline, or the join screen's Online button,
        // turns it on, and the ShowMainMenu sequencer's onStart turns it off again.
        OnlineCanvas = Node("Online", canvas, false);

        // The connecting and connection-failed screens both start inactive. Each has its own text,
        // and the connecting screen also has a spinner image.
        GameObject connecting = Node("Connecting", OnlineCanvas, false);
        Tmp("Text", connecting.transform, "Connecting...");
        UIConnecting uiConnecting = Add<UIConnecting>(connecting, new { connectingCercle = Img("Spinner", connecting.transform).transform });
        GameObject failed = Node("ConnectionFailed", OnlineCanvas, false);
        Tmp("Text", failed.transform, "Connection failed. A: retry, B: back");
        UIConnectionFailed uiFailed = Add<UIConnectionFailed>(failed);

        GameObject rooms = Node("Rooms", OnlineCanvas, false);
        GameObject creation = Node("RoomCreation", rooms);
        Tmp("Label", creation.transform, "Players");
        UIRoomCreation roomCreation = Add<UIRoomCreation>(creation, new
        {
            roomPlayerCountText = Tmp("Count", creation.transform),
            leftArrow = Arrow("LeftArrow", creation.transform),
            rightArrow = Arrow("RightArrow", creation.transform)
        });
        // The rooms list starts empty. New entries are made from the prefab built by
        // BuildRoomElementPrefab and placed under RoomList. The leave-room prompt starts hidden.
        RoomsManager = Add<UIRoomsManager>(rooms, new
        {
            createRoomButton = Tmp("CreateRoom", rooms.transform, "A: create a room").gameObject,
            exitScreenButton = Tmp("Exit", rooms.transform, "B: back").gameObject,
            exitRoomButton = Tmp("ExitRoom", rooms.transform, "B: leave the room", false).gameObject,
            roomElement = BuildRoomElementPrefab(),
            roomElementsParent = (RectTransform)Node("RoomList", rooms).transform,
            roomElements = new List<UI_RoomElement>(),
            UIRoomCreation = roomCreation
        });

        // The selection node is active, but it sits under the inactive online canvas. Its
        // hold-to-start child starts hidden.
        GameObject selection = Node("PlayerSelectionOnline", OnlineCanvas);
        GameObject hold = Node("HoldToStart", selection, false);
        GameObject fillHolder = Node("FillHolder", hold);
        Tmp("Text", hold.transform, "Hold A to start");
        HoldToStart = Add<HoldToStart>(hold, new { fillHolder, fill = Img("Fill", fillHolder.transform), fillSpeed = 1f, unfillSpeed = 2f, validationDuration = 0.3f, validationPunchForce = 0.2f });
        PlayerSelectionOnline = Add<UIPlayerSelectionOnline>(selection, new
        {
            playerPanel = PlayerPrefab.gameObject,
            playerPanels = new List<GameObject>(),
            modelHolder = ModelHolder,
            roomStartRequest = HoldToStart,
            localHolder = Node("LocalHolder", selection),
            text = Tmp("Text", selection.transform),
            pressA = Node("PressA", selection),
            onlineHolder = BuildModeSelectionPanel("OnlineModeSelection", selection.transform)
        });
        // When the hold completes and validates, the online player selection is asked to start the
        // room.
        HoldToStart.onValidate.AddListener(PlayerSelectionOnline.RequestStartRoom);

        // This manager is added last because it references the client and all four screens.
        // EnterOnline reaches it through SingletonMB<UIOnlineManager>.Instance rather than through
        // this field.
        OnlineManager = Add<UIOnlineManager>(Node("UIOnlineManager", managers), new
        {
            clientMM = ClientMM,
            UIConnecting = uiConnecting,
            UIConnectionFailed = uiFailed,
            UIRoomsManager = RoomsManager,
            UIPlayerSelectionOnline = PlayerSelectionOnline
        });
    }

    /// <summary>
    /// Two separate prefabs are made. One is a RoomSlot with an image, a button and a text; the
    /// other is a RoomElement that holds the slot as its roomElementButton template, without
    /// parenting it. The element's outline starts disabled.
    /// </summary>
    private static UI_RoomElement BuildRoomElementPrefab()
    {
        GameObject slot = GameObject.CreatePrefab("RoomSlot");
        UI_RoomElementButton slotButton = Add<UI_RoomElementButton>(slot, new { image = Add<Image>(slot), button = Add<Button>(slot), text = Txt("Text", slot.transform) });

        GameObject element = GameObject.CreatePrefab("RoomElement");
        return Add<UI_RoomElement>(element, new
        {
            roomIdText = Txt("RoomId", element.transform),
            buttonsParent = (RectTransform)Node("Slots", element).transform,
            roomElementButton = slotButton,
            outile = Add<Outline>(element, new { enabledValue = false })
        });
    }
}
