/*
 * Keeps the lobby's players, keyed by id, and the current state object that Update drives every
 * frame and that states can replace through the setter. A new player gets the lowest free id and a
 * free skin. Menu inputs cycle skins only during player selection, skipping skins that other
 * players hold.
 */
using System.Collections.Generic;
using System.Linq;
using LiteNetLib;
using LinkServer;

public class ServerMenuManager
{
    /// <summary>
    /// Skins are numbered 0..7, and every skin step wraps within this count.
    /// </summary>
    private const int SkinsCount = 8;

    public LobbyStateBase LobbyState { get; set; }
    public ServerGS ServerGS { get; }
    public NetManager NetServer { get; }
    public Dictionary<int, ServerPlayerMenu> Players { get; } = new Dictionary<int, ServerPlayerMenu>();

    public ServerMenuManager(ServerGS serverGS, NetManager netServer)
    {
        ServerGS = serverGS;
        NetServer = netServer;
        LobbyState = new LobbyState_WaitForPlayersToConnect(this);
    }

    public void Update(float deltaTime)
    {
        LobbyState.Update(deltaTime);
    }

    public void AddPlayer(NetPeer peer, bool isHost)
    {
        // Picks the lowest unused id: with 0 and 2 taken the loop stops at 1, so ids freed by
        // leavers are reused.
        int playerId = 0;
        while (Players.ContainsKey(playerId))
        {
            playerId++;
        }

        ServerPlayerMenu player = new ServerPlayerMenu(playerId, peer, GetFirstFreeSkin(isHost));
        // Links the peer back to its player for packet handlers and for disconnects.
        peer.Tag = player;
        Players.Add(playerId, player);
    }

    public void RemovePlayer(ServerPlayerMenu player)
    {
        Players.Remove(player.PlayerId);
    }

    public void AllPlayersConnected()
    {
        // Keys and Values enumerate in the same order, so playerIds[i] pairs with skins[i].
        int[] playerIds = Players.Keys.ToArray();
        int[] skins = Players.Values.Select(el => el.SkinId).ToArray();

        foreach (ServerPlayerMenu player in Players.Values)
        {
            GSPackets.GS_AllPlayersConnected packet = new GSPackets.GS_AllPlayersConnected()
            {
                LocalPeerId = player.PlayerId,
                PlayerIds = playerIds,
                SkinIndex = skins
            };
            // Every player gets the same arrays plus its own id as LocalPeerId.
            ServerGS.Send((byte)player.PlayerId, packet, DeliveryMethod.ReliableOrdered);
        }
    }

    public void InputsMenu(ServerPlayerMenu player, bool left, bool right)
    {
        if (!(LobbyState is LobbyState_PlayerSelection))
        {
            return;
        }

        // Both flags in one input apply in turn: from skin 3, with no skins taken by others, left
        // gives 2 and right brings it back to 3.
        if (left)
        {
            ChangeSkin(player, -1);
        }
        if (right)
        {
            ChangeSkin(player, 1);
        }
    }

    private void ChangeSkin(ServerPlayerMenu player, int direction)
    {
        int skinId = player.SkinId;
        // Steps past skins held by others: moving right from 2 with 3 taken lands on 4.
        do
        {
            // Adding SkinsCount keeps the sum non-negative before %, so moving left from 0 gives
            // (0-1+8)%8 = 7.
            skinId = (skinId + direction + SkinsCount) % SkinsCount;
        }
        while (Players.Values.Any(el => el != player && el.SkinId == skinId));

        player.SetSkin(skinId);
    }

    // The host keeps its skin of the room, the others take the room's other skins
    private int GetFirstFreeSkin(bool isHost)
    {
        // Candidates in order of preference: the room's skins first, then 0..7; the first one no
        // player holds is chosen.
        List<int> skins = new List<int>();
        if (ClientMM.Instance.currentRoom != null)
        {
            // Example: room map {peer 1: 5, peer 2: 6} with local NetPeerId 1 makes the host's
            // list start with 5 and a non-host's with 6.
            skins.AddRange(ClientMM.Instance.currentRoom.GetSkinIndex()
                .Where(el => (el.Key == ClientMM.Instance.NetPeerId) == isHost)
                .Select(el => el.Value));
        }
        skins.AddRange(Enumerable.Range(0, SkinsCount));

        // First throws when every candidate is held, that is, when all eight skins are taken.
        return skins.First(skin => Players.Values.All(el => el.SkinId != skin));
    }
}
