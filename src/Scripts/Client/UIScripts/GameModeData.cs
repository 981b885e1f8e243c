/*
 * ScriptableObject assets describing game modes: display text, a postcard sprite, candidate scene
 * names and a round count (3 by default); the multiplayer subclass adds the mode enum.
 */
using System.Collections.Generic;
using UnityEngine;

public enum MultiplayerGameMode
{
    DodgeBall,
    PoolTag,
    Sumo,
    HotPotato,
    Golf
}

public class GameModeData : ScriptableObject
{
    public string displayName;
    public string gameModeDescription;
    public Sprite postcard;
    public List<string> sceneNames = new List<string>();
    public int roundCount = 3;
}

public class MultiplayerModeData : GameModeData
{
    public MultiplayerGameMode multiplayerGameMode;
}
