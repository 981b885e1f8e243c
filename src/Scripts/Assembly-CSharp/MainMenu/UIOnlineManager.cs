/*
 * Switches the online menu panels to follow matchmaking client events. Start subscribes to the
 * client's connection state, in-room flag and room list. Each handler shows or hides the
 * connection-failed, connecting, rooms and online player-selection panels. Room-state changes
 * arrive only after outside code passes a game-server client to Subscribe. EnterOnlineSection and
 * ExitOnlineSection start and stop the client and its matchmaking.
 */
using DralaLio.UI;
using UnityEngine;

public class UIOnlineManager : SingletonMB<UIOnlineManager>
{
	/// <summary>
	/// Defaults to 1 unless set in the inspector. It is read and written only through
	/// SetCurrentModeId and GetCurrentModeId.
	/// </summary>
	[SerializeField]
	private int currentModeId = 1;

	[SerializeField]
	private ClientMM clientMM;

	[SerializeField]
	private UIConnecting UIConnecting;

	[SerializeField]
	private UIConnectionFailed UIConnectionFailed;

	[SerializeField]
	private UIRoomsManager UIRoomsManager;

	[SerializeField]
	private UIPlayerSelectionOnline UIPlayerSelectionOnline;

	private void Start()
	{
		clientMM.MatchmakeState.AddEventAndFire(OnStateChange, this);
		clientMM.PlayerInRoom.AddEventAndFire(PlayerInRoom, this);
		clientMM.RoomsState.AddEvent(RoomsState, this);
	}

	public void Subscribe(ClientGS clientGS)
	{
		clientGS.State.AddEvent(OnRoomStateChange, this);
	}

	public void EnterOnlineSection()
	{
		clientMM.StartClient();
		clientMM.StartMatchmaking();
	}

	public void ExitOnlineSection()
	{
		// Matchmaking stops before the client, the reverse of the start order in
		// EnterOnlineSection.
		clientMM.StopMatchmaking();
		clientMM.StopClient();
		SingletonMB<MainMenuUI>.Instance.GoToMainMenuFromPlayerSelection();
		SingletonMB<MainMenuUI>.Instance.GoToScreen(MenuScreen.MainMenu);
	}

	public void SetConnectedScreen()
	{
		UIConnectionFailed.gameObject.SetActive(value: false);
		UIConnecting.gameObject.SetActive(value: false);
		UIRoomsManager.gameObject.SetActive(value: true);
	}

	private void OnStateChange(ClientMM.MMConnectionState state)
	{
		// Uninitialized hides all three panels, and Connected shows only the rooms list. States
		// not listed here leave the panels unchanged.
		switch (state)
		{
		case ClientMM.MMConnectionState.Uninitialized:
			UIConnectionFailed.gameObject.SetActive(value: false);
			UIConnecting.gameObject.SetActive(value: false);
			UIRoomsManager.gameObject.SetActive(value: false);
			break;
		case ClientMM.MMConnectionState.Unconnected:
			UIConnectionFailed.gameObject.SetActive(value: true);
			UIConnecting.gameObject.SetActive(value: false);
			UIRoomsManager.gameObject.SetActive(value: false);
			break;
		case ClientMM.MMConnectionState.Connecting:
			UIConnectionFailed.gameObject.SetActive(value: false);
			UIConnecting.gameObject.SetActive(value: true);
			UIRoomsManager.gameObject.SetActive(value: false);
			break;
		case ClientMM.MMConnectionState.Connected:
			SetConnectedScreen();
			break;
		}
	}

	private void OnRoomStateChange(ClientGS.RoomState roomState)
	{
		// Only None is handled. It hides online player selection, and other room states change
		// nothing here.
		switch (roomState)
		{
		case ClientGS.RoomState.None:
			UIPlayerSelectionOnline.Disable();
			break;
		}
	}

	public void OnlinePlayerSelection()
	{
		// All three connection panels are hidden first, so player selection is the only one left
		// visible.
		UIConnectionFailed.gameObject.SetActive(value: false);
		UIConnecting.gameObject.SetActive(value: false);
		UIRoomsManager.gameObject.SetActive(value: false);
		UIPlayerSelectionOnline.Enable();
	}

	private void PlayerInRoom(bool inRoom)
	{
		// The rooms manager gets every in-room change. Cleanup runs only when leaving a room while
		// placeholders exist.
		UIRoomsManager.PlayerInRoom(inRoom);
		if (!inRoom && UIPlayerSelectionOnline.playersPlaceHolder.Count > 0)
		{
			// Back from a room to the rooms list
			foreach (int index in UIPlayerSelectionOnline.GetPlaceHolderIndex(false))
			{
				UIPlayerSelectionOnline.RemovePlayerPlaceHolder(index);
			}
			UIPlayerSelectionOnline.LeaveRoom(true);
			UIPlayerSelectionOnline.SetWaitingForPlayers();
		}
	}

	private void RoomsState(CustomRoom[] customRooms)
	{
		UIRoomsManager.UpdateRoomsState(customRooms);
	}

	public void SetCurrentModeId(int id)
	{
		currentModeId = id;
	}

	public int GetCurrentModeId()
	{
		return currentModeId;
	}

}
