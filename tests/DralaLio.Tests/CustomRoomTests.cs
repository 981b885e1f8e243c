using LiteNetLib.Utils;
using Xunit;

public class CustomRoomTests
{
    [Fact]
    public void RoomWrittenAndReadBackKeepsItsIdSlotsHostAndSkins()
    {
        NetDataWriter writer = new NetDataWriter();
        // The middle slot holds int.MinValue and must come back unchanged between two taken slots.
        CustomRoom room = new CustomRoom { RoomID = 42, Slots = new[] { 7, int.MinValue, 3 }, currentRoomHost = 7 };
        room.GetSkinIndex()[7] = 2;
        room.GetSkinIndex()[3] = 0;

        CustomRoom.Serialize(writer, room);
        CustomRoom read = CustomRoom.Deserialize(new NetDataReader(writer));

        Assert.Equal(42, read.RoomID);
        Assert.Equal(new[] { 7, int.MinValue, 3 }, read.Slots);
        Assert.Equal(7, read.currentRoomHost);
        Assert.Equal(2, read.GetSkinIndex()[7]);
        Assert.Equal(0, read.GetSkinIndex()[3]);
        // The count also proves that no extra skin entries are read back.
        Assert.Equal(2, read.GetSkinIndex().Count);
    }
}
