/*
 * Lists the multiplayer modes; a mode's id is its list index, or -1 when it is absent.
 */
using System.Collections.Generic;

public class GameModeInventory : SingletonMB<GameModeInventory>
{
    public List<MultiplayerModeData> MultiplayerModes = new List<MultiplayerModeData>();

    public int GetIdFromMode(MultiplayerModeData modeData)
    {
        return MultiplayerModes.IndexOf(modeData);
    }
}
