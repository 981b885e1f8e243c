/*
 * Plain carrier for one match's scene, loading mode, player list and mode id.
 */
using System.Collections.Generic;

namespace DralaLio.Networking
{
    public class MatchInfoData
    {
        public string SceneName;
        public LoadingSceneMode LoadingSceneMode;
        public List<PlayerMatchInfo> PlayersInfos;
        public int ModeId;
    }
}
