/*
 * Keeps one match's info, replacing it on each SetMatchInfo; GetMatchInfo returns null until the
 * first set.
 */
using System.Collections.Generic;
using DralaLio.Networking;
using UnityEngine;

public enum LoadingSceneMode
{
    Match,
    Additive,
    Online
}

public class MatchInfoHolder : SingletonMB<MatchInfoHolder>
{
    private MatchInfoData matchInfo;

    public byte[] FinalOrder { get; set; }

    public void SetMatchInfo(string sceneName, LoadingSceneMode loadingSceneMode, List<PlayerMatchInfo> playersInfos, int modeId)
    {
        matchInfo = new MatchInfoData
        {
            SceneName = sceneName,
            LoadingSceneMode = loadingSceneMode,
            PlayersInfos = playersInfos,
            ModeId = modeId
        };
        // playersInfos must not be null, because the log reads its Count.
        Debug.Log($"Match info: scene {sceneName}, mode {modeId}, {playersInfos.Count} players");
    }

    public MatchInfoData GetMatchInfo()
    {
        return matchInfo;
    }
}
