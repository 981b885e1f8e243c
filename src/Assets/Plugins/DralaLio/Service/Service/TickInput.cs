/*
 * Holds a player's batch of movement and kick or roll inputs, stamped with a tick id, together
 * with its binary form. Serialize writes the tick id, the player id and a one-byte input count,
 * then two floats and two bools for each input. Deserialize sizes its array from that count and
 * reads the entries back in the same order.
 */
using LiteNetLib.Utils;

public class TickInput
{
    public float MoveX;
    public float MoveY;
    public bool Kick;
    public bool Roll;
}

public class TickInputs
{
    public uint TickId;
    public byte PlayerId;
    public TickInput[] Inputs;

    public static void Serialize(NetDataWriter writer, TickInputs tickInputs)
    {
        writer.Put(tickInputs.TickId);
        writer.Put(tickInputs.PlayerId);
        writer.Put((byte)tickInputs.Inputs.Length);
        foreach (TickInput input in tickInputs.Inputs)
        {
            writer.Put(input.MoveX);
            writer.Put(input.MoveY);
            writer.Put(input.Kick);
            writer.Put(input.Roll);
        }
    }

    public static TickInputs Deserialize(NetDataReader reader)
    {
        TickInputs tickInputs = new TickInputs
        {
            TickId = reader.GetUInt(),
            PlayerId = reader.GetByte(),
            Inputs = new TickInput[reader.GetByte()]
        };
        for (int i = 0; i < tickInputs.Inputs.Length; i++)
        {
            // Fields are read in the order Serialize writes them: MoveX, MoveY, Kick, Roll.
            tickInputs.Inputs[i] = new TickInput
            {
                MoveX = reader.GetFloat(),
                MoveY = reader.GetFloat(),
                Kick = reader.GetBool(),
                Roll = reader.GetBool()
            };
        }
        return tickInputs;
    }
}
