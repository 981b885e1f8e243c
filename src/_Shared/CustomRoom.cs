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

    public static void Serialize(NetDataWriter writer, CustomRoom variable) {
        writer.Put(variable.RoomID);
        writer.PutArray(variable.Slots);
        writer.Put(variable.currentRoomHost);

        int[] skinsIndex = new int[variable.reservedSkinsIndex.Count];
        variable.reservedSkinsIndex.Keys.CopyTo(skinsIndex, 0);
        Array.Sort(skinsIndex);

        int[] skins = new int[skinsIndex.Length];

        for (int i = 0; i < skins.Length; i++) {
            skins[i] = variable.reservedSkinsIndex[skinsIndex[i]];
        }

        writer.PutArray(skinsIndex);
        writer.PutArray(skins);
    }

    public Dictionary<int, int> GetSkinIndex() {
        return reservedSkinsIndex;
    }

    public static CustomRoom Deserialize(NetDataReader reader) {
        CustomRoom tmp = new CustomRoom();

        tmp.RoomID = reader.GetLong();
        tmp.Slots = reader.GetIntArray();
        tmp.currentRoomHost = reader.GetInt();

        int[] skinsIndex = reader.GetIntArray();
        int[] skins = reader.GetIntArray();

        int count = Math.Min(skinsIndex.Length, skins.Length);
        for (int i = 0; i < count; i++) {
            if (tmp.reservedSkinsIndex.ContainsKey(skinsIndex[i])) {
                continue;
            }
            tmp.reservedSkinsIndex.Add(skinsIndex[i], skins[i]);
        }

        return tmp;
    }

    #endregion
    public string GetArrayOfSkin() {
        string result = "";

        foreach (int id in reservedSkinsIndex.Values) {
            result += " - " + id;
        }

        return result;
    }
}
