/*
 * Binary snapshots of player positions keyed by byte player id, written to and read from
 * LiteNetLib buffers. A GameSnapshot holds a tick id and every position put in it. A
 * GameSnapshotDelta adds a base tick id and carries whatever is placed in ChangedPlayersPositions,
 * reusing the snapshot's PutPositions and GetPositions for that map. Each Deserialize reads fields
 * in exactly the order its Serialize writes them, so the two must change together.
 */
using System.Collections.Generic;
using LiteNetLib.Utils;
using UnityEngine;

public class GameSnapshot
{
    public uint TickId;
    public Dictionary<byte, Vector3> PlayersPositions = new Dictionary<byte, Vector3>();

    public static void Serialize(NetDataWriter writer, GameSnapshot gameSnapshot)
    {
        writer.Put(gameSnapshot.TickId);
        PutPositions(writer, gameSnapshot.PlayersPositions);
    }

    public static GameSnapshot Deserialize(NetDataReader reader)
    {
        return new GameSnapshot
        {
            TickId = reader.GetUInt(),
            PlayersPositions = GetPositions(reader)
        };
    }

    public static void PutPositions(NetDataWriter writer, Dictionary<byte, Vector3> positions)
    {
        // Layout: one count byte, then for each entry the id byte and x, y, z as floats, which is
        // 13 bytes per player after the count. An empty map writes only a zero count.
        writer.Put((byte)positions.Count);
        foreach (KeyValuePair<byte, Vector3> position in positions)
        {
            writer.Put(position.Key);
            writer.Put(position.Value.x);
            writer.Put(position.Value.y);
            writer.Put(position.Value.z);
        }
    }

    public static Dictionary<byte, Vector3> GetPositions(NetDataReader reader)
    {
        Dictionary<byte, Vector3> positions = new Dictionary<byte, Vector3>();
        byte count = reader.GetByte();
        for (int i = 0; i < count; i++)
        {
            // C# evaluates the arguments left to right, so the components are read as x, y, z to
            // match PutPositions. A repeated id keeps the last position read.
            positions[reader.GetByte()] = new Vector3(reader.GetFloat(), reader.GetFloat(), reader.GetFloat());
        }
        return positions;
    }
}

public class GameSnapshotDelta
{
    /// <summary>
    /// The tick that the changed positions in this delta are measured against, written before
    /// TickId.
    /// </summary>
    public uint BaseTickId;
    public uint TickId;
    public Dictionary<byte, Vector3> ChangedPlayersPositions = new Dictionary<byte, Vector3>();

    public static void Serialize(NetDataWriter writer, GameSnapshotDelta gameSnapshotDelta)
    {
        writer.Put(gameSnapshotDelta.BaseTickId);
        writer.Put(gameSnapshotDelta.TickId);
        GameSnapshot.PutPositions(writer, gameSnapshotDelta.ChangedPlayersPositions);
    }

    public static GameSnapshotDelta Deserialize(NetDataReader reader)
    {
        return new GameSnapshotDelta
        {
            BaseTickId = reader.GetUInt(),
            TickId = reader.GetUInt(),
            ChangedPlayersPositions = GameSnapshot.GetPositions(reader)
        };
    }
}
