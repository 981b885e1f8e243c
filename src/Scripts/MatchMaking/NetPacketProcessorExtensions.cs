/*
 * Serializes one packet into a new NetDataWriter, so every call allocates its own buffer ready to
 * send.
 */
using LiteNetLib.Utils;

public static class NetPacketProcessorExtensions
{
    public static NetDataWriter Write<T>(this NetPacketProcessor processor, T packet) where T : class, new()
    {
        NetDataWriter writer = new NetDataWriter();
        processor.Write(writer, packet);
        return writer;
    }
}
