/*
 * Sends a room's ID, slot array, host value and map of reserved skin entries over LiteNetLib.
 * Deserialize must read fields in the same order Serialize writes them, and the map travels as two
 * parallel int arrays of keys and values.
 */
using System;
using System.Collections.Generic;
using LiteNetLib.Utils;

public class CustomRoom {

    #region Fields

    public long RoomID;
    public int[] Slots;
    private int skinsCount = 8;

    private Dictionary<int, int> reservedSkinsIndex = new Dictionary<int, int>();

    public int currentRoomHost;

    #endregion

    #region Methods

    public static void Serialize(NetDataWriter writer, CustomRoom room) {
        writer.Put(room.RoomID);
        writer.PutArray(room.Slots);
        writer.Put(room.currentRoomHost);

        int[] skinsIndex = new int[room.reservedSkinsIndex.Count];
        room.reservedSkinsIndex.Keys.CopyTo(skinsIndex, 0);
        // Sorted keys give a fixed write order, and each value is looked up by its sorted key, so
        // index i of both arrays is one pair.
        Array.Sort(skinsIndex);

        int[] skins = new int[skinsIndex.Length];

        for (int i = 0; i < skins.Length; i++) {
            skins[i] = room.reservedSkinsIndex[skinsIndex[i]];
        }

        writer.PutArray(skinsIndex);
        writer.PutArray(skins);
    }

    public Dictionary<int, int> GetSkinIndex() {
        return reservedSkinsIndex;
    }

    public static CustomRoom Deserialize(NetDataReader reader) {
        CustomRoom room = new CustomRoom();

        room.RoomID = reader.GetLong();
        room.Slots = reader.GetIntArray();
        room.currentRoomHost = reader.GetInt();

        int[] skinsIndex = reader.GetIntArray();
        int[] skins = reader.GetIntArray();

        // Extra entries in the longer array are dropped, and a repeated key keeps its first value.
        int count = Math.Min(skinsIndex.Length, skins.Length);
        for (int i = 0; i < count; i++) {
            if (room.reservedSkinsIndex.ContainsKey(skinsIndex[i])) {
                continue;
            }
            room.reservedSkinsIndex.Add(skinsIndex[i], skins[i]);
        }

        return room;
    }

    #endregion
    /// <summary>
    /// Joins the values in dictionary order, so values 3 and 5 give " - 3 - 5".
    /// </summary>
    public string GetArrayOfSkin() {
        string result = "";

        foreach (int id in reservedSkinsIndex.Values) {
            result += " - " + id;
        }

        return result;
    }
}
