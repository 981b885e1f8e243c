/*
 * Matchmaking message types that hold only properties and no logic, so the empty classes carry
 * meaning by their type alone. Rooms are identified by a 64-bit ID, and the join and state replies
 * embed CustomRoom values.
 */
using System;

namespace MMPackets
{
    public class MM_CreateRoom
    {
        /// <summary>
        /// As a byte, the requested player count is limited to 0–255.
        /// </summary>
        public byte PlayersCount { get; set; }
    }

    public class MM_JoinRoom
    {
        public Int64 RoomID { get; set; }
    }

    public class MM_RoomJoined
    {
        public Int32 peerId { get; set; }
        public CustomRoom CustomRoom { get; set; }
        public bool isHost { get; set; }
    }


    public class MM_QuitRoom
    {
    }


    public class MM_StartRoom
    {
        public Int64 RoomID { get; set; }
    }
    
    public class MM_RoomReady
    {
        public Int64 RoomId { get; set; }
        public Int32 Port { get; set; }
    }
    
    public class MM_RoomStarted
    {
    }
    
    public class MM_NewRoomHost
    {
    }
    
    public class MM_RoomQuitted
    {
    }
    
    public class MM_SetRoomMaster
    {
    }
    public class MM_RoomsState
    {
        public CustomRoom[] CustomRooms { get; set; }
    }

    public class MM_NatPunchRequest
    {
        public bool IsServer { get; set; }
        public Int64 RoomID { get; set; }
        /// <summary>
        /// Here the player count is a 32-bit integer, unlike the byte used when creating a room.
        /// </summary>
        public Int32 PlayersCount { get; set; }
    }

    public class MM_GSInfo
    {
        public string Address { get; set; }
        public Int32 Port { get; set; }
    }
}
