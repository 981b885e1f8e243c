/*
 * Runs the online join screen as a three-stage flow: waiting for players, skin selection and mode
 * selection. Update reads CurrentScreen each frame and polls menu input for that stage. UpdateRoom
 * compares the room's peer-to-skin map with the existing placeholders and queues Join or Leave
 * actions in playersWaiting. Update then drains that queue at most one entry per frame, and only
 * while no add-player animation is running. Placeholders are spawned first, and AddPlayer later
 * wraps them in LocalPlayer or RemotePlayer entries. LeaveRoom and RemoveAllPlayer tear this state
 * down.
 */
using FMODUnity;
using DralaLio.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class UIPlayerSelectionOnline : SingletonMB<UIPlayerSelectionOnline>
{
    /// <summary>
    /// Stages of the screen; each one has its own input handling in Update.
    /// </summary>
    public enum PlayerSelectionOnlineScreen
    {
        WaitingForPlayers,
        PlayerSelection,
        ModeSelection
    }
    /// <summary>
    /// Pending membership changes, buffered so that placeholders are added or removed one at a
    /// time.
    /// </summary>
    public enum RoomActions
    {
        Join,
        Leave,
    }
    /// <summary>
    /// Assigned only through GoToScreen.
    /// </summary>
    public PlayerSelectionOnlineScreen CurrentScreen { get;private set; }

    /// <summary>
    /// Set by AddPlayer for the local player and cleared by LeaveRoom when the host disconnects, so
    /// it can be null.
    /// </summary>
    public LocalPlayer Me;
    /// <summary>
    /// Placeholder spawned for the local peer; AddPlayer reuses it as the local player's menu
    /// model, and the index lookups compare against it by reference.
    /// </summary>
    public JoinScreenPlayer MyPlaceHolder;
    public GameObject playerPanel;
    public List<GameObject> playerPanels;
    /// <summary>
    /// Player entries keyed by player index, whose menu models are placeholders taken from
    /// playersPlaceHolder.
    /// </summary>
    public Dictionary<int, IPlayerMenu> players = new Dictionary<int, IPlayerMenu>();
    /// <summary>
    /// Spawned placeholders keyed by the peer ids found in the room's skin map.
    /// </summary>
    public Dictionary<int, JoinScreenPlayer> playersPlaceHolder = new Dictionary<int, JoinScreenPlayer>();
    /// <summary>
    /// Latest queued action per peer id, merged by AddPlayersWaiting.
    /// </summary>
    public Dictionary<int, RoomActions> playersWaiting = new Dictionary<int, RoomActions>();
    
    public ModelHolderJoinScreen modelHolder;
    public HoldToStart roomStartRequest;
    public GameObject localHolder;
    public TMPro.TextMeshProUGUI text;
    public GameObject pressA;
    public UIModeSelection onlineHolder;
    /// <summary>
    /// Only swaps in empty collections; Me, MyPlaceHolder and spawned GameObjects are left as they
    /// are.
    /// </summary>
    public void Reset()
    {
        players = new Dictionary<int, IPlayerMenu>();
        playersPlaceHolder = new Dictionary<int, JoinScreenPlayer>();
        playersWaiting = new Dictionary<int, RoomActions>();
    }
    MenuInputManager input;
    ClientMM clientMM;
    /// <summary>
    /// Hides both holders at startup and caches the singletons that Update and LeaveRoom use.
    /// </summary>
    public void Start()
    {
        Disable();
        input = MenuInputManager.Instance;
        clientMM = ClientMM.Instance;
    }
    
    void Update()
    {
        switch (CurrentScreen)
        {
            case PlayerSelectionOnlineScreen.WaitingForPlayers:
                // B leaves the room only when no add-player animation is in progress.
                if (input.ButtonBDown() && JoinScreenUIManager.Instance.GetCurrentJoinScreenUI().addPlayer == null)
                {
                    LeaveRoom();
                }
                input.ButtonYDown();
                // The queue is processed only between add animations and while a room is set, so
                // LeaveRoom stops it by clearing the room.
                if (JoinScreenUIManager.Instance.GetCurrentJoinScreenUI().addPlayer == null && ClientMM.Instance.currentRoom != null)
                    ProcessPlayersWaiting();

                // Runs every frame, so the start control reappears for the room host even after
                // something else hides it.
                if (!roomStartRequest.gameObject.activeSelf && ClientMM.Instance.IsRoomHost)
                {
                    Debug.Log("OUI OUI ");
                    roomStartRequest.gameObject.SetActive(true);
                }
                break;
            case PlayerSelectionOnlineScreen.PlayerSelection:
                // Me is null until the local player has been added.
                Me?.Update();
                // Only the game-server host can move on to mode selection.
                if (ClientGS.Instance.isHost && MenuInputManager.Instance.ButtonADown())
                {
                    GoToScreen(PlayerSelectionOnlineScreen.ModeSelection);
                }
                    break;
                case PlayerSelectionOnlineScreen.ModeSelection:
                // The left and right triggers cycle through the modes.
                if (MenuInputManager.Instance.GetLeftTriggred())
                {
                    onlineHolder.PreviousMode();
                }else if (MenuInputManager.Instance.GetRightTriggred())
                {
                    onlineHolder.NextMode();
                }


                // A sends the start request and B returns to skin selection.
                if (MenuInputManager.Instance.ButtonADown())
                {
                    ClientGS.Instance.SendStartRequest();
                }
                if (MenuInputManager.Instance.ButtonBDown())
                {
                    GoToScreen(UIPlayerSelectionOnline.PlayerSelectionOnlineScreen.PlayerSelection);
                }
                break;
        }
    }
    /// <summary>
    /// Shows the local-holder layout.
    /// </summary>
    public void Enable()
    {
        SetClientLayout();
    }
    public void Disable()
    {
        localHolder.SetActive(false);
        onlineHolder.gameObject.SetActive(false);
    }

    /// <summary>
    /// The host and client layouts are mutually exclusive: each one hides the other holder.
    /// </summary>
    public void SetHostLayout()
    {
        localHolder.SetActive(false);
        onlineHolder.gameObject.SetActive(true);
    }

    public void SetClientLayout()
    {
        localHolder.SetActive(true);
        onlineHolder.gameObject.SetActive(false);
    }
    public void SetSelectSkinMessage(bool pressA =false)
    {
        text.text = "SELECT A SKIN";
    }

    public void SetPlayerSelection()
    {
        GoToScreen(PlayerSelectionOnlineScreen.PlayerSelection);
    }
    public void SetWaitingForPlayers()
    {
        GoToScreen(PlayerSelectionOnlineScreen.WaitingForPlayers);
    }

    /// <summary>
    /// Applies the visuals for the target screen, then assigns CurrentScreen after the switch, so
    /// WaitingForPlayers gets set too.
    /// </summary>
    public void GoToScreen(PlayerSelectionOnlineScreen screen)
    {
        switch (screen)
        {
            case PlayerSelectionOnlineScreen.WaitingForPlayers:
                // The start control is shown only to the room host and hidden from everyone else.
                if(ClientMM.Instance.IsRoomHost && !roomStartRequest.gameObject.activeSelf)
                {
                    roomStartRequest.gameObject.SetActive(true);
                }else if (!ClientMM.Instance.IsRoomHost && roomStartRequest.gameObject.activeSelf)
                {
                    roomStartRequest.gameObject.SetActive(false);
                }

                break;
            case PlayerSelectionOnlineScreen.PlayerSelection: 
                roomStartRequest.gameObject.SetActive(false);
                SetSelectSkinMessage(false);
                SetClientLayout();

                // Arrows are shown only if the local player already exists.
                if (Me != null)
                {
                    Me.MenuModel.ShowArrows(true);
                }
                CurrentScreen =PlayerSelectionOnlineScreen.PlayerSelection;
                break;
            case PlayerSelectionOnlineScreen.ModeSelection:
                // Uses Me without a null check, so the local player must already be added before
                // mode selection.
                Me.MenuModel.ShowArrows(false);
                SetHostLayout();
                CurrentScreen = PlayerSelectionOnlineScreen.ModeSelection;
                break;
        }
        CurrentScreen = screen;
    }


    /// <summary>
    /// Returns the peer ids of all placeholders, leaving out the local one unless told not to. For
    /// example, keys {3,5,7} with the local placeholder at 5 give {3,7}.
    /// </summary>
    public List<int> GetPlaceHolderIndex(bool ignoreMyIndex = true)
    {
        List<int> keys = playersPlaceHolder.Keys.ToList<int>();
        if (!ignoreMyIndex)
            return keys;

        List<int> keysIgnore = new List<int>();
        for(int i =0;i<keys.Count;i++)
        {
            if (playersPlaceHolder[keys[i]] != MyPlaceHolder)
                keysIgnore.Add(keys[i]);
        }
        return keysIgnore;
    }
    /// <summary>
    /// Finds the key whose placeholder is the local one by reference, or returns -1 when none
    /// matches.
    /// </summary>
    public int GetMyPlaceHolderIndex()
    {
        List<int> keys = playersPlaceHolder.Keys.ToList<int>();
        for (int i = 0; i < keys.Count; i++)
        {
            if (playersPlaceHolder[keys[i]] == MyPlaceHolder)
                return keys[i];
        }
        return -1;
    }

    /// <summary>
    /// A Join followed by a Leave cancels out and removes the entry. Any other pairing keeps only
    /// the latest action; for example, Leave then Join leaves Join.
    /// </summary>
    public void AddPlayersWaiting(int peerId, RoomActions action)
    {
        if (playersWaiting.ContainsKey(peerId))
        {
            if(playersWaiting[peerId] == RoomActions.Join && action == RoomActions.Leave)
            {
                playersWaiting.Remove(peerId);
            }
            else
                playersWaiting[peerId] = action;
        }
        else
            playersWaiting.Add(peerId, action); 
    }
    /// <summary>
    /// Removes the skin and the dictionary entry, starts the remove animation, then destroys the
    /// object. The index must exist, or the lookup throws.
    /// </summary>
    public void RemovePlayerPlaceHolder(int index)
    {
        //Destroy placeholder
        JoinScreenPlayer member = playersPlaceHolder[index];
        InputManagerHolder.Instance.RemovePlayerSkin(index);
        playersPlaceHolder.Remove(index);

        JoinScreenUIManager.Instance.GetCurrentJoinScreenUI().StartRemovePlayer(member,false);
        Destroy(member.gameObject);
    }
    /// <summary>
    /// Destroys the player's menu model, which is the placeholder that AddPlayer attached.
    /// </summary>
    public void RemovePlayer(int index)
    {
        IPlayerMenu member = players[index];
        InputManagerHolder.Instance.RemovePlayerSkin(index);
        players.Remove(index);

        JoinScreenUIManager.Instance.GetCurrentJoinScreenUI().StartRemovePlayer(member.MenuModel,false);

        Destroy(member.MenuModel.gameObject);
    }

    /// <summary>
    /// Destroys all placeholders and then all player models and clears both maps. It then takes the
    /// host-disconnected path of LeaveRoom, so no QuitRoom is sent, before exiting the online
    /// section.
    /// </summary>
    public void RemoveAllPlayer()
    {
        foreach(int i in playersPlaceHolder.Keys)
        {
            JoinScreenPlayer member = playersPlaceHolder[i];
            InputManagerHolder.Instance.RemovePlayerSkin(i);
            JoinScreenUIManager.Instance.GetCurrentJoinScreenUI().StartRemoveAllPlayer(member,false);
            Destroy(member.gameObject);
        }
        playersPlaceHolder.Clear();
        foreach (int i in players.Keys)
        {
            IPlayerMenu player = players[i];
            InputManagerHolder.Instance.RemovePlayerSkin(i);

            JoinScreenUIManager.Instance.GetCurrentJoinScreenUI().StartRemoveAllPlayer(player.MenuModel,false);
            Destroy(player.MenuModel.gameObject);
        }
        players.Clear();

        LeaveRoom(true);
        UIOnlineManager.Instance.ExitOnlineSection();
    }


    /// <summary>
    /// Resets the maps and sets the room, then lays out positions for one fewer than the room's
    /// peer count. Each spawned background is moved to (0,0,1) and set dancing.
    /// </summary>
    public void SetAlreadyJoinedPlayersPlaceHolder(int myId, CustomRoom roomJoined)
    {
        Reset();
        ClientMM.Instance.SetCurrentRoom(roomJoined);

        Dictionary<int, int> skins = roomJoined.GetSkinIndex();
        List<JoinScreenPlayer> backgrounds = new List<JoinScreenPlayer>();
        JoinScreenUIManager.Instance.GetCurrentJoinScreenUI().GeneratePosition(skins.Keys.Count - 1);
        JoinScreenUIManager.Instance.GetCurrentJoinScreenUI().SpawnPlayersBackgrounds(backgrounds);

        for (int i = 0; i < backgrounds.Count; i++)
        {
            backgrounds[i].gameObject.transform.position = Vector3.zero + new Vector3(0, 0, 1);
            backgrounds[i].modelHolder.GetComponent<Animator>().Play("Dance");
        }
    }
    /// <summary>
    /// Ignores an id that already has a placeholder. The skin is applied by a coroutine, and the
    /// background color comes from the skin's palette.
    /// </summary>
    public void AddPlayerPlaceHolder(int index, int skinId, bool isLocal, bool skipAnim = false)
    {
        if (playersPlaceHolder.ContainsKey(index))
            return;

        JoinScreenPlayer placeHolder = Instantiate(modelHolder.playerPanel, modelHolder.OnlineHolder);
        placeHolder.Initialize(index);
        StartCoroutine(SetPlaceHolderSkin(placeHolder, skinId));
        playersPlaceHolder[index] = placeHolder;
        if (isLocal)
            MyPlaceHolder = placeHolder;

        Color color = InputManagerHolder.Instance.GetSkinFromIndex(skinId).colorPalette.joinscreenBGColor;
        JoinScreenUIManager.Instance.GetCurrentJoinScreenUI().StartAddPlayer(color, placeHolder, false, skipAnim);
    }

    IEnumerator SetPlaceHolderSkin(JoinScreenPlayer placeHolder, int skinId)
    {
        // After the model's own first-frame initialization, which gives it a default skin.
        yield return new WaitForEndOfFrame();
        placeHolder.SetSkin(skinId);
    }
    /// <summary>
    /// Ignores an index already present in players. The name is one-based, so index 0 becomes
    /// "Player1".
    /// </summary>
    public void AddPlayer(int index, int oldIndex, int skinId, bool isLocal, bool skipAnim = false)
    {
        if (players.ContainsKey(index))
            return;

        // The local player wraps MyPlaceHolder, reads input device 0 and becomes Me.
        if (isLocal)
        {
            LocalPlayer member;
            JoinScreenPlayer menuModelRef;

            menuModelRef = MyPlaceHolder;
            member = new LocalPlayer { PlayerId = index };
            member.Name = "Player" + (index + 1);
            players[index] = member;

            member.SetMenuModel(menuModelRef);
            menuModelRef.UpdateSkinAfterGSConnected(skinId, index);
            member.SetInput(new PlayerInputMenu(0));
            Me = member;
            return;
        }

        RemotePlayer remoteMember;
        JoinScreenPlayer refMenuModel;

        remoteMember = new RemotePlayer { PlayerId = index };
        remoteMember.Name = "Player" + (index + 1);

        players[index] = remoteMember;
        // The remote player takes over the placeholder stored under oldIndex, which must exist;
        // that placeholder also stays in playersPlaceHolder.
        refMenuModel = playersPlaceHolder[oldIndex];
        remoteMember.SetMenuModel(refMenuModel);

        refMenuModel.UpdateSkinAfterGSConnected(skinId,index);
    }

    /// <summary>
    /// Re-applies each player's data to its model.
    /// </summary>
    public void ApplySkinToPlayers()
    {
        List<int> keys = players.Keys.ToList<int>();
        for (int i = 0; i < keys.Count; i++)
        {
            players[keys[i]].MenuModel.ApplyPlayerDataToSkin(true);
        }
    }
    
    /// <summary>
    /// Handles only the first key the dictionary yields. A Join is applied once the room's skin map
    /// lists that peer; otherwise, if a placeholder exists, it is removed. An entry matching
    /// neither case stays at the front.
    /// </summary>
    void ProcessPlayersWaiting()
    {
        Dictionary<int, int> skins = ClientMM.Instance.currentRoom.GetSkinIndex(); 

        List<int> keys = playersWaiting.Keys.ToList<int>();
        if (keys.Count >0)
        {
            if(playersWaiting[keys[0]] == RoomActions.Join && skins.ContainsKey(keys[0]))
            {
                int myId = ClientMM.Instance.NetPeerId;
                int skin= skins[keys[0]];
                // The placeholder counts as local when the peer id equals this client's NetPeerId.
                AddPlayerPlaceHolder(keys[0], skin, keys[0]== myId);
                playersWaiting.Remove(keys[0]);
            }else if (playersPlaceHolder.ContainsKey(keys[0]))
            {
                RemovePlayerPlaceHolder(keys[0]);
                playersWaiting.Remove(keys[0]);
            }
        }

    }
    public void RequestStartRoom()
    {
        ClientMM.Instance.StartRoom();
    }

    /// <summary>
    /// Each existing player key missing from PlayerIds is re-keyed to 0.
    /// </summary>
    public void UpdatePlayerIds(int[] PlayerIds)
    {
        int[] players = this.players.Keys.ToArray();
        for(int i =0;i< players.Length;i++)
        {
            if (!PlayerIds.Contains( players[i]))
            {
                UpdatePlayerIdBis(players[i],0);
            }
        }
    }

    /// <summary>
    /// Adds under the new key before removing the old one, then renames the player; for example, 2
    /// moved to 0 becomes "Player1".
    /// </summary>
    public void UpdatePlayerIdBis(int oldKey, int newKey)
    {
        this.players.Add(newKey, players[oldKey]);
        this.players.Remove(oldKey);
        this.players[newKey].PlayerId = newKey;
        this.players[newKey].Name = "Player" +(newKey+1);
    }


    /// <summary>
    /// Ignored after leaving the room. Example: placeholders {1,2} and room peers {2,4} reskin 2,
    /// queue Join for 4 and queue Leave for 1.
    /// </summary>
    public void UpdateRoom(CustomRoom room)
    {
        if (ClientMM.Instance.currentRoom == null)
            return;

        ClientMM.Instance.SetCurrentRoom( room);

        Debug.Log("UPDATE FR");

        Dictionary<int,int> skins = room.GetSkinIndex();

        // Placeholder ids still in this list at the end are no longer in the room.
        List<int> playersUsed = playersPlaceHolder.Keys.ToList<int>();

        foreach(int id in skins.Keys)
        {
            if (playersPlaceHolder.ContainsKey(id))
            {
                playersPlaceHolder[id].SetSkin(skins[id]);
                playersUsed.Remove(id);
            }
            else
            {
                Debug.Log("LEU LEU");
                AddPlayersWaiting(id, RoomActions.Join);
                if (playersUsed.Contains(id))
                    playersUsed.Remove(id);
            }
        }
        for(int i =0;i< playersUsed.Count;i++)
        {
            AddPlayersWaiting(playersUsed[i], RoomActions.Leave);
        }
    }


    /// <summary>
    /// Spawns placeholders for every other peer without animation, skipping this client's own id.
    /// </summary>
    public void SetAlreadyJoinedPlayers(int myId, CustomRoom roomJoined)
    {
        Dictionary<int, int> skins = roomJoined.GetSkinIndex();

        foreach (int peerId in skins.Keys)
        {
            if (peerId == myId)
            {
                Debug.Log("Spoted");
                continue;
            }
            int skinId = skins[peerId];
            AddPlayerPlaceHolder(peerId, skinId, false, true);
        }
    }

    /// <summary>
    /// Unknown indexes are ignored.
    /// </summary>
    public void UpdatePlayer(int index, int skinId)
    {
        if (!players.TryGetValue(index, out IPlayerMenu player))
            return;

        player.MenuModel.SetSkin(skinId);
    }

    public void LeaveRoom(bool hostDisconected=false)
    {
        // Clearing the room first also stops Update from draining the queue.
        ClientMM.Instance.SetCurrentRoom(null);

        JoinScreenUIManager.Instance.GetCurrentJoinScreenUI().StopAddPlayerCoroutine();


        //Do not execute func if the host has disconnected
        //Because its a func used when the player press the "B" Button
        if (hostDisconected)
        {
            // Resets the UI locally and returns without QuitRoom. players is emptied, while
            // playersPlaceHolder and playersWaiting are kept.
            localHolder.SetActive(false);

            JoinScreenUIManager.Instance.GetCurrentJoinScreenUI().ClearBackgrounds();
            UIOnlineManager.Instance.SetConnectedScreen();
            
            players = new Dictionary<int, IPlayerMenu>();
            playerPanels.Clear();
            Me = null;
            return;
        }
        clientMM.QuitRoom();
    }
}
