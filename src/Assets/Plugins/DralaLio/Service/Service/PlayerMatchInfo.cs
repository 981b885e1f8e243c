/*
 * Per-player match setup (id, name, skin, bot flags, input id) with a fixed binary layout for
 * LiteNetLib writers and readers.
 */
using LiteNetLib.Utils;

public class PlayerMatchInfo
{
    public byte PlayerId;
    public string Name;
    public int SkinId;
    public bool isBot;
    public int InputId;
    public bool isReplacementBot;

    public static void Serialize(NetDataWriter writer, PlayerMatchInfo playerMatchInfo)
    {
        writer.Put(playerMatchInfo.PlayerId);
        writer.Put(playerMatchInfo.Name);
        writer.Put(playerMatchInfo.SkinId);
        writer.Put(playerMatchInfo.isBot);
        writer.Put(playerMatchInfo.InputId);
        writer.Put(playerMatchInfo.isReplacementBot);
    }

    public static PlayerMatchInfo Deserialize(NetDataReader reader)
    {
        // Fields must be read in the order Serialize writes them: id byte, name string, skin int,
        // bot bool, input int, replacement bool.
        return new PlayerMatchInfo
        {
            PlayerId = reader.GetByte(),
            Name = reader.GetString(),
            SkinId = reader.GetInt(),
            isBot = reader.GetBool(),
            InputId = reader.GetInt(),
            isReplacementBot = reader.GetBool(),
        };
    }
}
