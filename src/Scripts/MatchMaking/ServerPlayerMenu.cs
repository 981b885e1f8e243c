/*
 * One lobby player with its id, peer and skin. SetSkin raises a changed flag that HasChanged reads
 * and clears, so each change is reported once. GetPlayerMatchInfo builds the player's match entry.
 */
using LiteNetLib;

public class ServerPlayerMenu
{
    private bool changed;

    public int PlayerId { get; }
    public NetPeer Peer { get; }
    public int SkinId { get; private set; }

    public ServerPlayerMenu(int playerId, NetPeer peer, int skinId)
    {
        PlayerId = playerId;
        Peer = peer;
        SkinId = skinId;
    }

    public void SetSkin(int skinId)
    {
        SkinId = skinId;
        changed = true;
    }

    public bool HasChanged()
    {
        bool hasChanged = changed;
        changed = false;
        return hasChanged;
    }

    public PlayerMatchInfo GetPlayerMatchInfo()
    {
        return new PlayerMatchInfo
        {
            PlayerId = (byte)PlayerId,
            Name = "Player" + (PlayerId + 1),
            SkinId = SkinId,
            isBot = false,
            InputId = 0,
            isReplacementBot = false,
        };
    }
}
