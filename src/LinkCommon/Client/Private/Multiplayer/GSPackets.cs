/*
 * Message types for a multiplayer game, grouped in one static class. They cover menu input, lobby
 * and skin selection, match and scene setup, time sync, position snapshots, and gameplay events
 * for balls, holes, tiles, modifiers, scores and votes. Most are plain classes of public get/set
 * properties holding bytes, ints, floats, bools or arrays, and most ids are bytes. Several events
 * carry a position as three floats and expose a computed Vector3. GetTeams and GetScores zip two
 * arrays into a dictionary, and VoteDict writes and reads its own binary layout.
 */
using System.Collections.Generic;
using LiteNetLib.Utils;
using UnityEngine;

namespace LinkServer
{
    /// <summary>
    /// Has no state of its own; it only groups the nested message classes under one name.
    /// </summary>
    public static class GSPackets
    {
        /// <summary>
        /// Menu navigation as three independent flags, so more than one can be set in the same
        /// message.
        /// </summary>
        public class GS_InputsMenu
        {
            public bool Left { get; set; }
            public bool Right { get; set; }
            public bool Confirmation { get; set; }
        }

        /// <summary>
        /// Has no fields, so the type itself is the whole message. The same holds for every empty
        /// class below.
        /// </summary>
        public class GS_StartRequested
        {
        }

        public class GS_AllPlayersConnected
        {
            /// <summary>
            /// Ids in this class and in GS_StateCharacterSelection are ints, while match and
            /// gameplay messages use byte player ids.
            /// </summary>
            public int LocalPeerId { get; set; }
            public int[] PlayerIds { get; set; }
            public int[] SkinIndex { get; set; }
        }

        public class GS_StateCharacterSelection
        {
            public int[] PlayerIds { get; set; }
            public int[] SkinIndex { get; set; }
        }

        public class GS_MatchInfo
        {
            public string SceneName { get; set; }
            /// <summary>
            /// Each entry is a PlayerMatchInfo, whose own Serialize and Deserialize fix its field
            /// order.
            /// </summary>
            public PlayerMatchInfo[] PlayersInfo { get; set; }
            public int ModeId { get; set; }
        }

        public class GS_LoadPodiumScene
        {
            public byte[] Order { get; set; }
        }

        public class GS_StartGame
        {
        }

        public class GS_Ball_Property_UpdateModel
        {
            public byte BallId { get; set; }
            /// <summary>
            /// Modifiers are plain ints here rather than an enum type.
            /// </summary>
            public int[] Modifiers { get; set; }
        }

        public class GS_TeamSetupData
        {
            public byte[] PlayersIds { get; set; }
            public byte[] TeamsIds { get; set; }

            /// <summary>
            /// Pairs the two arrays by index: PlayersIds {3, 5} with TeamsIds {1, 2} gives {3: 1,
            /// 5: 2}. A repeated player id keeps its last team. TeamsIds must be at least as long
            /// as PlayersIds or the lookup throws, and any extra team ids are ignored.
            /// </summary>
            public Dictionary<byte, byte> GetTeams()
            {
                Dictionary<byte, byte> teams = new Dictionary<byte, byte>();
                for (int i = 0; i < PlayersIds.Length; i++)
                {
                    teams[PlayersIds[i]] = TeamsIds[i];
                }
                return teams;
            }
        }

        public class GS_TimeSyncResponse
        {
            /// <summary>
            /// Both times are unsigned 32-bit millisecond counts, which top out at about 49.7 days.
            /// </summary>
            public uint ClientTimeMs { get; set; }
            public uint ServerTimeMs { get; set; }
        }

        public class GS_GameSnapshot
        {
            /// <summary>
            /// Wraps a GameSnapshot, whose static Serialize and Deserialize define the byte layout
            /// of the positions.
            /// </summary>
            public GameSnapshot GameSnapshot { get; set; }
        }

        public class GS_GameSnapshotDelta
        {
            /// <summary>
            /// Wraps a GameSnapshotDelta, which names the base tick its changed positions apply to.
            /// </summary>
            public GameSnapshotDelta GameSnapshotDelta { get; set; }
        }

        public class GS_GameRoomState
        {
            /// <summary>
            /// Held as a byte rather than as the GameState enum type.
            /// </summary>
            public byte GameState { get; set; }
        }

        public class GS_TieBreaker
        {
            public bool isTieBreaker { get; set; }
            /// <summary>
            /// isTieBreaker is a separate flag from the list of byte player ids.
            /// </summary>
            public byte[] PlayersIdsForTieBreak { get; set; }
        }

        public class GS_PlayerSpawnFx
        {
            public float PositionX { get; set; }
            public float PositionY { get; set; }
            public float PositionZ { get; set; }

            /// <summary>
            /// Built anew from the three floats on each read. It has no setter, so the position
            /// changes only through PositionX, PositionY and PositionZ. Every Position property
            /// below works the same way.
            /// </summary>
            public Vector3 Position => new Vector3(PositionX, PositionY, PositionZ);
        }

        public class GS_SpawnPlayer
        {
            public byte PlayerId { get; set; }
            public float PositionX { get; set; }
            public float PositionY { get; set; }
            public float PositionZ { get; set; }

            public Vector3 Position => new Vector3(PositionX, PositionY, PositionZ);
        }

        public class GS_PlayerKillEvent
        {
            public byte BallId { get; set; }
            public float PositionX { get; set; }
            public float PositionY { get; set; }
            public float PositionZ { get; set; }

            public Vector3 Position => new Vector3(PositionX, PositionY, PositionZ);
        }

        public class GS_DodgeBall_UpdateImpact
        {
            public byte BallId { get; set; }
            /// <summary>
            /// Team is a byte here, not the Team enum type.
            /// </summary>
            public byte Team { get; set; }
        }

        public class GS_SpikeBall_Retract
        {
            public byte BallId { get; set; }
        }

        public class GS_SpawnerPlayerSpawn
        {
            public byte SpawnerId { get; set; }
            public byte PlayerId { get; set; }
        }

        public class GS_SpawnerBallSpawn
        {
            public byte SpawnerId { get; set; }
            /// <summary>
            /// SpawnerId, BallType and OwnerId are all single bytes.
            /// </summary>
            public byte BallType { get; set; }
            public byte OwnerId { get; set; }
        }

        public class GS_LedPanelImpact
        {
            public byte Id { get; set; }
            public float PositionX { get; set; }
            public float PositionY { get; set; }
            public float PositionZ { get; set; }

            public Vector3 Position => new Vector3(PositionX, PositionY, PositionZ);
        }

        public class GS_KickShootEvent
        {
            public float PositionX { get; set; }
            public float PositionY { get; set; }
            public float PositionZ { get; set; }

            public Vector3 Position => new Vector3(PositionX, PositionY, PositionZ);
        }

        public class GS_InterKickEvent
        {
            public byte PlayerId { get; set; }
            public float PositionX { get; set; }
            public float PositionY { get; set; }
            public float PositionZ { get; set; }

            public Vector3 Position => new Vector3(PositionX, PositionY, PositionZ);
        }

        public class GS_PlayerGettingKickedEvent
        {
            public byte PlayerId { get; set; }
        }

        public class GS_ImpactEvent
        {
            public byte Id { get; set; }
            /// <summary>
            /// Id comes with an IsPlayer flag. The same Id and IsPlayer pair recurs in the wall,
            /// ball, invincible and stop-kick events below.
            /// </summary>
            public bool IsPlayer { get; set; }
            public float PositionX { get; set; }
            public float PositionY { get; set; }
            public float PositionZ { get; set; }
            public float Angle { get; set; }

            public Vector3 Position => new Vector3(PositionX, PositionY, PositionZ);
        }

        public class GS_WallCollisionEvent
        {
            public byte Id { get; set; }
            public bool IsPlayer { get; set; }
            public float Force { get; set; }
        }

        public class GS_BallCollisionEvent
        {
            public byte Id { get; set; }
            public bool IsPlayer { get; set; }
            public float Force { get; set; }
        }

        public class GS_InvincibleImpact
        {
            public byte Id { get; set; }
            public bool IsPlayer { get; set; }
        }

        public class GS_TakeImpactEvent
        {
            public byte Id { get; set; }
        }

        public class GS_StopGettingKickedEvent
        {
            public byte Id { get; set; }
            public bool IsPlayer { get; set; }
        }

        public class GS_DralaLioEvent_PlayerDie
        {
            /// <summary>
            /// Two byte ids per death: the one that died and the killer.
            /// </summary>
            public byte DiedId { get; set; }
            public byte KillerId { get; set; }
        }

        public class GS_DralaLioEvent_ScoreCalculated
        {
        }

        public class GS_DralaLioEvent_PlayerEndGameDisable
        {
        }

        public class GS_DralaLioEvent_LeadingPlayer
        {
            public byte Id { get; set; }
        }

        public class GS_DralaLioEvent_ResetRound
        {
        }

        public class GS_DralaLioEvent_ShowWinnerScreen
        {
            public byte[] Ids { get; set; }
        }

        public class GS_DralaLioEvent_AddScore
        {
            public byte Id { get; set; }
            /// <summary>
            /// Same fields as GS_DralaLioEvent_DisplayAddScore below; the two differ only by type.
            /// </summary>
            public int Score { get; set; }
        }

        public class GS_DralaLioEvent_DisplayAddScore
        {
            public byte Id { get; set; }
            public int Score { get; set; }
        }

        public class GS_DralaLioModifierEvent_AddModifier
        {
            /// <summary>
            /// Typed as the ModifierDataType enum, unlike most kind fields in this file, which are
            /// bytes.
            /// </summary>
            public ModifierDataType Type { get; set; }
            public byte Id { get; set; }
        }

        public class GS_DralaLioModifierEvent_RemoveModifier
        {
            public ModifierDataType Type { get; set; }
            public byte Id { get; set; }
        }

        public class GS_EventDataType
        {
            public byte Id { get; set; }
            /// <summary>
            /// The kind is held as a byte next to a byte id; GS_PlayerActionType below has the same
            /// shape.
            /// </summary>
            public byte EventDataType { get; set; }
        }

        public class GS_PlayerActionType
        {
            public byte Id { get; set; }
            public byte PlayerActionType { get; set; }
        }

        public class GS_UpdateScore
        {
            public byte[] PlayersIds { get; set; }
            public int[] PlayersScores { get; set; }
            /// <summary>
            /// Update kind as a byte, kept apart from the score arrays.
            /// </summary>
            public byte UpdateScoreEventType { get; set; }

            /// <summary>
            /// Pairs ids and scores by index, like GetTeams: PlayersIds {2, 7} with PlayersScores
            /// {10, 0} gives {2: 10, 7: 0}. A repeated id keeps its last score, and PlayersScores
            /// must be at least as long as PlayersIds.
            /// </summary>
            public Dictionary<byte, int> GetScores()
            {
                Dictionary<byte, int> scores = new Dictionary<byte, int>();
                for (int i = 0; i < PlayersIds.Length; i++)
                {
                    scores[PlayersIds[i]] = PlayersScores[i];
                }
                return scores;
            }
        }

        public class GS_ShowVoteEvent
        {
            /// <summary>
            /// Mode ids are ints, as in GS_MatchInfo and GS_NextModeVote.
            /// </summary>
            public int[] ModesIds { get; set; }
        }

        public class GS_UpdateVote
        {
            /// <summary>
            /// VoteDict carries its own Serialize and Deserialize for this nested value.
            /// </summary>
            public VoteDict VotesPerMode { get; set; }
        }

        public class GS_NextModeVote
        {
            public int ModeId { get; set; }
            public string SceneName { get; set; }
            /// <summary>
            /// Carries the same mode, scene and player info as GS_MatchInfo, plus one byte player
            /// id.
            /// </summary>
            public PlayerMatchInfo[] PlayersInfo { get; set; }
            public byte PlayerId { get; set; }
        }

        public class GS_PlayerModifierCanvas_ModifierMessage
        {
            public byte Id { get; set; }
            public ModifierDataType Type { get; set; }
            public bool Gain { get; set; }
        }

        public class GS_ButtonController_UpdateState
        {
            public byte Id { get; set; }
            public bool Pressed { get; set; }
        }

        public class GS_TrapDoor_UpdateState
        {
            public byte Id { get; set; }
            public bool Closed { get; set; }
        }

        public class GS_Hole_AnimateFall
        {
            public byte HoleId { get; set; }
            /// <summary>
            /// CameraEvent and SoundEvent are separate flags sent with the hole id.
            /// </summary>
            public bool CameraEvent { get; set; }
            public bool SoundEvent { get; set; }
        }

        public class GS_Hole_GoalHighlight
        {
            public byte Id { get; set; }
            public bool Show { get; set; }
        }

        public class GS_Hole_BlockHole
        {
            public byte Id { get; set; }
            public bool Show { get; set; }
        }

        public class GS_Hole_ShowFlag
        {
            public byte Id { get; set; }
            public bool Show { get; set; }
        }

        public class GS_Hole_BlinkHole
        {
            public byte Id { get; set; }
            /// <summary>
            /// Count is one byte, so it ranges from 0 to 255.
            /// </summary>
            public byte Count { get; set; }
        }

        public class GS_TimerExploseBall_Start
        {
            public byte Id { get; set; }
        }

        public class GS_TimerExploseBall_Blink
        {
            public byte Id { get; set; }
        }

        public class GS_TimerExploseBall_Explosion
        {
            public byte Id { get; set; }
            public float PositionX { get; set; }
            public float PositionY { get; set; }
            public float PositionZ { get; set; }

            public Vector3 Position => new Vector3(PositionX, PositionY, PositionZ);
        }

        public class GS_Tile_StartFalling
        {
            public byte TileId { get; set; }
        }

        public class GS_Tile_Fell
        {
            public byte TileId { get; set; }
        }

        public class GS_Sumo_PlayPlayerFallFx
        {
            public float PositionX { get; set; }
            public float PositionY { get; set; }
            public float PositionZ { get; set; }

            public Vector3 Position => new Vector3(PositionX, PositionY, PositionZ);
        }

        public class GS_HotPotato_StartNewStrikeTimer
        {
            public float Delay { get; set; }
        }

        public class GS_HotPotato_StrikeAndDelayDeath
        {
            public byte Id { get; set; }
        }

        public class GS_HotPotato_HandleToClosestPlayer
        {
            public float PositionX { get; set; }
            public float PositionY { get; set; }
            public float PositionZ { get; set; }
            public byte Id { get; set; }

            public Vector3 Position => new Vector3(PositionX, PositionY, PositionZ);
        }

        public class GS_HotPotato_AddModifier
        {
            public byte Id { get; set; }
        }

        public class GS_HotPotato_RemoveModifier
        {
            public byte Id { get; set; }
        }

        public class GS_HotPotato_ShowGhost
        {
            public byte Id { get; set; }
        }

        public class GS_HotPotato_HideGhost
        {
        }

        public class GS_LedPanel_ExtraTime
        {
        }

        public class GS_LedPanel_GoldenGoal
        {
        }

        public class GS_LedPanel_RainbowBall
        {
        }

        public class GS_ValidateTutoKick
        {
            public byte Id { get; set; }
        }

        public class GS_ValidateTutoRoll
        {
            public byte Id { get; set; }
        }

        public class GS_StartTutoFight
        {
        }

        public class GS_Idol_Droped
        {
            public byte Id { get; set; }
        }

        public class GS_Idol_Picked_Up
        {
            public byte Id { get; set; }
        }

        /// <summary>
        /// Votes grouped by int mode id, each with a list of byte ids. Its binary form is an int
        /// entry count, then for each entry the mode id and the id list as length-prefixed bytes.
        /// </summary>
        public class VoteDict
        {
            public Dictionary<int, List<byte>> ModeVotes { get; set; }

            public static void Serialize(NetDataWriter writer, VoteDict voteDict)
            {
                // The entry count is a four-byte int, unlike the one-byte counts in the snapshot
                // and input code. ModeVotes must not be null here, and a new VoteDict leaves it
                // null.
                writer.Put(voteDict.ModeVotes.Count);
                foreach (KeyValuePair<int, List<byte>> modeVotes in voteDict.ModeVotes)
                {
                    writer.Put(modeVotes.Key);
                    writer.PutBytesWithLength(modeVotes.Value.ToArray());
                }
            }

            public static VoteDict Deserialize(NetDataReader reader)
            {
                // ModeVotes starts empty, so a count of zero gives an empty dictionary rather than
                // null.
                VoteDict voteDict = new VoteDict() { ModeVotes = new Dictionary<int, List<byte>>() };
                int count = reader.GetInt();
                for (int i = 0; i < count; i++)
                {
                    int modeId = reader.GetInt();
                    // The bytes read are copied into a new list; a repeated mode id keeps the last
                    // list read.
                    voteDict.ModeVotes[modeId] = new List<byte>(reader.GetBytesWithLength());
                }
                return voteDict;
            }
        }
    }
}
