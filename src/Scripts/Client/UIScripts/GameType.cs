/*
 * Holds the chosen mode, bot level and player data for the current game. Setting a mode clears any
 * scene picked earlier, InitializeGameScene picks one of that mode's scenes, and GetSceneName
 * returns the pick only for the current mode.
 */
using UnityEngine;

public enum BotLevel
{
    dumb,
    good,
    brave
}

public class GameType : SingletonMB<GameType>
{
    public GameGeneralData gameGeneralData;
    public MultiplayerModeData gameModeData;
    public BotLevel botLevel = BotLevel.dumb;
    public bool singlePlayer;

    private string gameSceneName;

    public void InitializeGameModeData(MultiplayerModeData modeData)
    {
        gameModeData = modeData;
        gameSceneName = null;
    }

    public void SetMutliplayerGameModeData(MultiplayerModeData modeData)
    {
        InitializeGameModeData(modeData);
    }

    public void InitializeGameScene()
    {
        // Integer Random.Range excludes its upper bound, so the index is 0..Count-1; an empty list
        // throws on indexing.
        gameSceneName = gameModeData.sceneNames[Random.Range(0, gameModeData.sceneNames.Count)];
    }

    public string GetSceneName(MultiplayerModeData modeData)
    {
        if (modeData == gameModeData && gameSceneName != null)
        {
            return gameSceneName;
        }
        return modeData.sceneNames[0];
    }
}
