/*
 * Sends the game server's outbound messages. Each method packs its arguments into one GSPackets
 * message type and passes it to the ServerGS instance captured at construction, and no state is
 * kept between calls. Enums are cast to byte or int, Vector3 values are split into three float
 * fields, and dictionaries are flattened into parallel key and value arrays. Most methods use the
 * Send overload without a player id and ReliableOrdered delivery. The two SendGameState overloads
 * use Unreliable delivery, and the overloads taking a playerId pass it to Send so the packet is
 * addressed to that one player.
 */
using System.Linq;
using LiteNetLib;
using LinkServer;
using UnityEngine;

/// <summary>
/// Implements IServiceGameServer by turning each call into one packet that is sent at once; no game
/// logic runs here.
/// </summary>
public class ServerSenderOnline : IServiceGameServer
{
    /// <summary>
    /// Sender used by every method; it is set only in the constructor.
    /// </summary>
    ServerGS serverGS;
    
    public ServerSenderOnline()
    {
        // The singleton is read once, so this object must be created after ServerGS.Instance
        // exists; if it is null here, every later Send call throws a NullReferenceException.
        serverGS = ServerGS.Instance;
    }

    /// <summary>
    /// Each BallModifierType is cast to its underlying int in list order. A list of two modifiers
    /// yields a two-element int array, and an empty list sends an empty array.
    /// </summary>
    public void Ball_Property_UpdateModel(byte ballId, System.Collections.Generic.List<BallModifierType> modifiers)
    {
        var modifierIds = new int[modifiers.Count];
        for (int i = 0; i < modifiers.Count; i++)
        {
            modifierIds[i] = (int)modifiers[i];
        }

        var packet = new GSPackets.GS_Ball_Property_UpdateModel() { BallId = ballId, Modifiers = modifierIds };
        // With ReliableOrdered delivery, LiteNetLib resends lost packets and hands them to the
        // receiver in send order.
        serverGS.Send(packet, DeliveryMethod.ReliableOrdered);
    }

    /// <summary>
    /// Sends a start-game packet with no fields set, so the receiver gets only the packet type.
    /// </summary>
    public void ServerIsReady(string sceneName, PlayerMatchInfo[] playersInfos)
    {
        var packet = new GSPackets.GS_StartGame();
        serverGS.Send(packet, DeliveryMethod.ReliableOrdered);
    }

    /// <summary>
    /// Full snapshots use Unreliable delivery, so a lost snapshot is not resent and snapshots may
    /// arrive out of order; the receiver has to tolerate gaps.
    /// </summary>
    public void SendGameState(GameSnapshot gameSnapshot)
    {
        var packet = new GSPackets.GS_GameSnapshot() { GameSnapshot = gameSnapshot };
        serverGS.Send(packet, DeliveryMethod.Unreliable);
    }

    /// <summary>
    /// Deltas are addressed to a single playerId rather than going through the overload without an
    /// id. Like full snapshots they are Unreliable, so a dropped delta is never resent.
    /// </summary>
    public void SendGameState(byte playerId, GameSnapshotDelta gameSnapshotDelta)
    {
        var packet = new GSPackets.GS_GameSnapshotDelta() { GameSnapshotDelta = gameSnapshotDelta };
        serverGS.Send(playerId, packet, DeliveryMethod.Unreliable);
    }

    /// <summary>
    /// Dictionary enumerates Keys and Values in matching order, so PlayersIds[i] pairs with
    /// TeamsIds[i]. For example, {3:0, 5:1} becomes [3,5] and [0,1].
    /// </summary>
    public void TeamSetupData(System.Collections.Generic.Dictionary<byte, byte> playerTeam)
    {
        var packet = new GSPackets.GS_TeamSetupData()
        {
            PlayersIds = playerTeam.Keys.ToArray(),
            TeamsIds   = playerTeam.Values.ToArray(),
        };
        serverGS.Send(packet, DeliveryMethod.ReliableOrdered);
    }

    /// <summary>
    /// Sends the client's timestamp back unchanged together with the server's, to playerId only.
    /// Because delivery is reliable, a lost reply is resent and arrives late rather than not at
    /// all.
    /// </summary>
    public void TimeSyncResponse(byte playerId, uint clientTimeMs , uint serverTimeMs)
    {
        var packet = new GSPackets.GS_TimeSyncResponse() { ClientTimeMs = clientTimeMs, ServerTimeMs = serverTimeMs };
        serverGS.Send(playerId, packet, DeliveryMethod.ReliableOrdered);
    }

    /// <summary>
    /// Each IPlayerMatch is reduced to its PlayerId byte, keeping list order, so the packet carries
    /// only ids. An empty list sends an empty array along with the flag.
    /// </summary>
    public void UpdateTieBreaker(bool isTieBreaker, System.Collections.Generic.List<IPlayerMatch> PlayersIdsForTieBreak)
    {
        var playersIdsForTieBreak = new byte[PlayersIdsForTieBreak.Count];
        for (int i = 0; i < PlayersIdsForTieBreak.Count; i++)
        {
            playersIdsForTieBreak[i] = PlayersIdsForTieBreak[i].PlayerId;
        } 
        
        var packet = new GSPackets.GS_TieBreaker()
        {
            isTieBreaker = isTieBreaker,
            PlayersIdsForTieBreak = playersIdsForTieBreak
        };
        serverGS.Send(packet, DeliveryMethod.ReliableOrdered);
    }

    /// <summary>
    /// GameState is narrowed to a byte and the receiver must cast it back. Only enum values from 0
    /// to 255 survive the unchecked cast intact.
    /// </summary>
    public void UpdateState(GameState gameState)
    {
        var packet = new GSPackets.GS_GameRoomState()
        {
            GameState = (byte)gameState
        };
        serverGS.Send(packet, DeliveryMethod.ReliableOrdered);
    }

    /// <summary>
    /// Same state packet as the overload above, but addressed only to playerId.
    /// </summary>
    public void UpdateState(byte playerId, GameState gameState)
    {
        var packet = new GSPackets.GS_GameRoomState()
        {
            GameState = (byte)gameState
        };
        serverGS.Send(playerId, packet, DeliveryMethod.ReliableOrdered);
    }

    /// <summary>
    /// The position travels as three separate floats. Every method below that takes a Vector3 uses
    /// the same PositionX, PositionY and PositionZ split.
    /// </summary>
    public void PlayPlayerSpawnFx(Vector3 position)
    {
        var packet = new GSPackets.GS_PlayerSpawnFx()
        {
            PositionX = position.x,
            PositionY = position.y,
            PositionZ = position.z,
        };
        serverGS.Send(packet, DeliveryMethod.ReliableOrdered);
    }

    public void SpawnPlayer(byte playerID, Vector3 position)
    {
        var packet = new GSPackets.GS_SpawnPlayer()
        {
            PlayerId = playerID,
            PositionX = position.x,
            PositionY = position.y,
            PositionZ = position.z
        };
        serverGS.Send(packet, DeliveryMethod.ReliableOrdered);
    }

    public void PlayerKillEvent(byte ballId, Vector3 position)
    {
        var packet = new GSPackets.GS_PlayerKillEvent()
        {
            BallId = ballId,
            PositionX = position.x,
            PositionY = position.y,
            PositionZ = position.z,
        };
        
        serverGS.Send(packet, DeliveryMethod.ReliableOrdered);
    }

    /// <summary>
    /// Team is cast to byte for the packet.
    /// </summary>
    public void DodgeBall_UpdateImpact(byte id, Team team)
    {
        var packet = new GSPackets.GS_DodgeBall_UpdateImpact()
        {
            BallId = id,
            Team = (byte)team
        };
        serverGS.Send(packet, DeliveryMethod.ReliableOrdered);
    }

    public void SpikeBall_Retract(byte id)
    {
        var packet = new GSPackets.GS_SpikeBall_Retract()
        {
            BallId = id
        };
        serverGS.Send(packet, DeliveryMethod.ReliableOrdered);
    }

    public void Hole_AnimateFall(byte Id, bool cameraEvent, bool soundEvent)
    {
        var packet = new GSPackets.GS_Hole_AnimateFall()
        {
            HoleId = Id,
            CameraEvent = cameraEvent,
            SoundEvent = soundEvent,
        };
        serverGS.Send(packet, DeliveryMethod.ReliableOrdered);
    }

    public void SpawnerPlayerSpawn(byte spawnerId, byte playerId)
    {
        var packet = new GSPackets.GS_SpawnerPlayerSpawn()
        {
            SpawnerId = spawnerId,
            PlayerId = playerId
        };
        serverGS.Send(packet, DeliveryMethod.ReliableOrdered);
    }

    /// <summary>
    /// ballType is narrowed to a byte and sent next to the spawner and owner ids.
    /// </summary>
    public void SpawnerBallSpawn(byte spawnerId, PreSpawnBallType ballType, byte ownerId)
    {
        var packet = new GSPackets.GS_SpawnerBallSpawn()
        {
            SpawnerId = spawnerId,
            BallType = (byte)ballType,
            OwnerId = ownerId
        };
        serverGS.Send(packet, DeliveryMethod.ReliableOrdered);
    }

    public void KickShootEvent(Vector3 position)
    {
        var packet = new GSPackets.GS_KickShootEvent()
        {
            PositionX = position.x,
            PositionY = position.y,
            PositionZ = position.z,
        };
        serverGS.Send(packet, DeliveryMethod.ReliableOrdered);
    }

    /// <summary>
    /// midPoint fills the position fields, and id is stored in the packet's PlayerId field.
    /// </summary>
    public void InterKickEvent(byte id, Vector3 midPoint)
    {
        var packet = new GSPackets.GS_InterKickEvent()
        {
            PlayerId = id,
            PositionX = midPoint.x,
            PositionY = midPoint.y,
            PositionZ = midPoint.z,
        };
        serverGS.Send(packet, DeliveryMethod.ReliableOrdered);
    }

    public void PlayerGettingKicked(byte id)
    {
        var packet = new GSPackets.GS_PlayerGettingKickedEvent()
        {
            PlayerId = id,
        };
        serverGS.Send(packet, DeliveryMethod.ReliableOrdered);
    }

    /// <summary>
    /// id and isPlayer are copied as a pair. The wall, ball, invincible and stop-kicked events
    /// below use the same Id and IsPlayer fields. impactAngle goes into Angle unchanged.
    /// </summary>
    public void ImpactEvent(byte id, bool isPlayer, Vector3 position, float impactAngle)
    {
        var packet = new GSPackets.GS_ImpactEvent()
        {
            Id = id,
            IsPlayer = isPlayer,
            PositionX = position.x,
            PositionY = position.y,
            PositionZ = position.z,
            Angle = impactAngle
        };
        serverGS.Send(packet, DeliveryMethod.ReliableOrdered);
    }

    public void WallCollisionEvent(byte id, bool isPlayer, float force)
    {
        var packet = new GSPackets.GS_WallCollisionEvent()
        {
            Id = id,
            IsPlayer = isPlayer,
            Force = force
        };
        serverGS.Send(packet, DeliveryMethod.ReliableOrdered);
    }

    public void BallCollisionEvent(byte id, bool isPlayer, float force)
    {
        var packet = new GSPackets.GS_BallCollisionEvent()
        {
            Id = id,
            IsPlayer = isPlayer,
            Force = force
        };
        serverGS.Send(packet, DeliveryMethod.ReliableOrdered);
    }

    public void InvincibleImpact(byte id, bool isPlayer)
    {
        var packet = new GSPackets.GS_InvincibleImpact()
        {
            Id = id,
            IsPlayer = isPlayer
        };
        serverGS.Send(packet, DeliveryMethod.ReliableOrdered);
    }

    public void TakeImpactEvent(byte id)
    {
        var packet = new GSPackets.GS_TakeImpactEvent()
        {
            Id = id,
        };
        serverGS.Send(packet, DeliveryMethod.ReliableOrdered);
    }

    public void StopGettingKickedEvent(byte id, bool isPlayer)
    {
        var packet = new GSPackets.GS_StopGettingKickedEvent()
        {
            Id = id,
            IsPlayer = isPlayer
        };
        serverGS.Send(packet, DeliveryMethod.ReliableOrdered);
    }

    /// <summary>
    /// Both the died and killer ids travel in the same packet.
    /// </summary>
    public void DralaLioEvent_PlayerDie(byte diedId, byte killerId)
    {
        var packet = new GSPackets.GS_DralaLioEvent_PlayerDie()
        {
            DiedId = diedId,
            KillerId = killerId,
        };
        serverGS.Send(packet, DeliveryMethod.ReliableOrdered);
    }

    public void DralaLioEvent_ScoreCalculated()
    {
        var packet = new GSPackets.GS_DralaLioEvent_ScoreCalculated();
        serverGS.Send(packet, DeliveryMethod.ReliableOrdered);
    }

    public void DralaLioEvent_PlayerEndGameDisable()
    {
        var packet = new GSPackets.GS_DralaLioEvent_PlayerEndGameDisable();
        serverGS.Send(packet, DeliveryMethod.ReliableOrdered);
    }

    public void DralaLioEvent_LeadingPlayer(byte id)
    {
        var packet = new GSPackets.GS_DralaLioEvent_LeadingPlayer()
        {
            Id = id
        };
        serverGS.Send(packet, DeliveryMethod.ReliableOrdered);
    }

    public void DralaLioEvent_ResetRound()
    {
        var packet = new GSPackets.GS_DralaLioEvent_ResetRound();
        serverGS.Send(packet, DeliveryMethod.ReliableOrdered);
    }

    /// <summary>
    /// The caller's array is assigned to Ids as it is; this method makes no copy.
    /// </summary>
    public void DralaLioEvent_ShowWinnerScreen(byte[] leadingPlayersIds)
    {
        var packet = new GSPackets.GS_DralaLioEvent_ShowWinnerScreen()
        {
            Ids = leadingPlayersIds
        };
        serverGS.Send(packet, DeliveryMethod.ReliableOrdered);
    }

    /// <summary>
    /// This method and DralaLioEvent_DisplayAddScore fill the same Id and Score fields from their
    /// arguments; only the packet type differs.
    /// </summary>
    public void DralaLioEvent_AddScore(byte id, int score)
    {
        var packet = new GSPackets.GS_DralaLioEvent_AddScore()
        {
            Id = id,
            Score = score
        };
        serverGS.Send(packet, DeliveryMethod.ReliableOrdered);
    }

    public void DralaLioEvent_DisplayAddScore(byte id, int scoreAdded)
    {
        var packet = new GSPackets.GS_DralaLioEvent_DisplayAddScore()
        {
            Id = id,
            Score = scoreAdded
        };
        serverGS.Send(packet, DeliveryMethod.ReliableOrdered);
    }

    /// <summary>
    /// ModifierDataType is assigned directly here and in the other modifier messages, unlike the
    /// other enums in this class, which are cast to byte or int first.
    /// </summary>
    public void DralaLioModifierEvent_AddModifier(ModifierDataType type, byte id)
    {
        var packet = new GSPackets.GS_DralaLioModifierEvent_AddModifier()
        {
            Type = type,
            Id= id
        };
        serverGS.Send(packet, DeliveryMethod.ReliableOrdered);
    }

    public void DralaLioModifierEvent_RemoveModifier(ModifierDataType type, byte id)
    {
        var packet = new GSPackets.GS_DralaLioModifierEvent_RemoveModifier()
        {
            Type = type,
            Id= id
        };
        serverGS.Send(packet, DeliveryMethod.ReliableOrdered);
    }

    public void LedPanelImpact(byte id, Vector3 contactPoint)
    {
        var packet = new GSPackets.GS_LedPanelImpact()
        {
            Id = id,
            PositionX = contactPoint.x,
            PositionY = contactPoint.y,
            PositionZ = contactPoint.z,
        };
        serverGS.Send(packet, DeliveryMethod.ReliableOrdered);
    }

    /// <summary>
    /// EventDataType is narrowed to a byte, so only values from 0 to 255 arrive intact.
    /// </summary>
    public void ActionEventData(byte id, EventDataType eventDataType)
    {
        var packet = new GSPackets.GS_EventDataType()
        {
            Id = id,
            EventDataType = ((byte)eventDataType)
        };
        serverGS.Send(packet, DeliveryMethod.ReliableOrdered);
    }

    /// <summary>
    /// The action type is narrowed to a byte in the same way.
    /// </summary>
    public void PlayerActionType(byte id, PlayerActionType actionType)
    {
        var packet = new GSPackets.GS_PlayerActionType()
        {
            Id = id,
            PlayerActionType = ((byte)actionType)
        };
        serverGS.Send(packet, DeliveryMethod.ReliableOrdered);
    }

    /// <summary>
    /// Flattened in the same way as TeamSetupData, so PlayersIds[i] pairs with PlayersScores[i].
    /// For example, {2:10, 4:7} becomes [2,4] and [10,7]. The event type is sent as a byte.
    /// </summary>
    public void UpdateScore(System.Collections.Generic.Dictionary<byte, int> scores, UpdateScoreEventType updateScoreEventType)
    {
        var packet = new GSPackets.GS_UpdateScore()
        {
            PlayersIds = scores.Keys.ToArray(),
            PlayersScores = scores.Values.ToArray(),
            UpdateScoreEventType = (byte)updateScoreEventType
        };
        serverGS.Send(packet, DeliveryMethod.ReliableOrdered);
    }

    /// <summary>
    /// The mode id array is assigned directly to the packet.
    /// </summary>
    public void ShowVoteEvent(int[] modesIds)
    {
        var packet = new GSPackets.GS_ShowVoteEvent()
        {
            ModesIds = modesIds
        };
        serverGS.Send(packet, DeliveryMethod.ReliableOrdered);
    }

    /// <summary>
    /// Unlike the other dictionary senders, the votes map is wrapped in a VoteDict instead of being
    /// split into arrays, so its wire format depends on how VoteDict is serialized.
    /// </summary>
    public void UpdateVote(System.Collections.Generic.Dictionary<int, System.Collections.Generic.List<byte>> votesByMode)
    {
        var packet = new GSPackets.GS_UpdateVote()
        {
            VotesPerMode = new GSPackets.VoteDict()
            {
                ModeVotes = votesByMode
            }
        };
        serverGS.Send(packet, DeliveryMethod.ReliableOrdered);
    }

    /// <summary>
    /// ToArray copies the player list into a new array, and winningVote is stored in the packet's
    /// PlayerId field.
    /// </summary>
    public void NextModeVote(int modeId, string sceneName, System.Collections.Generic.List<PlayerMatchInfo> playersInfos, byte winningVote)
    {
        var packet = new GSPackets.GS_NextModeVote()
        {
            ModeId = modeId,
            SceneName = sceneName,
            PlayersInfo = playersInfos.ToArray(),
            PlayerId = winningVote
        };
        serverGS.Send(packet, DeliveryMethod.ReliableOrdered);
    }

    /// <summary>
    /// gain is sent with the id and modifier type in a single packet.
    /// </summary>
    public void PlayerModifierCanvas_ModifierMessage(byte id, ModifierDataType type, bool gain)
    {
        var packet = new GSPackets.GS_PlayerModifierCanvas_ModifierMessage()
        {
            Id = id,
            Type = type,
            Gain = gain
        };
        serverGS.Send(packet, DeliveryMethod.ReliableOrdered);
    }

    public void ButtonController_UpdateState(byte id, bool pressed)
    {
        var packet = new GSPackets.GS_ButtonController_UpdateState()
        {
            Id = id,
            Pressed = pressed
        };
        serverGS.Send(packet, DeliveryMethod.ReliableOrdered);
    }

    public void TrapDoor_UpdateState(byte id, bool closed)
    {
        var packet = new GSPackets.GS_TrapDoor_UpdateState()
        {
            Id = id,
            Closed = closed
        };
        serverGS.Send(packet, DeliveryMethod.ReliableOrdered);
    }

    public void Hole_GoalHighlight(byte id, bool show)
    {
        var packet = new GSPackets.GS_Hole_GoalHighlight()
        {
            Id = id,
            Show = show
        };
        serverGS.Send(packet, DeliveryMethod.ReliableOrdered);
    }

    public void Hole_BlockHole(byte id, bool show)
    {
        var packet = new GSPackets.GS_Hole_BlockHole()
        {
            Id = id,
            Show = show
        };
        serverGS.Send(packet, DeliveryMethod.ReliableOrdered);
    }

    public void Hole_ShowFlag(byte id, bool show)
    {
        var packet = new GSPackets.GS_Hole_ShowFlag()
        {
            Id = id,
            Show = show
        };
        serverGS.Send(packet, DeliveryMethod.ReliableOrdered);
    }

    /// <summary>
    /// blinkCount travels as a byte, so the count is limited to 0 to 255.
    /// </summary>
    public void Hole_BlinkHole(byte id, byte blinkCount)
    {
        var packet = new GSPackets.GS_Hole_BlinkHole()
        {
            Id = id,
            Count = blinkCount
        };
        serverGS.Send(packet, DeliveryMethod.ReliableOrdered);
    }

    public void TimerExploseBall_Start(byte id)
    {
        var packet = new GSPackets.GS_TimerExploseBall_Start()
        {
            Id = id
        };
        serverGS.Send(packet, DeliveryMethod.ReliableOrdered);
    }

    public void TimerExploseBall_Blink(byte id)
    {
        var packet = new GSPackets.GS_TimerExploseBall_Blink()
        {
            Id = id
        };
        serverGS.Send(packet, DeliveryMethod.ReliableOrdered);
    }

    public void TimerExploseBall_Explosion(byte id, Vector3 position)
    {
        var packet = new GSPackets.GS_TimerExploseBall_Explosion()
        {
            Id = id,
            PositionX = position.x,
            PositionY = position.y,
            PositionZ = position.z,
        };
        serverGS.Send(packet, DeliveryMethod.ReliableOrdered);
    }

    public void Tile_StartFalling(byte Id)
    {
        var packet = new GSPackets.GS_Tile_StartFalling()
        {
            TileId = Id
        };
        serverGS.Send(packet, DeliveryMethod.ReliableOrdered);
    }

    public void Tile_Fell(byte Id)
    {
        var packet = new GSPackets.GS_Tile_Fell()
        {
            TileId = Id
        };
        serverGS.Send(packet, DeliveryMethod.ReliableOrdered);
    }

    public void Sumo_PlayPlayerFallFx(Vector3 position)
    {
        var packet = new GSPackets.GS_Sumo_PlayPlayerFallFx()
        {
            PositionX = position.x,
            PositionY = position.y,
            PositionZ = position.z,
        };
        serverGS.Send(packet, DeliveryMethod.ReliableOrdered);
    }

    /// <summary>
    /// The delay is sent as a float.
    /// </summary>
    public void HotPotato_StartNewStrikeTimer(float delay)
    {
        var packet = new GSPackets.GS_HotPotato_StartNewStrikeTimer()
        {
            Delay = delay
        };
        serverGS.Send(packet, DeliveryMethod.ReliableOrdered);
    }

    public void HotPotato_StrikeAndDelayDeath(byte id)
    {
        var packet = new GSPackets.GS_HotPotato_StrikeAndDelayDeath()
        {
            Id = id
        };
        serverGS.Send(packet, DeliveryMethod.ReliableOrdered);
    }

    public void HotPotato_HandleToClosestPlayer(Vector3 position, byte id)
    {
        var packet = new GSPackets.GS_HotPotato_HandleToClosestPlayer()
        {
            PositionX = position.x,
            PositionY = position.y,
            PositionZ = position.z,
            Id = id
        };
        serverGS.Send(packet, DeliveryMethod.ReliableOrdered);
    }

    public void HotPotato_AddModifier(byte id)
    {
        var packet = new GSPackets.GS_HotPotato_AddModifier()
        {
            Id = id
        };
        serverGS.Send(packet, DeliveryMethod.ReliableOrdered);
    }

    public void HotPotato_RemoveModifier(byte id)
    {
        var packet = new GSPackets.GS_HotPotato_RemoveModifier()
        {
            Id = id
        };
        serverGS.Send(packet, DeliveryMethod.ReliableOrdered);
    }
    
    public void HotPotato_ShowGhost(byte id)
    {
        var packet = new GSPackets.GS_HotPotato_ShowGhost()
        {
            Id = id
        };
        serverGS.Send(packet, DeliveryMethod.ReliableOrdered);
    }
    
    public void ValidateTutoKick(byte id)
    {
        var packet = new GSPackets.GS_ValidateTutoKick()
        {
            Id = id
        };
        serverGS.Send(packet, DeliveryMethod.ReliableOrdered);
    }
    
    public void ValidateTutoRoll(byte id)
    {
        var packet = new GSPackets.GS_ValidateTutoRoll()
        {
            Id = id
        };
        serverGS.Send(packet, DeliveryMethod.ReliableOrdered);
    }

    /// <summary>
    /// Unlike HotPotato_ShowGhost, this packet takes no id.
    /// </summary>
    public void HotPotato_HideGhost()
    {
        var packet = new GSPackets.GS_HotPotato_HideGhost();
        serverGS.Send(packet, DeliveryMethod.ReliableOrdered);
    }

    /// <summary>
    /// The three LedPanel messages carry no payload; the packet type alone tells them apart.
    /// </summary>
    public void LedPanel_ExtraTime()
    {
        var packet = new GSPackets.GS_LedPanel_ExtraTime();
        serverGS.Send(packet, DeliveryMethod.ReliableOrdered);
    }
    
    public void LedPanel_GoldenGoal()
    {
        var packet = new GSPackets.GS_LedPanel_GoldenGoal();
        serverGS.Send(packet, DeliveryMethod.ReliableOrdered);
    }
    
    public void LedPanel_RainbowBall()
    {
        var packet = new GSPackets.GS_LedPanel_RainbowBall();
        serverGS.Send(packet, DeliveryMethod.ReliableOrdered);
    }

    public void StartTutoFight()
    {
        var packet = new GSPackets.GS_StartTutoFight();
        serverGS.Send(packet, DeliveryMethod.ReliableOrdered);
    }

    /// <summary>
    /// This method and Idol_Picked_Up each send only the idol id.
    /// </summary>
    public void Idol_Droped(byte id)
    {
        var packet = new GSPackets.GS_Idol_Droped()
        {
            Id = id
        };
        serverGS.Send(packet, DeliveryMethod.ReliableOrdered);
    }

    public void Idol_Picked_Up(byte id)
    {
        var packet = new GSPackets.GS_Idol_Picked_Up()
        {
            Id = id
        };
        serverGS.Send(packet, DeliveryMethod.ReliableOrdered);
    }
}
